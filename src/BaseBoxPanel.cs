/*
 * Message box that slides a panel in from Constants.topPosPanelY down to 0, waits for a Yes or No
 * choice, slides back up and then runs callbacks. InitBox fills the texts and callbacks, moves the
 * panel to the top, and starts OpeningPanel, or calls EndOpening directly when fast is set.
 * YesHandler and NoBoxHandler record the choice in stateBox and run their press action right away.
 * ClosingPanel reads stateBox only after the panel is back at the top, runs actionWhenYes or
 * actionWhenNo, and destroys the box if asked. Escape is treated as Yes when only one button is
 * shown, otherwise as No.
 */
using UnityEngine;
using System.Collections;
using UnityEngine.UI;
using System;

public class BaseBoxPanel : MonoBehaviour {

	public Canvas canvas;
	public RectTransform panel;
	public Image panelBackImage;
	public GameObject[] gameObjects;
	public RectTransform middleButtonPosition;
	public Text titleText;
	public Text text;
	public Button YesButton;
	public Button CloseButton;
	public JKAnimation animationForBox;
	public Action actionWhenYes;
	public Action actionWhenNo;
	public Action actionByPressYes;
	public Action actionByPressNo;
	public Action actionWhenShowed;
	public bool noBackButton;
	public bool canBackButton = true;

	private StateActionMessageBox stateBox;
	private bool destroyAfterClose;
	private bool shiftUpByClose = false;
	private bool onlyOneButton;

	public void InitBox(LocalizationItem pLi, LocalizationItem pLiTitle, Action pActionYes, Action pActionNo = null, Action pActionByPressYes = null, bool pDestroyAfterClose = true, bool pShiftUpByClose = true, bool onlyOneYesButton = false, Action pActionWhenBoxShowed = null, bool hideBlackPanel = false, bool fast = false, Action pActionByPressNo = null)
	{
		canvas.worldCamera = Camera.main;
		if(text != null)
		{
			// A null or empty text clears the label instead of keeping the prefab's text.
			if(pLi.text != null && pLi.text.Length > 0)
			{
				text.text = pLi.text;
			}
			else
			{
				text.text = string.Empty;
			}
		}
		if(titleText != null && pLiTitle.text != null && pLiTitle.text.Length > 0)
		{
			titleText.text = pLiTitle.text;
		}
		else if(titleText != null)
		{
			titleText.text = string.Empty;
		}

		destroyAfterClose = pDestroyAfterClose;
		shiftUpByClose = pShiftUpByClose;
		actionWhenYes = pActionYes;
		actionWhenNo = pActionNo;
		actionByPressYes = pActionByPressYes;
		actionWhenShowed = pActionWhenBoxShowed;
		actionByPressNo = pActionByPressNo;

		// Places the panel at the top first, so the opening slide always starts from the same
		// height.
		Vector2 pos = panel.anchoredPosition;
		pos.y = Constants.topPosPanelY;
		panel.anchoredPosition = pos;

		if(pLi.arial)
		{
			// The font is only ever switched to Arial here, never back.
			text.font = GameManager.Instance.arialFont;
		}

		if(onlyOneYesButton)
		{
			// In one-button mode the close button is hidden and Yes moves to the middle slot.
			if(CloseButton != null)
			{
				CloseButton.gameObject.SetActive(false);
			}
			if(middleButtonPosition != null)
			{
				YesButton.GetComponent<RectTransform>().anchoredPosition = middleButtonPosition.anchoredPosition;
			}
		}

		onlyOneButton = onlyOneYesButton;

		if(hideBlackPanel)
		{
			panelBackImage.enabled = false;
		}

		if(!fast)
		{
			StartCoroutine("OpeningPanel");
		}
		else
		{
			EndOpening();
		}

		// Re-enables Escape handling, which CloseBox turns off.
		canBackButton = true;
	}

	public void YesHandler()
	{
		SoundManager.Instance.PlaySound("anyButtonsPressure");

		// Disables both buttons so a second press can't start another close while this one runs.
		if(YesButton != null)
		{
			YesButton.enabled = false;
		}
		if(CloseButton != null)
		{
			CloseButton.enabled = false;
		}
		stateBox = StateActionMessageBox.YES;
		// When shiftUpByClose is false the box stays open and actionWhenYes never runs; only
		// actionByPressYes fires.
		if(shiftUpByClose)
		{
			CloseBox();
		}
		// This press action fires before the slide-out finishes, unlike actionWhenYes, which waits
		// for ClosingPanel.
		if(actionByPressYes != null)
		{
			actionByPressYes();
		}
	}

	public void NoBoxHandler()
	{
		SoundManager.Instance.PlaySound("anyButtonsPressure");

		if(YesButton != null)
		{
			YesButton.enabled = false;
		}
		if(CloseButton != null)
		{
			CloseButton.enabled = false;
		}
		stateBox  =StateActionMessageBox.NO;
		if(shiftUpByClose)
		{
			CloseBox();
		}
		if(actionByPressNo != null)
		{
			actionByPressNo();
		}
	}

	public void CloseBox()
	{
		// Blocks Escape while the box closes, so LateUpdate can't call a handler again.
		canBackButton = false;
		StartCoroutine("ClosingPanel");
	}

	IEnumerator OpeningPanel()
	{
		// Moves down once per frame and stops at the first position at or below 55; EndOpening
		// then snaps the remaining gap to 0.
		while (panel.anchoredPosition.y > 55f) {
			
			Vector2 pos = panel.anchoredPosition;
			pos.y -= Constants.speedPanelOpening;
			panel.anchoredPosition = pos;
			yield return new WaitForEndOfFrame();
		}
		
		EndOpening();
	}

	private void EndOpening()
	{
		Vector2 pos = panel.anchoredPosition;
		pos.y = 0;
		panel.anchoredPosition = pos;
		if(animationForBox != null)
		{
			StartBoxAnimation();
		}

		if(actionWhenShowed != null)
		{
			actionWhenShowed();
		}
	}

	IEnumerator ClosingPanel()
	{
		while (panel.anchoredPosition.y < Constants.topPosPanelY)
		{
			
			Vector2 pos = panel.anchoredPosition;
			// Rises 73.7 units per frame, so after n frames starting from 0 the panel is at
			// 73.7·n; the last step may overshoot the top, which the next lines clamp.
			pos.y += 73.7f;
			panel.anchoredPosition = pos;
			yield return new WaitForEndOfFrame();
		}
		
		Vector2 posFinal = panel.anchoredPosition;
		posFinal.y = Constants.topPosPanelY;
		panel.anchoredPosition = posFinal;

		// Only the callback matching the recorded choice runs.
		if(stateBox == StateActionMessageBox.NO && actionWhenNo != null)
		{
			actionWhenNo();
		}
		else if(stateBox == StateActionMessageBox.YES && actionWhenYes != null)
		{
			actionWhenYes();
		}
		
		// Destroys the box only after the callback has run.
		if (destroyAfterClose == true) {
			Destroy (gameObject);
		}
	}


	private void StartBoxAnimation()
	{
		animationForBox.StartNonIdleAnimation("unic", "school", null, true, true);
	}

	public void SoundClickButton() {
		SoundManager.Instance.PlaySound("anyButtonsPressure");
	}

	void LateUpdate() {
		// noBackButton turns Escape off permanently; canBackButton turns it off only while the box
		// is closing.
		if(!noBackButton && canBackButton )
		{
			if(Input.GetKeyDown(KeyCode.Escape)) {
				if(onlyOneButton)
				{
					YesHandler();
				}
				else
				{
					NoBoxHandler();
				}
			}
		}
	}
}
