/*
 * Shows the rewarded-video button in one of three looks: pressable and shaking, faded with a
 * countdown to the next allowed video, or faded with a spinning loading indicator while no video
 * is loaded. UpdateButton picks the look from the stored last-video time and AdsController, and
 * hides the whole object when the "SYSTEM_ERASE_FUNCTION_VERSION_2" flag is set.
 */
using UnityEngine; 
using UnityEngine.UI; 
using System.Collections;

public class RewardedVideoButton : MonoBehaviour 
{
	public GameObject loadingIndicator;
	public Image rewardedVideoButtonImage;
	public Button rewardedVideoButton;
	public Text rewardedVideoButtonCounter;

	public bool noTimerOnButton = false; 
	/// <summary>
	/// Keeps repeated SetPressable calls from stacking shake tweens; both non-active setters clear
	/// it after stopping the tween.
	/// </summary>
	private bool shakingAlreadyStarted = false;

	void Start()
	{
		StartCoroutine("SpinLoadingIndicator");
	}

	IEnumerator SpinLoadingIndicator()
	{
		while(true)
		{
			// Turns by a fixed step each frame, not scaled by frame time.
			loadingIndicator.transform.Rotate(0, 0, -Constants.LOADING_INDICATOR_SPEED);
			yield return null;
		}
	}
	
	public void UpdateButton()
	{
		if(JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_VERSION_2"))
		{
			gameObject.SetActive(false);
			return;
		}

		noTimerOnButton = false;
		// A stored "-1" means the wait is over; otherwise the integer ratio is at least 1 once
		// elapsed seconds reach SECONDS_BETWEEN_REWARDED_VIDEO.
		if(JKPlayerPrefs.Instance.GetString(Constants.LAST_TIME_REWARDED_VIDEO_KEY) == "-1"
		   ||
		   GameManager.Instance.GetSecondsSinceLastStoreTimeForRewardedVideo()/Constants.SECONDS_BETWEEN_REWARDED_VIDEO >= 1)
		{
			if(AdsController.Instance.IsRewardedVideoLoaded())
			{
				// Writes "-1" so later checks treat the wait as over without reading the clock.
				JKPlayerPrefs.Instance.SetString(Constants.LAST_TIME_REWARDED_VIDEO_KEY, "-1");
				SetPressable();
			}
			else
			{
				SetNonActiveWithLoadingIndicator();
			}
		}
		else
		{
			noTimerOnButton = true;

			SetNonActiveWithCounter();
		}
	}

	public void SetPressable()
	{
		if(!shakingAlreadyStarted)
		{
			shakingAlreadyStarted = true;
			iTween.ShakePosition(rewardedVideoButton.gameObject, iTween.Hash("name", "shakingRewardedVideoButton",
				"amount", new Vector3(0.026f, 0.026f, 1),
				"isLocal", false,
				"time", 0.3f,
				"ignoretimescale", true,
				"looptype", iTween.LoopType.pingPong));
		}

		rewardedVideoButtonImage.color = new Color(1, 1, 1, 1);
		rewardedVideoButtonCounter.enabled = false;
		rewardedVideoButton.enabled = true;
		loadingIndicator.SetActive(false);
	}

	public void SetNonActiveWithCounter()
	{
		shakingAlreadyStarted = false;
		iTween.Stop(rewardedVideoButton.gameObject);

		// Example: 3725 seconds left gives hours 1, mins 125/60 = 2, secs 5, shown as "01:02:05".
		int totalSeconds = Constants.SECONDS_BETWEEN_REWARDED_VIDEO - GameManager.Instance.GetSecondsSinceLastStoreTimeForRewardedVideo();
		int hours = Mathf.FloorToInt(totalSeconds/3600.0f);
		int mins = Mathf.FloorToInt((totalSeconds - hours * 3600)/60);
		int secs = totalSeconds - hours * 3600 - mins * 60;

		rewardedVideoButtonImage.color = new Color(1, 1, 1, 0.3f);
		rewardedVideoButtonCounter.enabled = true;
		rewardedVideoButtonCounter.text = string.Format("{0:00}:{1:00}:{2:00}", hours, mins, secs);
		rewardedVideoButton.enabled = false;
		loadingIndicator.SetActive(false);
	}

	public void SetNonActiveWithLoadingIndicator(bool hideButton = false)
	{
		shakingAlreadyStarted = false;
		iTween.Stop(rewardedVideoButton.gameObject);
		// With hideButton the image is hidden and no indicator is shown; otherwise the button is
		// faded to half alpha with the spinner on.
		if(hideButton)
		{
			rewardedVideoButtonCounter.enabled = false;
			rewardedVideoButton.enabled = false;
			rewardedVideoButtonImage.enabled = false;
			loadingIndicator.SetActive(false);
		}
		else
		{
			rewardedVideoButtonImage.color = new Color(1, 1, 1, 0.5f);
			rewardedVideoButtonCounter.enabled = false;
			rewardedVideoButton.enabled = false;
			loadingIndicator.SetActive(true);
		}
	}
}
