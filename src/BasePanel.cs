/*
 * Base screen component that owns a dark overlay, pauses and resumes the game, and fades the
 * overlay. InitPanel must run before any fade, because it creates the overlay and stores its
 * controller. PauseAll and ResumeAll post the pause and resume notifications and set
 * Time.timeScale to 0 or 1. FadeOut raises the overlay's alpha toward 1 and FadeIn lowers it
 * toward 0; each then hides the overlay and runs its callback. Escape is routed to the virtual
 * AndroidBackButtonPressed.
 */
using UnityEngine;
using System.Collections;
using System;

public class BasePanel : MonoBehaviour {

	public GameObject darkPanelPrefab;
	public GameObject middleMessageBoxPrefab;
	public GameObject smallMessageBoxPrefab;
	protected DarkPanelController panelController;

	public bool isPaused;
	public bool isFading;

	public Action actionAfterFadeOut;
	public Action actionAfterFadeIn;

	public void InitPanel() {
		GameObject darkPanel = GameObject.Instantiate(darkPanelPrefab);
		panelController = darkPanel.GetComponent<DarkPanelController>();
		panelController.canvas.worldCamera = Camera.main;
		// The overlay starts hidden; each fade shows it again.
		panelController.gameObject.SetActive(false);
	}

	public void PauseAll() {
		NotificationCenter.getI.postNotification(Constants.ANIMATION_PAUSE_NOTIFY, this);
		this.isPaused = true;
		Time.timeScale = 0.0f;
	}

	public void ResumeAll() {
		NotificationCenter.getI.postNotification(Constants.ANIMATION_RESUME_NOTIFY, this);
		this.isPaused = false;
		Time.timeScale = 1.0f;
	}

	public void FadeIn(bool withLoadingLabel = true)
	{
		isFading = true;
		panelController.gameObject.SetActive(true);
		panelController.loadingLabel.gameObject.SetActive(withLoadingLabel);
		// Stops both fades by name before starting one, so two coroutines never change the alpha
		// at once.
		StopCoroutine("FadingIn");
		StopCoroutine("FadingOut");
		StartCoroutine("FadingIn");
	}

	public void FadeOut(bool withLoadingLabel = true)
	{
		isFading = true;
		panelController.gameObject.SetActive(true);
		panelController.loadingLabel.gameObject.SetActive(withLoadingLabel);
		StopCoroutine("FadingIn");
		StopCoroutine("FadingOut");
		StartCoroutine("FadingOut");
	}

	IEnumerator FadingOut()
	{
		// Adds 0.0495 alpha per frame, so going from 0 to at least 1 takes 21 frames (20 steps
		// reach only 0.99).
		while (panelController.image.color.a < 1.0f) {
			Color col = panelController.image.color;
			col.a += 0.0495f;
			panelController.image.color = col;
			col = panelController.loadingLabel.color;
			col.a += 0.0495f;
			panelController.loadingLabel.color = col;

			yield return new WaitForEndOfFrame();
		}

		isFading = false;
		// The overlay is hidden even after it reaches full darkness, then the callback runs.
		panelController.gameObject.SetActive(false);

		if(actionAfterFadeOut != null)
		{
			actionAfterFadeOut();
		}
	}

	IEnumerator FadingIn()
	{
		while (panelController.image.color.a > 0.0f) {
			Color col = panelController.image.color;
			// Lowers the alpha by Constants.fadingSpeed each frame until it is 0 or below.
			col.a -= Constants.fadingSpeed;
			panelController.image.color = col;
			col = panelController.loadingLabel.color;
			col.a -= Constants.fadingSpeed;
			panelController.loadingLabel.color = col;
			yield return new WaitForEndOfFrame();
		}

		isFading = false;
		panelController.gameObject.SetActive(false);

		if(actionAfterFadeIn != null)
		{
			actionAfterFadeIn();
		}
	}

	public void SoundClickButton()
	{
		SoundManager.Instance.PlaySound("anyButtonsPressure");
	}

	/// <summary>
	/// Subclasses override this to respond to Escape; the base does nothing.
	/// </summary>
	public virtual void AndroidBackButtonPressed()
	{

	}

	void LateUpdate() {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			AndroidBackButtonPressed();
		}
	}
}
