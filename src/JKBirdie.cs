/*
 * Moves a looping bird sprite across the level. It starts on a random side, and after a ten-second
 * wait it gets a one-in-four chance every nine seconds to fly to the opposite limit, unless it is
 * already flying or the level's orange or cloud state blocks it. A scare notification speeds it up
 * and turns it toward positive x.
 */
using UnityEngine;
using System.Collections;

public class JKBirdie : JKAnimation {

	public float speed;
	private float xLimit;

	public int sign = 1;

	private bool flying;

	void Start () {
		InitJKAnimation ();
		if (MainFile.Instance.part == 2) {
			// The frame delay is set after InitJKAnimation and before the first clip starts, so
			// the clip uses it; a frameDelay of 0.04 gives 0.056 in part 2.
			delayBetweenFrames = MainFile.Instance.frameDelay * 1.4f;
		} else {
			delayBetweenFrames = MainFile.Instance.frameDelay * 2.1f;
		}
		
		StartFlyAnimation ();
		if (UnityEngine.Random.value > 0.5) {
			sign = -1;
		}
		SetTurn ();
		// xLimit is the negated x of the birdie marker, and the bird is placed at sign * xLimit.
		xLimit = - LevelControllerCO2.Instance.levelUIController.birdiePosition.position.x;
		transform.position = new Vector3 (sign * xLimit, transform.position.y, 0);
		InvokeRepeating ("Fly", 10, 9);
		NotificationCenter.getI.addCallback("SCARE_ANIMATION_NOTIFY", new NotificationCenter.callback(ScareAnimationHandler));
    }
	
	private void StartFlyAnimation () {
		// Passing itself as the callback restarts the clip each time it ends, without returning to
		// the first frame.
		StartNonIdleAnimation("unic", "static", StartFlyAnimation, false);
	}
	
	private void Fly () {
		if (flying || UnityEngine.Random.Range(0, 4) != 0 || LevelControllerCO2.Instance.orangeIsDead || LevelControllerCO2.Instance.cloud.cloudGoes || LevelControllerCO2.Instance.cloud.cloudDone) {
			return;
		}
		flying = true;
		StartCoroutine(Flying());
	}
	
	/// <summary>
	/// Steps by speed every delayBetweenFrames seconds: sign 1 decreases x until it reaches
	/// -xLimit, and sign -1 increases it until xLimit, after which the sign flips for the return
	/// trip.
	/// </summary>
	IEnumerator Flying () {
		while (IsInsideFlightLimit()) {
			Vector3 pos = transform.position;
			pos.x -= sign * speed;
			transform.position = pos;
			yield return new WaitForSeconds(delayBetweenFrames);
		}
		sign *= -1;
		flying = false;
		SetTurn();
	}
	
	private bool IsInsideFlightLimit () {
		if (sign == 1) {
			return (transform.position.x > - xLimit);
		}
		return  (transform.position.x < xLimit);
	}
	
	private void SetTurn () {
		Vector3 scaleTemp = transform.localScale;
		transform.localScale = new Vector3(Mathf.Abs(scaleTemp.x) * sign, scaleTemp.y, scaleTemp.z);
	}
	
	//birdie fly fastly from mountains
	private void ScareAnimationHandler(UnityEngine.Object arg)  {
		speed *= 3.5f;
		sign = -1;
		SetTurn ();
		_animation.ChangeDelayBetweenFrames(0.012f);
	}

	protected override void OnDestroy () {
		base.OnDestroy();
		NotificationCenter.getI.removeCallback("SCARE_ANIMATION_NOTIFY", new NotificationCenter.callback(ScareAnimationHandler));
	}
}
