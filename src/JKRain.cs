/*
 * Plays a rain animation that restarts itself by passing StartRain as its own callback, tilted 21
 * degrees about z and scaled up 1.19 times on x and y.
 */
using UnityEngine;

public class JKRain : JKAnimation
{
  void Start ()
  {
	this.InitJKAnimation ();
	this.StartRain ();
	base.transform.eulerAngles = new Vector3 (0f, 0f, 21f);
	base.transform.localScale = new Vector3 (base.transform.localScale.x * 1.19f, base.transform.localScale.y * 1.19f, 1f);
  }

  private void StartRain ()
  {
	base.StartNonIdleAnimation ("unic", "rain", new System.Action (this.StartRain), true, false);
  }
}
