// Stands in for Unity's 2D physics components (Rigidbody2D, colliders, collision data) as plain data with no simulation.
using System;

namespace UnityEngine
{
	public enum RigidbodyType2D { Dynamic, Kinematic, Static }
	public enum RigidbodyConstraints2D { FreezeRotation = 4 }
	public enum ForceMode2D { Force, Impulse }

	public class Rigidbody2D : Component
	{
		public Vector2 velocity;
		public float angularVelocity, mass = 1, angularDrag = 0.05f;
		public bool useAutoMass;
		public RigidbodyConstraints2D constraints;
		public RigidbodyType2D bodyType;
		public Vector2 worldCenterOfMass => transform.position;
		// Forces act as impulses on dynamic bodies only; the mode is ignored.
		public void AddForce(Vector2 force, ForceMode2D mode) { if (bodyType == RigidbodyType2D.Dynamic) velocity += force * (1 / mass); }
		public void AddForceAtPosition(Vector2 force, Vector2 position, ForceMode2D mode) => AddForce(force, mode);
		public void AddTorque(float torque, ForceMode2D mode) { if (bodyType == RigidbodyType2D.Dynamic) angularVelocity += torque / mass; }
		// A static body always sleeps; another sleeps while still.
		public bool IsSleeping() => bodyType == RigidbodyType2D.Static || velocity.x == 0 && velocity.y == 0 && angularVelocity == 0;
	}

	public abstract class Collider2D : Behaviour
	{
		public bool isTrigger;
		public float density = 1;
		public Vector2 offset;
		// The shape in local space: corner points (or a circle's centre) and a rounding radius.
		internal abstract Vector2[] Local(out float r);
		internal Vector2[] World(out float r)
		{
			Vector2[] p = Local(out r), w = new Vector2[p.Length];
			for (int i = 0; i < p.Length; i++) w[i] = transform.TransformPoint(p[i] + offset);
			Vector2 o = transform.TransformPoint(Vector2.zero);
			r *= Math.Max(Physics2D.Len((Vector2)transform.TransformPoint(new Vector2(1, 0)) - o), Physics2D.Len((Vector2)transform.TransformPoint(new Vector2(0, 1)) - o));
			return w;
		}
	}

	public class BoxCollider2D : Collider2D
	{
		public Vector2 size = new Vector2(1, 1);
		internal override Vector2[] Local(out float r)
		{
			r = 0; float x = size.x / 2, y = size.y / 2;
			return new[] { new Vector2(-x, -y), new Vector2(x, -y), new Vector2(x, y), new Vector2(-x, y) };
		}
	}

	public class CircleCollider2D : Collider2D
	{
		public float radius = 0.5f;
		internal override Vector2[] Local(out float r) { r = radius; return new[] { Vector2.zero }; }
	}

	public class PolygonCollider2D : Collider2D
	{
		public Vector2[] points = new Vector2[0];
		// One path only, as the scripts use.
		public void SetPath(int index, Vector2[] path) => points = (Vector2[])path.Clone();
		internal override Vector2[] Local(out float r) { r = 0; return points; }
	}

	public struct ContactPoint2D { public Vector2 point; }

	// Built by the host to send OnCollisionEnter2D.
	public class Collision2D
	{
		public Collider2D collider;
		public Vector2 relativeVelocity;
		public ContactPoint2D[] contacts = new ContactPoint2D[0];
		public GameObject gameObject => collider.gameObject;
	}
}
