// Stands in for UnityEngine.Transform and RectTransform: the hierarchy with positions, rotations about z and scales.
using System;
using System.Collections;
using System.Collections.Generic;

namespace UnityEngine
{
	public class Transform : Component, IEnumerable
	{
		internal Transform _parent;
		internal List<Transform> children = new List<Transform>();
		public Vector3 localPosition;
		public Vector3 localScale = new Vector3(1f, 1f, 1f);
		Vector3 _euler;

		public Transform parent { get => _parent; set => SetParent(value, true); }
		public int childCount => children.Count;
		public Transform GetChild(int index) => children[index];
		public IEnumerator GetEnumerator() => children.ToArray().GetEnumerator();

		public void SetParent(Transform p, bool worldPositionStays = true)
		{
			Vector3 pos = position, rot = eulerAngles, sc = lossyScale;
			if (!ReferenceEquals(p, _parent))
			{
				_parent?.children.Remove(this);
				_parent = p;
				p?.children.Add(this);
			}
			if (worldPositionStays)
			{
				position = pos;
				eulerAngles = rot;
				var ps = p == null ? new Vector3(1f, 1f, 1f) : p.lossyScale;
				localScale = new Vector3(sc.x / D(ps.x), sc.y / D(ps.y), sc.z / D(ps.z));
			}
			gameObject.SyncTree();
		}

		static float D(float v) => v == 0f ? 1f : v;
		static float N(float a) => (a % 360f + 360f) % 360f;

		public Vector3 localEulerAngles { get => _euler; set => _euler = new Vector3(N(value.x), N(value.y), N(value.z)); }
		public Vector3 eulerAngles
		{
			get { var p = _parent == null ? default : _parent.eulerAngles; return new Vector3(N(p.x + _euler.x), N(p.y + _euler.y), N(p.z + _euler.z)); }
			set { var p = _parent == null ? default : _parent.eulerAngles; localEulerAngles = new Vector3(value.x - p.x, value.y - p.y, value.z - p.z); }
		}
		public Quaternion rotation { get => Quaternion.Euler(eulerAngles); set => eulerAngles = value.eulerAngles; }
		public Quaternion localRotation { get => Quaternion.Euler(_euler); set => localEulerAngles = value.eulerAngles; }
		internal Vector3 lossyScale
		{
			get { var p = _parent == null ? new Vector3(1f, 1f, 1f) : _parent.lossyScale; return new Vector3(p.x * localScale.x, p.y * localScale.y, p.z * localScale.z); }
		}
		public Vector3 position
		{
			get => _parent == null ? localPosition : _parent.TransformPoint(localPosition);
			set => localPosition = _parent == null ? value : _parent.InverseTransformPoint(value);
		}

		public void Rotate(float xAngle, float yAngle, float zAngle) => Rotate(new Vector3(xAngle, yAngle, zAngle));
		public void Rotate(Vector3 eulers) => localEulerAngles = new Vector3(_euler.x + eulers.x, _euler.y + eulers.y, _euler.z + eulers.z);

		public Vector3 TransformPoint(Vector3 p)
		{
			// Only the z angle and the scale move a point here, and the x and y angles are kept
			// but ignored, unlike Unity, which applies the full 3D rotation.
			float a = _euler.z * MathF.PI / 180f, c = MathF.Cos(a), s = MathF.Sin(a), x = p.x * localScale.x, y = p.y * localScale.y;
			var q = new Vector3(localPosition.x + c * x - s * y, localPosition.y + s * x + c * y, localPosition.z + p.z * localScale.z);
			return _parent == null ? q : _parent.TransformPoint(q);
		}

		public Vector3 InverseTransformPoint(Vector3 w)
		{
			if (_parent != null) w = _parent.InverseTransformPoint(w);
			float a = _euler.z * MathF.PI / 180f, c = MathF.Cos(a), s = MathF.Sin(a), x = w.x - localPosition.x, y = w.y - localPosition.y;
			return new Vector3((c * x + s * y) / D(localScale.x), (c * y - s * x) / D(localScale.y), (w.z - localPosition.z) / D(localScale.z));
		}
	}

	public class RectTransform : Transform
	{
		public enum Axis { Horizontal, Vertical }
		public Vector2 sizeDelta = new Vector2(100f, 100f);
		public Vector2 anchoredPosition { get => new Vector2(localPosition.x, localPosition.y); set => localPosition = new Vector3(value.x, value.y, localPosition.z); }
		/// <summary>
		/// The rect is always centred on the transform with sizeDelta as its full size, as if the
		/// pivot were centred and the anchors met at one point, whereas Unity derives it from the
		/// anchors and pivot.
		/// </summary>
		public Rect rect => new Rect(-sizeDelta.x / 2f, -sizeDelta.y / 2f, sizeDelta.x, sizeDelta.y);
		public void SetSizeWithCurrentAnchors(Axis axis, float size) { if (axis == Axis.Horizontal) sizeDelta.x = size; else sizeDelta.y = size; }
	}
}
