/*
 * Plays a sound and calls CreatePyl at the contact points when this object hits something hard
 * enough. The sound stays off for the first 2 seconds and then has a 1.2-second cooldown after
 * each hit.
 */
using UnityEngine;

public class FallObjectsController : MonoBehaviour {

	public string soundName;
	private bool canSound;

	void Start(){
		Invoke("CanSound", 2.0f);
	}

	void CanSound(){
		canSound = true;
	}

	void OnCollisionEnter2D(Collision2D pCollision){
		// Hits with "kaka"-tagged colliders, or with a relative speed below 4, produce nothing.
		if(!canSound || pCollision.collider.tag == "kaka" || pCollision.relativeVelocity.magnitude < 4)
			return;

		SoundManager.Instance.PlaySound(soundName, false, false, true);

		ContactPoint2D[] contacts = pCollision.contacts;
		// A single contact gives one call; otherwise the first and last contact points each get
		// one.
		if(contacts.Length == 1){
			LevelControllerCO2.Instance.CreatePyl(contacts[0].point);
		}else{
			LevelControllerCO2.Instance.CreatePyl(contacts[0].point);
			LevelControllerCO2.Instance.CreatePyl(contacts[contacts.Length-1].point);
		}

		canSound = false;
		Invoke("CanSound", 1.2f);
	}
}
