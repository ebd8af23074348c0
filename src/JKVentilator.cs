/*
 * Drives a fan that, on every physics step, casts five wind rays and pushes the dynamic bodies
 * they hit. Now and then it also shows a pooled JKVeter along a ray's clipped length. Only the
 * first fan to start owns the shared looped wind sound, tracked in the static whoSounding. That
 * owner alone pauses, resumes and releases the sound.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// A wind ray from start to end in world coordinates, as passed to Physics2D.Raycast.
/// </summary>
[Serializable]
public struct VentilatorRay
{
	public Vector2 start;

	public Vector2 end;

	public VentilatorRay(Vector2 pStart, Vector2 pEnd)
	{
		this.start = pStart;
		this.end = pEnd;
	}
}


public class JKVentilator : JKAnimation
{
	public float windForce;

	public string zVeter;

	public float border;

	public float livingTime;

	public VentilatorRay[] rays;

	public int zSopli;

	public float povorot;

	public GameObject veterPrefab;

	private int layerDynamic;

	private LayerMask veterLayer;

	public List<Vector3> raysArray = new List<Vector3>();

	public List<JKVeter> soplyasArray = new List<JKVeter>();

	public JKVeter readySoplya;

	public float koeffVeter = 0.07f;

	private AudioClipData ventilatorSound;

	public static GameObject whoSounding = null;

	private bool addedNotifyForSound;

private void Start()
{
	this.InitJKAnimation();
	this.StartVent();
	this.layerDynamic = LayerMask.NameToLayer("dynamic");
	// Rays stop at the first dynamic, static or bombStatic collider.
	this.veterLayer = (1 << LayerMask.NameToLayer("dynamic") | 1 << LayerMask.NameToLayer("static") | 1 << LayerMask.NameToLayer("bombStatic"));
	// There is one end slot per ray. CheckRays uses rays 0 to 4, so rays needs at least five
	// entries.
	for (int i = 0; i < 5; i++)
	{
		this.raysArray.Add(Vector3.zero);
	}
	this.veterPrefab.GetComponent<JKVeter>().InitSpriteSoplya();
	this.InitSoply();
	// Fans started while another owns the sound stay silent.
	if (JKVentilator.whoSounding == null)
	{
		this.addedNotifyForSound = true;
		JKVentilator.whoSounding = base.gameObject;
		this.ventilatorSound = SoundManager.Instance.PlaySound("windMakersCycle", true, true, true);
		NotificationCenter.getI.addCallback(Constants.STOP_LOOPED_SOUND_NOTIFY, new NotificationCenter.callback(this.StopLoopedSound));
	}
}

private void StopLoopedSound(object sender)
{
	if (this.addedNotifyForSound)
	{
		SoundManager.Instance.StopSound(this.ventilatorSound, false, null, true);
	}
}

public override void PauseActorHandler(object sender)
{
	base.PauseActorHandler(sender);
	if (this.addedNotifyForSound)
	{
		SoundManager.Instance.StopSound(this.ventilatorSound, true, null, true);
	}
}

public override void ResumeActorHandler(object sender)
{
	base.ResumeActorHandler(sender);
	if (JKVentilator.whoSounding == base.gameObject)
	{
		this.ventilatorSound = SoundManager.Instance.PlaySound("windMakersCycle", true, true, true);
	}
}

public void InitSoply()
{
	this.soplyasArray = new List<JKVeter>();
	// Pre-builds 60 inactive JKVeter objects parked off to the side. SpawnVeter takes the first
	// one and removes it from the list, so none is handed out twice.
	for (int i = 0; i < 60; i++)
	{
		JKVeter veter = UnityEngine.Object.Instantiate<GameObject>(this.veterPrefab).GetComponent<JKVeter>();
		veter.ventilatorRef = this;
		veter.gameObject.SetActive(false);
		veter.InitSpriteSoplya();
		veter.transform.position = new Vector2(600f, -650f);
		this.soplyasArray.Add(veter);
	}
}

public void InitSoplySprites()
{
	using (List<JKVeter>.Enumerator enumerator = this.soplyasArray.GetEnumerator())
	{
		while (enumerator.MoveNext())
		{
			JKVeter veter = enumerator.Current;
			veter.InitSpriteSoplya();
		}
	}
}

private void StartVent()
{
	base.StartNonIdleAnimation("unic", "static", new System.Action(this.StartVent), true, false);
}

private void SpawnVeter(int rayIndex)
{
	if (this.isPaused)
	{
		return;
	}
	Vector2 end = this.rays[rayIndex].end;
	float magnitude = (end - this.rays[rayIndex].start).magnitude;
	Vector2 direction = end - this.rays[rayIndex].start;
	direction.Normalize();
	// The ray is clipped at the first hit. A dynamic body not tagged heavy is pushed along the ray
	// by koeffVeter times windForce each physics step; for example, 0.07 × 100 gives a force of 7.
	RaycastHit2D hit = Physics2D.Raycast(this.rays[rayIndex].start, direction, magnitude, this.veterLayer);
	if (hit.collider != null)
	{
		end = hit.point;
		if (hit.collider.gameObject.layer == this.layerDynamic && hit.collider.tag != "heavy")
		{
			hit.collider.GetComponent<Rigidbody2D>().AddForce(direction * this.koeffVeter * this.windForce, ForceMode2D.Force);
		}
	}
	// Random.Range(0, 3) yields 0, 1 or 2, so roughly one step in three per ray shows a wind
	// sprite; the push above happens every step.
	if (UnityEngine.Random.Range(0, 3) != 0)
	{
		return;
	}
	this.raysArray[rayIndex] = end;
	if (this.soplyasArray.Count > 0)
	{
		JKVeter jkveter = this.soplyasArray[0];
		jkveter.numVeter = rayIndex;
		jkveter.Init(this.zVeter, this.zSopli + rayIndex, this.rays[rayIndex].start, end, UnityEngine.Random.Range(0.4f, 1.4f));
		jkveter.transform.rotation = base.transform.rotation;
		this.soplyasArray.Remove(jkveter);
	}
}

private void CheckRays()
{
	this.SpawnVeter(0);
	this.SpawnVeter(1);
	this.SpawnVeter(2);
	this.SpawnVeter(3);
	this.SpawnVeter(4);
}

private void FixedUpdate()
{
	this.CheckRays();
}

protected override void OnDestroy()
{
	base.OnDestroy();
	// Only the owner clears whoSounding and unregisters, so a silent fan being destroyed leaves
	// the owner's claim intact.
	if (this.addedNotifyForSound)
	{
		JKVentilator.whoSounding = null;
		NotificationCenter.getI.removeCallback(Constants.STOP_LOOPED_SOUND_NOTIFY, new NotificationCenter.callback(this.StopLoopedSound));
	}
}
}
