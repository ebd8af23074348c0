// Stands in for UnityEngine.Object, GameObject, Component and Behaviour: objects, destroy, Instantiate and activation.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using System.Runtime.CompilerServices;

namespace UnityEngine
{
	public class Object
	{
		string _name;
		internal bool destroyed, dying;
		public virtual string name { get => _name; set => _name = value; }

		static bool Alive(Object o) => o is not null && !o.destroyed;
		public static bool operator ==(Object a, Object b) => Alive(a) || Alive(b) ? ReferenceEquals(a, b) : true;
		public static bool operator !=(Object a, Object b) => !(a == b);
		public static implicit operator bool(Object o) => Alive(o);
		public override bool Equals(object other) => other == null ? !Alive(this) : ReferenceEquals(this, other);
		public override int GetHashCode() => RuntimeHelpers.GetHashCode(this);

		internal static readonly List<Object> pendingDestroy = new List<Object>();
		public static void Destroy(Object obj) { if (Alive(obj) && !pendingDestroy.Contains(obj)) pendingDestroy.Add(obj); }
		public static void DestroyImmediate(Object obj)
		{
			if (!Alive(obj) || obj.dying) return;
			obj.dying = true;
			if (obj is GameObject go) go.Kill();
			else if (obj is Component c && c is not Transform) c.Kill();
			else if (obj is not Component) obj.destroyed = true;
		}
		internal static void FlushDestroys()
		{
			while (pendingDestroy.Count > 0)
			{
				var list = pendingDestroy.ToArray();
				pendingDestroy.Clear();
				foreach (var o in list) DestroyImmediate(o);
			}
		}
		public static void DontDestroyOnLoad(Object target)
		{
			var t = (target as GameObject)?.transform ?? (target as Component)?.transform;
			if (t != null) { while (t.parent != null) t = t.parent; t.gameObject.keep = true; }
		}

		public static T Instantiate<T>(T original) where T : Object => Instantiate(original, null);
		public static T Instantiate<T>(T original, Transform parent) where T : Object
		{
			// Only a GameObject or a component can be cloned here; any other Object, such as an
			// AudioClip, leaves src null and throws, while Unity clones any Object.
			var src = (original as GameObject) ?? (original as Component)?.gameObject;
			var map = new Dictionary<object, object>(ReferenceEqualityComparer.Instance);
			var root = CloneTree(src.transform, parent, map);
			foreach (var pair in map.ToArray()) CopyFields(pair.Key, pair.Value, map);
			root.name = src.name + "(Clone)";
			root.SyncTree();
			return (T)map[original];
		}

		static GameObject CloneTree(Transform t, Transform parent, Dictionary<object, object> map)
		{
			var go = new GameObject(t.gameObject.name, t is RectTransform);
			go.building = true;
			map[t.gameObject] = go;
			map[t] = go.transform;
			if (parent != null) go.transform.SetParent(parent, false);
			foreach (var c in t.gameObject.components)
				if (c is not Transform) map[c] = go.Add((Component)Activator.CreateInstance(c.GetType(), true));
			foreach (var child in t.children) CloneTree(child, go.transform, map);
			go.building = false;
			return go;
		}

		static readonly HashSet<string> noCopy = new HashSet<string> { "_parent", "children", "components", "building", "keep", "asset", "destroyed", "dying", "<gameObject>k__BackingField", "<transform>k__BackingField" };

		// As Unity serialises them: a script's public fields; the engine's own state in full.
		static void CopyFields(object from, object to, Dictionary<object, object> map)
		{
			for (var t = from.GetType(); t != null && t != typeof(object); t = t.BaseType)
				foreach (var f in t.GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly))
					if (!f.IsDefined(typeof(NonSerializedAttribute)) && !noCopy.Contains(f.Name) && (f.IsPublic || t.Assembly == typeof(Object).Assembly))
						f.SetValue(to, CloneValue(f.GetValue(from), map));
		}

		static object CloneValue(object v, Dictionary<object, object> map)
		{
			if (v == null || v is string || v.GetType().IsValueType) return v;
			if (map.TryGetValue(v, out var done)) return done;
			if (v is Object) return v;
			// Delegate fields are copied with their targets moved to the clones; Unity does not
			// serialise plain delegates, so its clone keeps what its own initialiser set.
			if (v is Delegate d)
			{
				Delegate res = null;
				foreach (var part in d.GetInvocationList())
					res = Delegate.Combine(res, part.Target is Object o && map.TryGetValue(o, out var to) ? Delegate.CreateDelegate(part.GetType(), to, part.Method) : part);
				return res;
			}
			if (v is Array a)
			{
				var copy = Array.CreateInstance(a.GetType().GetElementType(), a.Length);
				map[v] = copy;
				for (int i = 0; i < a.Length; i++) copy.SetValue(CloneValue(a.GetValue(i), map), i);
				return copy;
			}
			if (v is IList list && v.GetType().IsGenericType && v.GetType().GetGenericTypeDefinition() == typeof(List<>))
			{
				var copy = (IList)Activator.CreateInstance(v.GetType());
				map[v] = copy;
				foreach (var e in list) copy.Add(CloneValue(e, map));
				return copy;
			}
			if (v.GetType().IsDefined(typeof(SerializableAttribute)))
			{
				var copy = RuntimeHelpers.GetUninitializedObject(v.GetType());
				map[v] = copy;
				CopyFields(v, copy, map);
				return copy;
			}
			// An object of a class without Serializable ends up shared by original and clone;
			// Unity does not serialise such a field, so its clone keeps its own initial value.
			return v;
		}
	}

	public sealed class GameObject : Object
	{
		internal static List<GameObject> all = new List<GameObject>();
		internal List<Component> components = new List<Component>();
		internal bool keep, asset, building;
		bool _active = true;
		public string tag = "Untagged";
		public int layer;
		public Transform transform { get; internal set; }

		public GameObject(string name) : this(name, false) { }
		internal GameObject(string name, bool rect)
		{
			this.name = name;
			Add(rect ? new RectTransform() : new Transform());
			all.Add(this);
		}

		public GameObject gameObject => this;
		public bool activeSelf => _active;
		public bool activeInHierarchy => !destroyed && !building && _active && (transform.parent == null ? !asset : transform.parent.gameObject.activeInHierarchy);
		public void SetActive(bool value) { if (_active != value) { _active = value; SyncTree(); } }

		internal void SyncTree()
		{
			foreach (var c in components.ToArray()) (c as MonoBehaviour)?.Sync();
			foreach (var child in transform.children.ToArray()) child.gameObject.SyncTree();
		}

		internal Component Add(Component c)
		{
			c.gameObject = this;
			if (c is Transform t)
			{
				var old = transform;
				transform = t;
				if (old != null)
				{
					t.localPosition = old.localPosition; t.localEulerAngles = old.localEulerAngles; t.localScale = old.localScale;
					t._parent = old._parent; t.children = old.children;
					if (t._parent != null) t._parent.children[t._parent.children.IndexOf(old)] = t;
					foreach (var ch in t.children) ch._parent = t;
					components[components.IndexOf(old)] = t;
					old.destroyed = true;
					return t;
				}
			}
			components.Add(c);
			if (c is MonoBehaviour mb) { MonoBehaviour.behaviours.Add(mb); mb.Sync(); }
			return c;
		}

		public T AddComponent<T>() where T : Component => (T)AddComponent(typeof(T));
		internal Component AddComponent(Type type)
		{
			if (type == typeof(RectTransform) && transform is RectTransform) return transform;
			return Add((Component)Activator.CreateInstance(type, true));
		}

		public T GetComponent<T>() => components.OfType<T>().FirstOrDefault();
		public T[] GetComponents<T>() => components.OfType<T>().ToArray();

		public void SendMessage(string methodName, SendMessageOptions options) => SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver)
		{
			bool found = false;
			foreach (var mb in components.OfType<MonoBehaviour>().ToArray()) found |= mb.Call(methodName, value);
			if (!found && options == SendMessageOptions.RequireReceiver)
				Debug.LogError("SendMessage " + methodName + " has no receiver!");
		}

		/// <summary>
		/// Matches the whole name only; Unity also takes a path such as Parent/Child.
		/// </summary>
		public static GameObject Find(string name) => all.FirstOrDefault(g => g.name == name && g.activeInHierarchy);
		/// <summary>
		/// A tag that is not defined gives an empty array here, unlike Unity, which throws.
		/// </summary>
		public static GameObject[] FindGameObjectsWithTag(string tag) => all.Where(g => g.tag == tag && g.activeInHierarchy).ToArray();

		internal void Kill()
		{
			foreach (var child in transform.children.ToArray()) DestroyImmediate(child.gameObject);
			foreach (var c in components.ToArray()) DestroyImmediate(c);
			transform.SetParent(null, true);
			destroyed = transform.destroyed = true;
			all.Remove(this);
		}
	}

	public class Component : Object
	{
		public GameObject gameObject { get; internal set; }
		public Transform transform => gameObject.transform;
		public override string name { get => gameObject.name; set => gameObject.name = value; }
		public string tag { get => gameObject.tag; set => gameObject.tag = value; }
		public T GetComponent<T>() => gameObject.GetComponent<T>();
		public T[] GetComponents<T>() => gameObject.GetComponents<T>();
		public void SendMessage(string methodName, SendMessageOptions options) => gameObject.SendMessage(methodName, null, options);
		public void SendMessage(string methodName, object value = null, SendMessageOptions options = SendMessageOptions.RequireReceiver) => gameObject.SendMessage(methodName, value, options);

		internal virtual void Kill()
		{
			gameObject.components.Remove(this);
			destroyed = true;
		}
	}

	public class Behaviour : Component
	{
		bool _enabled = true;
		public bool enabled { get => _enabled; set { _enabled = value; (this as MonoBehaviour)?.Sync(); } }
	}

	public enum SendMessageOptions { RequireReceiver, DontRequireReceiver }
}
