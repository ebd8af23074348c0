// Stands in for Unity's Physics2D queries and RaycastHit2D, answered from the active colliders' shapes.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
	/// <summary>
	/// Unlike Unity's, this struct has no conversion to bool and no distance or fraction field, so
	/// a miss can only be told by collider being null.
	/// </summary>
	public struct RaycastHit2D
	{
		public Collider2D collider;
		public Vector2 point, normal;
	}

	public static class Physics2D
	{
		const float Eps = 0.001f;

		static IEnumerable<Collider2D> Active(int mask) =>
			GameObject.all.Where(g => g.activeInHierarchy && (mask & (1 << g.layer)) != 0)
				.SelectMany(g => g.transform.GetComponents<Collider2D>()).Where(c => c.enabled);

		public static Collider2D[] OverlapPointAll(Vector2 point, int layerMask = -1) =>
			Active(layerMask).Where(c => Dist(c.World(out float r), point) <= r + 1e-6f).ToArray();

		public static Collider2D[] OverlapCircleAll(Vector2 point, float radius, int layerMask = -1) =>
			Active(layerMask).Where(c => Dist(c.World(out float r), point) <= r + radius).ToArray();

		/// <summary>
		/// This is answered from the shapes' current corners, and a gap of up to Eps still counts
		/// as touching; Unity instead reports the contacts found in its last physics step.
		/// </summary>
		public static bool IsTouching(Collider2D a, Collider2D b)
		{
			if (!a.enabled || !b.enabled || !a.gameObject.activeInHierarchy || !b.gameObject.activeInHierarchy) return false;
			Vector2[] p = a.World(out float ra), q = b.World(out float rb);
			if (p.Length == 0 || q.Length == 0) return false;
			float gap = Math.Min(p.Min(v => Dist(q, v)), q.Min(v => Dist(p, v)));
			for (int i = 0; i < p.Length; i++)
				for (int j = 0; j < q.Length; j++)
					if (Cross(p[i], p[(i + 1) % p.Length] - p[i], q[j], q[(j + 1) % q.Length]) <= 1) gap = 0;
			return gap <= ra + rb + Eps;
		}

		// The nearest hit along the ray; a collider holding the origin is not hit (queries do not start in colliders).
		public static RaycastHit2D Raycast(Vector2 origin, Vector2 direction, float distance = float.PositiveInfinity, int layerMask = -1)
		{
			var hit = new RaycastHit2D();
			float len = Len(direction);
			if (len == 0) return hit;
			Vector2 d = direction * (1 / len);
			foreach (var c in Active(layerMask))
			{
				Vector2[] p = c.World(out float r);
				if (p.Length == 0 || Dist(p, origin) <= r) continue;
				float t = float.PositiveInfinity; Vector2 n = Vector2.zero;
				if (r > 0)
				{
					Vector2 f = origin - p[0];
					float b = f.x * d.x + f.y * d.y, disc = b * b - (f.x * f.x + f.y * f.y - r * r), s = disc < 0 ? -1 : -b - (float)Math.Sqrt(disc);
					if (s >= 0) { t = s; n = (origin + d * t - p[0]) * (1 / r); }
				}
				else for (int i = 0; i < p.Length; i++)
				{
					Vector2 e = p[(i + 1) % p.Length] - p[i];
					float s = Cross(origin, d, p[i], p[(i + 1) % p.Length]);
					if (s >= t) continue;
					t = s; n = new Vector2(-e.y, e.x) * (1 / Len(e));
					if (n.x * d.x + n.y * d.y > 0) n = n * -1;
				}
				if (t > distance) continue;
				distance = t;
				hit = new RaycastHit2D { collider = c, point = origin + d * t, normal = n };
			}
			return hit;
		}

		internal static float Len(Vector2 v) => (float)Math.Sqrt(v.x * v.x + v.y * v.y);

		// Distance from a point to a shape given by its corners: 0 inside, else to the nearest edge.
		static float Dist(Vector2[] p, Vector2 v)
		{
			bool inside = false; float m = float.PositiveInfinity;
			for (int i = 0, j = p.Length - 1; i < p.Length; j = i++)
			{
				Vector2 a = p[j], e = p[i] - a, w = v - a;
				if ((p[i].y > v.y) != (a.y > v.y) && v.x < a.x + e.x * (v.y - a.y) / e.y) inside = !inside;
				float ee = e.x * e.x + e.y * e.y, k = ee == 0 ? 0 : Math.Clamp((w.x * e.x + w.y * e.y) / ee, 0, 1);
				m = Math.Min(m, Len(w - e * k));
			}
			return inside && p.Length > 2 ? 0 : m;
		}

		// Where along o + t * d (t >= 0) the segment a-b is crossed, or infinity.
		static float Cross(Vector2 o, Vector2 d, Vector2 a, Vector2 b)
		{
			Vector2 e = b - a, w = a - o;
			float den = d.x * e.y - d.y * e.x;
			if (den == 0) return float.PositiveInfinity;
			float t = (w.x * e.y - w.y * e.x) / den, u = (w.x * d.y - w.y * d.x) / den;
			return t >= 0 && u >= 0 && u <= 1 ? t : float.PositiveInfinity;
		}
	}
}
