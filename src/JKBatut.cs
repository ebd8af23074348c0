using UnityEngine;

public class JKBatut : JKAnimation {

	void Start () {
		InitJKAnimation();
	}
	
	//if physics object land to batut - make jump animation
	public void OnCollisionEnter2D (Collision2D collision) {
		if (collision.collider.gameObject.layer == LayerMask.NameToLayer ("dynamic")) {
			StopFinalAnimation(true, null);
			StartNonIdleAnimation("unic", "jump", null, true);
			SoundManager.Instance.PlaySound("trampoline", false, false, true);
		}
	}
}
