// Stands in for iTween (a tween library): each tween is a component on its target that advances every frame.
using System;
using System.Collections;
using UnityEngine;

/// <summary>
/// Each Launch call adds a component to its target that waits out its delay, takes the start value
/// on its first frame while ending started tweens of the same kind, then eases position, scale or
/// rotation towards the goal or shakes about the start, sending the update and complete messages.
/// </summary>
public class iTween : MonoBehaviour
{
	/// <summary>
	/// The library's EaseType has many more curves; this stub defines only these four, keeping the
	/// library's default of easeOutExpo.
	/// </summary>
	public enum EaseType { linear, easeOutCubic, easeOutExpo, easeOutElastic }

	public enum LoopType { none, loop, pingPong }

	private string kind, tweenName, onComplete, onUpdate;
	private GameObject onCompleteTarget, onUpdateTarget;
	private Vector3 from, to, amount;
	private float time = 1f, delay, elapsed;
	private bool isLocal, ignoreTimeScale, started, stopped, reverse;
	private EaseType easeType = EaseType.easeOutExpo;
	private LoopType loopType = LoopType.none;

	public static Hashtable Hash(params object[] args)
	{
		Hashtable hash = new Hashtable();
		for (int i = 0; i + 1 < args.Length; i += 2)
			hash[args[i]] = args[i + 1];
		return hash;
	}

	public static void MoveTo(GameObject target, Hashtable args) { Launch(target, args, "move"); }

	public static void ScaleTo(GameObject target, Hashtable args) { Launch(target, args, "scale"); }

	public static void RotateTo(GameObject target, Hashtable args) { Launch(target, args, "rotate"); }

	public static void ShakePosition(GameObject target, Hashtable args) { Launch(target, args, "shakePosition"); }

	public static void ShakePosition(GameObject target, Vector3 amount, float time) { Launch(target, Hash("amount", amount, "time", time), "shakePosition"); }

	public static void ShakeRotation(GameObject target, Hashtable args) { Launch(target, args, "shakeRotation"); }

	public static void Stop(GameObject target) { StopByName(target, null); }

	public static void StopByName(GameObject target, string name)
	{
		foreach (iTween tween in target.GetComponents<iTween>())
			if (name == null || tween.tweenName == name)
				tween.End();
	}

	static void Launch(GameObject target, Hashtable args, string kind)
	{
		Hashtable a = new Hashtable();
		// Only the keys read below take effect here; keys the library accepts, such as onstart or
		// oncompleteparams, are ignored.
		foreach (DictionaryEntry entry in args)
			a[entry.Key.ToString().ToLower()] = entry.Value;
		iTween t = target.AddComponent<iTween>();
		t.kind = kind;
		t.tweenName = a["name"] as string;
		if (a.Contains("position")) t.to = (Vector3)a["position"];
		if (a.Contains("scale")) t.to = (Vector3)a["scale"];
		if (a.Contains("z")) t.to = new Vector3(0f, 0f, Convert.ToSingle(a["z"]));
		if (a.Contains("amount")) t.amount = (Vector3)a["amount"];
		if (a.Contains("time")) t.time = Convert.ToSingle(a["time"]);
		if (a.Contains("delay")) t.delay = Convert.ToSingle(a["delay"]);
		if (a.Contains("easetype")) t.easeType = (EaseType)a["easetype"];
		if (a.Contains("looptype")) t.loopType = (LoopType)a["looptype"];
		t.isLocal = a.Contains("islocal") && (bool)a["islocal"];
		t.ignoreTimeScale = a.Contains("ignoretimescale") && (bool)a["ignoretimescale"];
		t.onComplete = a["oncomplete"] as string;
		t.onCompleteTarget = a["oncompletetarget"] as GameObject;
		t.onUpdate = a["onupdate"] as string;
		t.onUpdateTarget = a["onupdatetarget"] as GameObject;
	}

	void Begin()
	{
		started = true;
		foreach (iTween other in GetComponents<iTween>())
			if (other != this && other.started && other.kind == kind)
				other.End();
		if (kind == "scale")
			from = transform.localScale;
		else if (kind == "rotate" || kind == "shakeRotation")
			from = isLocal ? transform.localEulerAngles : transform.eulerAngles;
		else
			from = isLocal ? transform.localPosition : transform.position;
		if (kind == "rotate")
		{
			float turn = (to.z - from.z) % 360f;
			to = new Vector3(from.x, from.y, from.z + (turn > 180f ? turn - 360f : turn < -180f ? turn + 360f : turn));
		}
	}

	void Update()
	{
		if (stopped) return;
		float dt = ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		if (!started)
		{
			delay -= dt;
			if (delay > 0f) return;
			Begin();
		}
		elapsed += dt;
		float p = time > 0f ? Math.Min(elapsed / time, 1f) : 1f;
		Apply(p);
		if (onUpdate != null)
			(onUpdateTarget != null ? onUpdateTarget : gameObject).SendMessage(onUpdate, SendMessageOptions.DontRequireReceiver);
		if (stopped || p < 1f) return;
		if (loopType == LoopType.none)
		{
			End();
			if (onComplete != null)
				(onCompleteTarget != null ? onCompleteTarget : gameObject).SendMessage(onComplete, SendMessageOptions.DontRequireReceiver);
			return;
		}
		elapsed = 0f;
		if (loopType == LoopType.pingPong) reverse = !reverse;
	}

	// A shake moves its object about where it started, less as it runs out, and back there at the end.
	void Apply(float p)
	{
		if (kind == "shakePosition" || kind == "shakeRotation")
		{
			float d = 1f - p;
			Vector3 offset = new Vector3(UnityEngine.Random.Range(-amount.x, amount.x) * d, UnityEngine.Random.Range(-amount.y, amount.y) * d, UnityEngine.Random.Range(-amount.z, amount.z) * d);
			Set(from + offset);
			return;
		}
		Set(from + (to - from) * Ease(reverse ? 1f - p : p));
	}

	void Set(Vector3 v)
	{
		if (kind == "scale") transform.localScale = v;
		else if (kind == "rotate" || kind == "shakeRotation")
		{
			if (isLocal) transform.localEulerAngles = v; else transform.eulerAngles = v;
		}
		else if (isLocal) transform.localPosition = v;
		else transform.position = v;
	}

	float Ease(float t)
	{
		switch (easeType)
		{
			case EaseType.linear: return t;
			case EaseType.easeOutCubic: t -= 1f; return t * t * t + 1f;
			case EaseType.easeOutElastic: return t <= 0f || t >= 1f ? t : MathF.Pow(2f, -10f * t) * MathF.Sin((t - 0.075f) * 2f * MathF.PI / 0.3f) + 1f;
			default: return t >= 1f ? 1f : 1f - MathF.Pow(2f, -10f * t);
		}
	}

	void End()
	{
		if (stopped) return;
		stopped = true;
		if (started && (kind == "shakePosition" || kind == "shakeRotation")) Set(from);
		Destroy(this);
	}
}
