// Stands in for UnityEngine.MonoBehaviour: messages found by reflection, coroutines with their yield instructions, and Invoke timers.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace UnityEngine
{
	public class MonoBehaviour : Behaviour
	{
		internal static List<MonoBehaviour> behaviours = new List<MonoBehaviour>();
		[NonSerialized] internal bool awoken, started, live;
		[NonSerialized] internal List<Coroutine> coroutines = new List<Coroutine>();
		[NonSerialized] internal List<Invocation> invokes = new List<Invocation>();

		static readonly Dictionary<(Type, string), MethodInfo> cache = new Dictionary<(Type, string), MethodInfo>();
		static MethodInfo Find(Type type, string name)
		{
			if (cache.TryGetValue((type, name), out var m)) return m;
			// Any method of the name with one parameter is taken too, so an Update(x) runs here
			// with the argument or null, where Unity rejects messages such as Update or Start that
			// take parameters.
			for (var t = type; m == null && t != typeof(MonoBehaviour); t = t.BaseType)
				m = t.GetMethods(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic | BindingFlags.DeclaredOnly)
					.FirstOrDefault(x => x.Name == name && x.GetParameters().Length <= 1);
			return cache[(type, name)] = m;
		}

		object Run(MethodInfo m, object arg)
		{
			try { return m.Invoke(this, m.GetParameters().Length == 0 ? null : new[] { arg }); }
			catch (TargetInvocationException e) { Host.Fail(e.InnerException); return null; }
		}

		internal bool Call(string name, object arg = null)
		{
			var m = Find(GetType(), name);
			if (m == null) return false;
			if (Run(m, arg) is IEnumerator e) StartCoroutine(e);
			return true;
		}

		internal void Sync()
		{
			if (destroyed || dying) return;
			if (gameObject.activeInHierarchy && !awoken) { awoken = true; Call("Awake"); }
			bool act = gameObject.activeInHierarchy, on = act && enabled;
			if (!act) StopAllCoroutines();
			if (on == live) return;
			live = on;
			Call(on ? "OnEnable" : "OnDisable");
		}

		internal override void Kill()
		{
			if (live) { live = false; Call("OnDisable"); }
			if (awoken) Call("OnDestroy");
			StopAllCoroutines();
			invokes.Clear();
			behaviours.Remove(this);
			base.Kill();
		}

		internal static void Broadcast(string message, object arg = null, bool startedOnly = true)
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.live && (mb.started || !startedOnly) && !mb.destroyed) mb.Call(message, arg);
		}

		internal static void RunStarts()
		{
			foreach (var mb in behaviours.ToArray())
				if (mb.live && !mb.started && !mb.destroyed) { mb.started = true; mb.Call("Start"); }
		}

		internal static void RunCoroutines(int phase)
		{
			foreach (var mb in behaviours.ToArray())
				foreach (var c in mb.coroutines.ToArray())
					if (!mb.destroyed && c.Ready(phase)) c.Step();
		}

		internal static void RunInvokes()
		{
			foreach (var mb in behaviours.ToArray())
				foreach (var inv in mb.invokes.ToArray())
					while (!mb.destroyed && mb.invokes.Contains(inv) && inv.at <= Time.time)
					{
						if (inv.rate > 0f) inv.at += inv.rate; else mb.invokes.Remove(inv);
						mb.Call(inv.name);
					}
		}

		public Coroutine StartCoroutine(IEnumerator routine) => Begin(routine, null);
		public Coroutine StartCoroutine(string methodName, object value = null)
		{
			var m = Find(GetType(), methodName);
			if (m == null) { Debug.LogError("Coroutine '" + methodName + "' couldn't be started!"); return null; }
			return Begin(Run(m, value) as IEnumerator, methodName);
		}

		Coroutine Begin(IEnumerator routine, string method)
		{
			if (routine == null) return null;
			if (!gameObject.activeInHierarchy) { Debug.LogError("Coroutine couldn't be started because the game object '" + name + "' is inactive!"); return null; }
			var c = new Coroutine { routine = routine, method = method, owner = this };
			coroutines.Add(c);
			c.Step();
			return c;
		}

		public void StopCoroutine(string methodName)
		{
			foreach (var c in coroutines.Where(c => c.method == methodName).ToArray()) c.Stop();
		}

		public void StopAllCoroutines()
		{
			foreach (var c in coroutines.ToArray()) c.Stop();
		}

		public void Invoke(string methodName, float time) => invokes.Add(new Invocation { name = methodName, at = Time.time + time });
		public void InvokeRepeating(string methodName, float time, float repeatRate) => invokes.Add(new Invocation { name = methodName, at = Time.time + time, rate = repeatRate });
		public void CancelInvoke(string methodName) => invokes.RemoveAll(i => i.name == methodName);
	}

	internal sealed class Invocation { public string name; public float at, rate; }

	public class YieldInstruction { }

	public sealed class Coroutine : YieldInstruction
	{
		internal IEnumerator routine;
		internal string method;
		internal MonoBehaviour owner;
		internal object wait;
		internal float until;
		internal int frame;
		internal bool done;

		internal void Stop() { done = true; owner.coroutines.Remove(this); }

		// phase 0: after Update, 1: after FixedUpdate, 2: end of frame
		internal bool Ready(int phase)
		{
			if (done) return false;
			bool later = Time.frameCount > frame;
			switch (wait)
			{
				case WaitForEndOfFrame _: return phase == 2;
				case WaitForFixedUpdate _: return phase == 1 && later;
				case Coroutine c: return phase == 0 && c.done;
				case WaitForSeconds _: return phase == 0 && later && Time.time >= until;
				case WaitForSecondsRealtime _: return phase == 0 && later && Time.unscaledTime >= until;
				default: return phase == 0 && later;
			}
		}

		internal void Step()
		{
			while (!done)
			{
				try { if (!routine.MoveNext()) { Stop(); return; } }
				catch (Exception e) { Stop(); Host.Fail(e); return; }
				var cur = routine.Current;
				if (cur is IEnumerator nested) cur = owner.StartCoroutine(nested);
				if (cur is Coroutine c && c.done) continue;
				wait = cur;
				frame = Time.frameCount;
				until = cur is WaitForSeconds w ? Time.time + w.seconds : cur is WaitForSecondsRealtime r ? Time.unscaledTime + r.seconds : 0f;
				return;
			}
		}
	}

	public sealed class WaitForSeconds : YieldInstruction
	{
		internal float seconds;
		public WaitForSeconds(float seconds) { this.seconds = seconds; }
	}

	public class WaitForSecondsRealtime
	{
		internal float seconds;
		public WaitForSecondsRealtime(float time) { seconds = time; }
	}

	public sealed class WaitForEndOfFrame : YieldInstruction { }
	public sealed class WaitForFixedUpdate : YieldInstruction { }
}
