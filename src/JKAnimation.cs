/*
 * Drives a sprite character's frame animations from named groups. Idle clips are picked from a
 * weighted, shuffled list on a one-second repeating timer, while non-idle clips are started
 * directly by name with an optional callback. Each AnimationFinal plays as a chain of SysAnimation
 * segments through the inherited _animation player: EndOfAnimation advances the chain and then
 * runs the stored callback. InitJKAnimation must run before any playback, since it sets the frame
 * delay, the idle gate and the idle list. Other helpers swap cap, body, glasses and subject
 * sprites on numbered child parts, re-layer the parts and fade them out.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class JKAnimation : MovieClipBase {

	/// <summary>
	/// Property with all stuff about this animation  (name, delay between frames, repeats,  frames) 
	/// </summary>
	public GroupsAnimations[] groupsFinalAnimations;
	/// <summary>
	/// Sprite names for the four wearable slots, used by the parameterless WearAnimation; a null or
	/// empty name leaves its slot part deactivated.
	/// </summary>
	public string capToWear;
	public string glassesToWear;
	public string bodyToWear;
	public string subjectToWear;
	/// <summary>
	/// Idle animation state. If true, character will play idle animations of nameOfIdleGroup. This list will be taken from FillIdleAnimationsArray
	/// </summary>
	public bool idleAnimating  = false;
	public bool systemAnimating;

	/// <summary>
	/// The current animation is one of the animations of the chosen group, and depends on system or Idle state.
	/// </summary>
	public AnimationFinal currentAnimation;

	/// <summary>
	/// Index of the SysAnimation segment of currentAnimation now playing; every start resets it to
	/// 0 and EndOfAnimation advances it.
	/// </summary>
	protected int pointForSystemAnimations = 0;
	/// <summary>
	/// Position in finalIdleAnimationList of the next idle pick, wrapping to 0 after the last
	/// entry.
	/// </summary>
	private int idleAnimationPoint = 0;

	/// <summary>
	/// Frame name passed to SetConcreteFrame when a clip whose shouldBackTofirstFrame flag is set
	/// finishes.
	/// </summary>
	public string frameToReturn = "first";
	
	
	/// <summary>
	/// List of final idle animations. This list contains frequencies by adding more or less same animation names
	/// </summary>
	private ArrayList finalIdleAnimationList = new ArrayList();
	public string nameOfIdleGroup = "regular";

	/// <summary>
	/// Single pending callback; each start or stop call overwrites it, so only the latest one runs.
	/// </summary>
	private System.Action actionAfterAnimationOrStop;

	/// <summary>
	/// One-shot flag, cleared by EndOfAnimation as soon as the return frame is set.
	/// </summary>
	private bool shouldBackTofirstFrame;

	/// <summary>
	/// Gate for idle picks: each one-second tick starts a clip with chance 1 in this value, values
	/// 0 and 1 pass every tick, and 0 also makes idle clips chain back to back.
	/// </summary>
	private int regularGroupDelay;

	private float speedForFading;
	
	/// <summary>
	/// Sets the default frame delay only when none was set, then derives the idle gate from the
	/// idle group's delay by integer division: a delay of 165 gives 3, and any delay under 55 gives
	/// 0.
	/// </summary>
	public void InitJKAnimation () {	
		if (delayBetweenFrames == 0) {
			delayBetweenFrames = MainFile.Instance.frameDelay;
		}

		InitMovieClipBase ();

		regularGroupDelay = GetGroupOfAnimations (nameOfIdleGroup).delay / 55;
		FillIdleAnimationsArray (nameOfIdleGroup);
	}
	
	

	/// <summary>
	/// CancelInvoke first keeps repeated calls from stacking timers. StopFinalAnimation clears
	/// idleAnimating and the pending callback, so idleAnimating has to be set true after it.
	/// </summary>
	public virtual void StartIdleAnimations () {
		CancelInvoke ("ChooseAndPlayIdleAnimation");
		InvokeRepeating ("ChooseAndPlayIdleAnimation", 0f, 1f);
		StopFinalAnimation (false, null);
		idleAnimating = true;
	}

	/// <summary>
	/// Relies on GetAnimationByGroupAndName returning an AnimationFinal with a null name when the
	/// group or clip is missing.
	/// </summary>
	public bool HasAnimation(string pGroupName, string pName) {
		if (GetAnimationByGroupAndName(pGroupName, pName).name != null)  {
			return true;
		}
		return false;
	}
	
	
	/// <summary>
	/// An unknown clip is ignored and its callback never runs. pIgnoreTimeScale reaches only the
	/// first segment; later segments started by EndOfAnimation use the default.
	/// </summary>
	public void StartNonIdleAnimation (string pGroupName, string pName, System.Action pActionAfter = null, bool pShouldBackToFirstFrame = true, bool pIgnoreTimeScale = false) {
		AnimationFinal animation = GetAnimationByGroupAndName (pGroupName, pName);
		if (animation.name == null) {
			return;
		}
		idleAnimating = false;
		actionAfterAnimationOrStop = pActionAfter;
		shouldBackTofirstFrame = pShouldBackToFirstFrame;
		currentAnimation = animation;
		pointForSystemAnimations = 0;
		PlayFinalAnimation(pIgnoreTimeScale);
	}


	/// <summary>
	/// When pImmediately is false and a clip is still playing, the callback waits for
	/// EndOfAnimation; otherwise it runs before this method returns.
	/// </summary>
	public void StopFinalAnimation (bool pImmediately = false, System.Action pActionAfterCurrentAnimationStopped = null)  {
		idleAnimating = false;
		actionAfterAnimationOrStop = pActionAfterCurrentAnimationStopped;
		_animation.StopAnimation (pImmediately);
		if (pImmediately || !_animation.isPlaying) {
			InvokeActionAfterEndingCurrentAnimation ();
		}
	}
	
	/// <summary>
	/// Called by the repeating timer and by EndOfAnimation, and assumes finalIdleAnimationList
	/// holds at least one name. With the gate at 2, Random.Range(0, 2) returns 0 or 1, so about
	/// half of the free ticks start a clip.
	/// </summary>
	public virtual void ChooseAndPlayIdleAnimation () {
		if (_animation.isPlaying || !idleAnimating) {
			return;
		}
		if (UnityEngine.Random.Range (0, regularGroupDelay) != 0) {
			return;
		}

		currentAnimation = GetAnimationByGroupAndName(nameOfIdleGroup, (string)finalIdleAnimationList[idleAnimationPoint]);
		idleAnimationPoint++;
		if (idleAnimationPoint == finalIdleAnimationList.Count) { 
			idleAnimationPoint = 0;
		}
		pointForSystemAnimations = 0;
		shouldBackTofirstFrame = true;
		PlayFinalAnimation();	 
	}
	
	
	/// <summary>
	/// Marks both this actor and its _animation player as paused; ResumeActorHandler clears both.
	/// </summary>
	public override void PauseActorHandler(object sender) {
		base.PauseActorHandler(sender);
		isPaused = true;
		_animation.isPaused = true;
	}
	
	public override void ResumeActorHandler(object sender) {
		base.ResumeActorHandler(sender);
		isPaused = false;
		_animation.isPaused = false;
	}

	/// <summary>
	/// The segment's frame delay is scaled by the clip's freq: delayBetweenFrames 0.05 and freq 2
	/// give 0.05 + 0.1 = 0.15 seconds. EndOfAnimation is passed as the segment's completion
	/// callback.
	/// </summary>
	private void PlayFinalAnimation (bool pIgnoreTimeScale = false) {
		SysAnimation sysAnim = currentAnimation.sysAnimArray[pointForSystemAnimations];
		_animation.PlayAnimation(sysAnim.name, EndOfAnimation, false, false, sysAnim.times, delayBetweenFrames + (delayBetweenFrames * currentAnimation.freq), 0, null, 0, null, null, pIgnoreTimeScale);
	}

	/// <summary>
	/// Plays segments in order. After the last one it optionally jumps to frameToReturn, runs the
	/// pending callback, and when the gate is 0 starts the next idle clip at once instead of
	/// waiting for the timer.
	/// </summary>
	private void EndOfAnimation () {
		pointForSystemAnimations++;
		if (pointForSystemAnimations == currentAnimation.sysAnimArray.Length) {
			if (shouldBackTofirstFrame) {
				shouldBackTofirstFrame = false;
				_animation.SetConcreteFrame(frameToReturn);
			}
			InvokeActionAfterEndingCurrentAnimation();
			if (idleAnimating && regularGroupDelay == 0) {
				ChooseAndPlayIdleAnimation();
			}
		} else {
			PlayFinalAnimation();
		}
	}

	private void InvokeActionAfterEndingCurrentAnimation() {
		if (actionAfterAnimationOrStop != null) {
			actionAfterAnimationOrStop();
		}
	}

	//creating array of animations from array of frequencies. For example: firstAnim 2, secondAnim 1, thirdAnim 3. It convert it to "firstAnim, firstAnim, secondAnim, thirdAnim, thirdAnim, thirdAnim"
	//and shuffle this array for randomly getting animations with frequencies

	public void FillIdleAnimationsArray (string pGroupName) {
		
		// The list is replaced before the group lookup, so an unknown group leaves it empty and
		// nameOfIdleGroup unchanged. Weights 2 and 1 give three entries, so the first clip comes
		// up two times in three; a weight of 0 or less adds nothing.
		finalIdleAnimationList = new ArrayList();
		
		AnimationFinal[] animationsFinal = GetAnimationFinalArray(pGroupName);

		if (animationsFinal == null) {
			return;
		}
		
		int numberOfIdleAnimations = animationsFinal.Length;
		for (int i = 0; i < numberOfIdleAnimations; i++) {
			int random = animationsFinal [i].random;	
			string name = animationsFinal [i].name;
			for (int j = 0; j < random; j++) {
				finalIdleAnimationList.Add (name); 
			}
		}
		JKUtils.ShuffleArray (finalIdleAnimationList);
		nameOfIdleGroup = pGroupName;
	}

	/// <summary>
	/// Linear search by name where the first match wins; no match yields a fresh default
	/// GroupsAnimations rather than null.
	/// </summary>
	public GroupsAnimations GetGroupOfAnimations(string pGroupName) {
		int count = groupsFinalAnimations.Length;
		for (int i = 0; i < count; i++) {
			if (groupsFinalAnimations[i].name == pGroupName) {
				return groupsFinalAnimations[i];
			}
		}
		return new GroupsAnimations();	
	}

	public AnimationFinal[] GetAnimationFinalArray(string pGroupName) {
		GroupsAnimations group = GetGroupOfAnimations(pGroupName);
		return group.animationsFinal;
	}

	/// <summary>
	/// A missing group, an empty group and an unknown name all return a new default AnimationFinal,
	/// which callers detect by testing its name against null.
	/// </summary>
	public AnimationFinal GetAnimationByGroupAndName(string pGroupName, string pName) {
		AnimationFinal[] animations = GetAnimationFinalArray(pGroupName);
		if (animations == null || animations.Length == 0) {
			return new AnimationFinal();
		}
		int count = animations.Length;
		for (int i = 0; i < count; i++) {
			if (animations[i].name == pName) {
				return animations[i];
			}
		}
		return new AnimationFinal();	
	}

	/// <summary>
	/// WearAnimation is a method only for animations. This sets the hat and glasses chosen in the game into animal when we start an animation.
	/// </summary> 
	public void WearAnimation () {
		// The slot parts are the child names 1000 to 4000, paired with the cap, body, glasses and
		// subject fields in that order.
		WearAnimation(capToWear, "1000", bodyToWear, "2000", glassesToWear, "3000", subjectToWear, "4000");
	}

	/// <summary>
	/// Wears the animation with concrete meaning
	/// </summary>
	/// <param name="pCap"> сap.</param>
	/// <param name="pCapPart"> сap part of body.</param>
	/// <param name="pBody"> body.</param>
	/// <param name="pBodyPart"> body part of body.</param>
	/// <param name="pGlasses"> glasses.</param>
	/// <param name="pGlassesPart"> glasses part of body.</param>
	/// <param name="pSubject"> subject.</param>
	/// <param name="pSubjectPart"> subject part of body.</param>
	/// <param name="wear"> should we wear or take off everything.</param>
	public void WearAnimation (string pCap, string pCapPart, string pBody, string pBodyPart, string pGlasses, string pGlassesPart, string pSubject, string pSubjectPart, bool wear = true) {

		//zero stage of vearing - we are hiding all things
		Transform partsParent = transform.GetChild(0);
		// HidePartsFrom and HidePart run with hide false here, so this stage activates each slot
		// part and its numbered range before WearItems deactivates one side per slot. Each part
		// string must parse as a 16-bit integer.
		HidePartsFrom(partsParent, System.Convert.ToInt16(pCapPart), false);
		HidePartsFrom(partsParent, System.Convert.ToInt16(pBodyPart), false);
		HidePartsFrom(partsParent, System.Convert.ToInt16(pGlassesPart), false);
		HidePartsFrom(partsParent, System.Convert.ToInt16(pSubjectPart), false);
		HidePart(partsParent, pCapPart, false);
		HidePart(partsParent, pBodyPart, false);
		HidePart(partsParent, pGlassesPart, false);
		HidePart(partsParent, pSubjectPart, false);
		WearItems(pCapPart, pCap, pBodyPart, pBody, pGlassesPart, pGlasses, pSubjectPart, pSubject, wear);
	} 

	private void WearItems (string pCapPart, string pCap, string pBodyPart, string pBody, string pGlassesPart, string pGlasses, string pSubjectPart, string pSubject, bool wear = true) {
		WearItem(pCapPart, pCap, wear);
		WearItem(pBodyPart, pBody, wear);
		WearItem(pGlassesPart, pGlasses, wear);
		WearItem(pSubjectPart, pSubject, wear);
	}

	/// <summary>
	/// If a sprite was found for the slot, the slot stays active and its numbered range is
	/// deactivated; otherwise the slot is deactivated and the range stays active.
	/// </summary>
	private void WearItem (string pPart, string pPartSprite, bool wear = true) {
		bool changed = ChangePartSpriteOfGameObject(transform.GetChild(0), pPart, pPartSprite, wear);
		if (!changed) {
			HidePart(transform.GetChild(0), pPart, true);
		} else {
			HidePartsFrom(transform.GetChild(0), System.Convert.ToInt16(pPart), true);
		}		
	}

	/// <summary>
	/// Returns true once a child named pPartName exists and the sprite name is non-empty, even when
	/// wear is false and no sprite is set. The name gets the _staticMovieClip suffix before the
	/// AnimationsStorage lookup, and HDSpriteHolder receives the found sprite's name.
	/// </summary>
	private bool ChangePartSpriteOfGameObject(Transform pObjectWithParts, string pPartName, string pSpriteName, bool wear = true) {
		if (pSpriteName == null || pSpriteName.Length == 0) {
			return false;
		}
		int count = pObjectWithParts.childCount;
		for (int i = 0; i < count; i++) {
			Transform part = pObjectWithParts.GetChild(i);
			if (part.name == pPartName) {
				if (pSpriteName.Contains("_staticMovieClip") == false) {
					pSpriteName += "_staticMovieClip";
				}
				if (wear) {
					part.GetComponent<SpriteRenderer>().sprite = AnimationsStorage.GetSpriteFromDict (pSpriteName);
					part.GetComponent<HDSpriteHolder>().spriteName = part.GetComponent<SpriteRenderer>().sprite.name;
				}
				return true;
			}
		}
		return false;
	}

	/// <summary>
	/// Every child name must parse as a number. The ratio and +1000 tests select names strictly
	/// between the start and start + 1000: start 2000 matches 2001 to 2999, but not 2000 or 3000.
	/// </summary>
	private void HidePartsFrom(Transform pObjectWithParts, double pStartPart, bool hide = true) {
		int count = pObjectWithParts.childCount;
		for (int i = 0; i < count; i++) {
			Transform part = pObjectWithParts.GetChild(i);
			double number = System.Convert.ToDouble(part.name);
			double ratio = number / pStartPart;
			if (number < pStartPart + 1000 && ratio > 1 && ratio < 2) {
				part.gameObject.SetActive(!hide);
			}
        }
    }

	/// <summary>
	/// Toggles only the first child with the exact name.
	/// </summary>
	private void HidePart(Transform pObjectWithParts, string pPartname, bool hide = true) {
		int count = pObjectWithParts.childCount;
		for (int i = 0; i < count; i++) {
			Transform part = pObjectWithParts.GetChild(i);
			if (part.name == pPartname) {
				part.gameObject.SetActive(!hide);
				return;
            }

		}
    }

	/// <summary>
	/// Children without a SpriteRenderer are skipped.
	/// </summary>
	public void ReZorderParts (string pNameLayer)  {
		int count = __mainChild.childCount;
		for (int i = 0; i < count; i++) {
			Transform part = __mainChild.GetChild(i);
			SpriteRenderer partSprite = part.GetComponent<SpriteRenderer>();
			if (partSprite != null) {
				partSprite.sortingLayerName = pNameLayer;
			}
		}
    }

	/// <summary>
	/// Alpha changes inside the animation are turned off first, then the coroutine is started by
	/// name so it can stop itself by name.
	/// </summary>
	public void FadeAnimation (float pSpeed) {
        _animation.UseAlphaChangingInAnimation(false);
        speedForFading = pSpeed;
		StartCoroutine("FadingAnimation");
	}

	/// <summary>
	/// Each frame lowers the alpha of every child of __mainChild by speedForFading, so every child
	/// needs a SpriteRenderer. From alpha 1 at speed 0.25, the fourth frame reaches 0 and the
	/// coroutine stops.
	/// </summary>
	IEnumerator FadingAnimation () {
		while (true) {
			int count = __mainChild.childCount;
			bool someStillVisible = false;
			for (int i = 0; i < count; i++) {
				Transform part = __mainChild.GetChild(i);
				SpriteRenderer partSr = part.GetComponent<SpriteRenderer>();
				Color partColor = partSr.color;
				partColor.a -= speedForFading;
				partSr.color = partColor;
				if (partColor.a > 0) {
					someStillVisible = true;
				}
			}
			if (!someStillVisible) {
				StopCoroutine("FadingAnimation");
			}
			yield return new WaitForEndOfFrame();
		}
    }
}
