using UnityEngine;

public class JKAnimationWithCoin : JKAnimation {

	public const string CRY_ANIMATION_NOTIFY = "CRY_ANIMATION_NOTIFY";
	public const string JOY_ANIMATION_NOTIFY = "JOY_ANIMATION_NOTIFY";
	public const string SCARE_ANIMATION_NOTIFY = "SCARE_ANIMATION_NOTIFY";
	public const string STOP_SCARE_ANIMATION_NOTIFY = "STOP_SCARE_ANIMATION_NOTIFY";

	public bool canScare;

	private bool crying;
	
	private StarController starController;
	
	void Start () {
		InitJKAnimation();
		StartIdleAnimations();

		if (MainFile.Instance.part == 2) {
			NotificationCenter.getI.addCallback(CRY_ANIMATION_NOTIFY, new NotificationCenter.callback(CryAnimationHandler));
			NotificationCenter.getI.addCallback(JOY_ANIMATION_NOTIFY, new NotificationCenter.callback(JoyAnimationHandler));
			NotificationCenter.getI.addCallback(SCARE_ANIMATION_NOTIFY, new NotificationCenter.callback(ScareAnimationHandler));
			NotificationCenter.getI.addCallback(STOP_SCARE_ANIMATION_NOTIFY, new NotificationCenter.callback(StopScareAnimationHandler));
		}
	}
	
	// it looks at parts of body, searching for a star. also it sets some params for star.
	public void FindAndProcessStar (float pRadius) {
		Transform partsParent = transform.GetChild(0);
		int count = partsParent.childCount;
		for (int i = 0; i < count; i++) {
			Transform part = partsParent.GetChild(i);
			if (part.name == "9000") {		//star body part name, preseted in the SOLLAZO model (unity asset bundle) also with layer - star, if you change something in unity layer, it should be changed also here
				part.gameObject.layer = LayerMask.NameToLayer ("piece");
				GameObject star = part.gameObject;
				starController = star.AddComponent<StarController>();
				starController.starRadius = pRadius;
				starController.animalWithStar = this;
				starController.scaleForCollider = Mathf.Abs(transform.localScale.x);		//it needs for correct working of star collider, if animal is dismirrored that scale is negative, we should make it positive.
				break;
			}
		}
	}
	
	//almost the only method, coming frimom StarController 
	public void CallBackFromStar_Collected () {
		starController.HideStar();
		StopFinalAnimation(false, EndOfStarShowing);
		LevelControllerCO2.Instance.starCollected = true;
		SoundManager.Instance.PlaySound("animalStarCatching", false, false, true);
	}
	
	//this plays the coin animation
	//if it destroyed by orange, it calls show coin slow (for slow reaction when fire coming)
	//if star collected - ordinary show coin.
	public void ShowCoinAnimation (bool pSlow) {
		string animation = "animal_coin";
		if (pSlow) {
			animation = "animal_coin_slow";
		}
		StartNonIdleAnimation("unic", animation, EndOfStarShowing, true, false);
		starController.showed = true;
	}
	
	//after showing coin - back to idle 
	//but if orange moving to Cloud - play scare animation
	private void EndOfStarShowing () {
		starController.showed = false;
		if (LevelControllerCO2.Instance.cloud.cloudGoes) {
			if (canScare) {
				StartNonIdleAnimation("unic", "scare", StartIdleAnimations, true, false);
			} else {
				StartIdleAnimations ();	
			}
		} else {
			StartIdleAnimations ();
		}
	}
	
	//cry animation - start if orange fly above him
	private void CryAnimationHandler (object sender)  {
		if (crying || !HasAnimation("unic", "sorrow")) {
			return;
		}
		crying = true;
		StopFinalAnimation(false, CryAnimationAfterStop);
	}
	
	//after sorrowAnim - back to regular anims
	private void CryAnimationAfterStop () {
		StartNonIdleAnimation("unic", "sorrow", StartIdleAnimations, true, false);
	}
	
	//joy animation - start if orange die in fire
	private void JoyAnimationHandler (object sender)  {
		if (!HasAnimation("unic", "joy")) {
			return;
		}
		StopFinalAnimation(false, JoyAnimationAfterStop);
	}
	
	//after joyAnim - back to regular anims
	private void JoyAnimationAfterStop () {
		StartNonIdleAnimation("unic", "joy", StartIdleAnimations, true, false);
	}
	
	//scare animation - start when orange fly to cloud
	private void ScareAnimationHandler (object sender) {
		if (canScare) {
			StopFinalAnimation(false, ScareAnimationAfterStop);
		} else {
			StartIdleAnimations();
		}
	}
	
	//after scareAnim - back to regular anims
	private void ScareAnimationAfterStop () {
		if (canScare) {
			StartNonIdleAnimation("unic", "scare", StartIdleAnimations, true, false);
		} else {
			StartIdleAnimations();
		}
	}
	
	//scare animation - stop when orange not fly to cloud
	private void StopScareAnimationHandler (object sender)  {
		StopFinalAnimation(false, StartIdleAnimations);
	}
	
	
	protected override void OnDestroy () {
		base.OnDestroy ();
		
		if (MainFile.Instance.part == 2) {
			NotificationCenter.getI.removeCallback(CRY_ANIMATION_NOTIFY, new NotificationCenter.callback(CryAnimationHandler));
			NotificationCenter.getI.removeCallback(JOY_ANIMATION_NOTIFY, new NotificationCenter.callback(JoyAnimationHandler));
			NotificationCenter.getI.removeCallback(SCARE_ANIMATION_NOTIFY, new NotificationCenter.callback(ScareAnimationHandler));
			NotificationCenter.getI.removeCallback(STOP_SCARE_ANIMATION_NOTIFY, new NotificationCenter.callback(StopScareAnimationHandler));
		}
	}
}
