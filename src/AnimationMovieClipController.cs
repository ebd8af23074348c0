/*
 * Plays the sequences of its actor (AnimationsStorage, by this object's name) on its children:
 * a frame places, turns, fades and orders each part named in it and hides the other children.
 * Frames advance in Update; the action after a sequence always runs from Update.
 */
using UnityEngine;
using System.Collections.Generic;

public class AnimationMovieClipController : MonoBehaviour {

	public bool isPlaying = false;
	/// <summary>
	/// No frames advance while set.
	/// </summary>
	public bool isPaused = false;
	/// <summary>
	/// actionToPlayAfterFrame runs once when the frame of this number is shown.
	/// </summary>
	public int frameNumberAction;
	public System.Action actionToPlayAfterFrame;

	private int order;
	private bool useAlpha = true;
	private List<string> extrudedChildren = new List<string>();

	private SequenceData sequence;
	private int frame;
	private int timesLeft;
	private float delay;
	private float timeFromFrame;
	private bool ignoreTimeScale;
	private bool stopAfterPass;
	private System.Action actionAfter;

	public void Init (int pOrder) {
		order = pOrder;
	}

	public void PlayAnimation (string pName, System.Action pActionAfter, bool pFlag1 = false, bool pFlag2 = false, int pTimes = 1, float pDelay = 0f, int pNumber1 = 0, object pReference1 = null, int pNumber2 = 0, object pReference2 = null, object pReference3 = null, bool pIgnoreTimeScale = false) {
		sequence = GetSequence(pName);
		actionAfter = pActionAfter;
		timesLeft = pTimes;
		delay = pDelay > 0 ? pDelay : MainFile.Instance.frameDelay;
		ignoreTimeScale = pIgnoreTimeScale;
		stopAfterPass = false;
		frame = 0;
		timeFromFrame = 0f;
		isPlaying = true;
		ShowFrame(sequence, 0);
	}

	/// <summary>
	/// false: the current pass ends, then the action after runs; true: stops at once, without it.
	/// </summary>
	public void StopAnimation (bool pImmediately) {
		if (pImmediately) {
			isPlaying = false;
		} else {
			stopAfterPass = true;
		}
	}

	public void SetConcreteFrame (string pName, int pFrame = 0) {
		ShowFrame(GetSequence(pName), pFrame);
	}

	public void ChangeDelayBetweenFrames (float pDelay) {
		delay = pDelay;
	}

	public void UseAlphaChangingInAnimation (bool pUse) {
		useAlpha = pUse;
	}

	public void ExtrudeChildFromAnimation (string pChildName) {
		extrudedChildren.Add(pChildName);
	}

	public int GetFrameCountOfAnimation (string pName) {
		return FramesCount(GetSequence(pName));
	}

	void Update () {
		if (!isPlaying || isPaused) {
			return;
		}
		timeFromFrame += ignoreTimeScale ? Time.unscaledDeltaTime : Time.deltaTime;
		while (isPlaying && timeFromFrame >= delay) {
			timeFromFrame -= delay;
			frame++;
			if (frame >= FramesCount(sequence)) {
				timesLeft--;
				if (stopAfterPass || timesLeft <= 0) {
					isPlaying = false;
					if (actionAfter != null) {
						actionAfter();
					}
					return;
				}
				frame = 0;
			}
			ShowFrame(sequence, frame);
			if (frame == frameNumberAction && actionToPlayAfterFrame != null) {
				System.Action action = actionToPlayAfterFrame;
				actionToPlayAfterFrame = null;
				action();
			}
		}
	}

	private SequenceData GetSequence (string pName) {
		SequenceData found;
		AnimationsStorage.LoadAnimation(gameObject.name).TryGetValue(pName, out found);
		return found;
	}

	private static int FramesCount (SequenceData pSequence) {
		return pSequence == null || pSequence.frames == null ? 0 : pSequence.frames.Length;
	}

	private void ShowFrame (SequenceData pSequence, int pFrame) {
		if (pFrame < 0 || pFrame >= FramesCount(pSequence)) {
			return;
		}
		PartData[] parts = pSequence.frames[pFrame].parts;
		foreach (Transform child in transform) {
			if (extrudedChildren.Contains(child.name)) {
				continue;
			}
			PartData part = System.Array.Find(parts, p => p.name.ToString() == child.name);
			SpriteRenderer sr = child.GetComponent<SpriteRenderer>();
			sr.enabled = part != null;
			if (part == null || part.same) {
				continue;
			}
			child.localPosition = new Vector3(part.x, part.y, child.localPosition.z);
			child.localRotation = Quaternion.Euler(0f, 0f, part.r);
			sr.sortingOrder = order + part.ord;
			if (useAlpha) {
				Color color = sr.color;
				color.a = part.a;
				sr.color = color;
			}
		}
	}
}
