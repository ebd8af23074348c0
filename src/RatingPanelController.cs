/*
 * Drives a five-star rating panel: the rate button stays grey and disabled until a star is
 * pressed, and the chosen count decides between opening the store rating page and thanking in
 * game.
 */
using UnityEngine;
using UnityEngine.UI;

public class RatingPanelController : MonoBehaviour
{
	public static bool shouldShowThanksForRating= false;

	public GameObject[] starsArray;
	public GameObject[] objectsToHide;
	public Button rateMeButton;
	public Text rateMeText;
	public Image reteMeButtonImage;

	/// <summary>
	/// Invoked by CloseHandler without a null check, so it must be set before the panel can be
	/// closed.
	/// </summary>
	public System.Action actionByClose;
	public System.Action actionByRate;

	private int currentStars = 0;

	void Start()
	{
		SetRateMeNowButton(false);
		ChangeStars(0);
	}

	void SetRateMeNowButton(bool active)
	{
		// Only the Button component is toggled; the look is a white or grey image and text alpha
		// of 1 or 0.298.
		rateMeButton.enabled = active;
		Color textColor = rateMeText.color;
		if(active)
		{
			reteMeButtonImage.color = Color.white;
			textColor.a = 1f;
			iTween.ShakeRotation(rateMeButton.gameObject, iTween.Hash("name", "shakePlusTween",
				"amount", new Vector3(0, 0, 2.0f),
				"islocal", true,
				"looptype", iTween.LoopType.loop,
				"time", 1,
				"ignoretimescale", true
			));
		}
		else
		{
			reteMeButtonImage.color = Color.gray;
			textColor.a = 0.298f;
		}
		rateMeText.color = textColor;
	}

	public void PressStar1()
	{
		SetRateMeNowButton(true);
		ChangeStars(1);
	}

	public void PressStar2()
	{
		SetRateMeNowButton(true);
		ChangeStars(2);
	}

	public void PressStar3()
	{
		SetRateMeNowButton(true);
		ChangeStars(3);
	}

	public void PressStar4()
	{
		SetRateMeNowButton(true);
		ChangeStars(4);
	}

	public void PressStar5()
	{
		SetRateMeNowButton(true);
		ChangeStars(5);
	}

	/// <summary>
	/// Hides every star, then shows the first stars entries; stars must not exceed
	/// starsArray.Length.
	/// </summary>
	void ChangeStars(int stars)
	{
		currentStars = stars;
		foreach(GameObject star in starsArray)
		{
			star.SetActive(false);
		}
		for(int i = 0; i < stars; i++)
		{
			starsArray[i].SetActive(true);
		}
	}

	public void CloseHandler()
	{
		actionByClose();
		Destroy(gameObject);
	}

	public void RateMeNowHandler()
	{
		shouldShowThanksForRating = true;
		foreach(GameObject objectToHide in objectsToHide)
		{
			objectToHide.SetActive(false);
		}
		UnityEngine.Analytics.Analytics.CustomEvent("Rated with " + currentStars + " stars");
		// Only 4 or 5 stars open ratingLink, with a flag for thanks on return; 1 to 3 thank the
		// player in game.
		if(currentStars > 3)
		{
			LevelControllerCO2.returnInGameToShowThanksForRating = true;
			Application.OpenURL(MainFile.Instance.ratingLink);
		}
		else
		{
			LevelControllerCO2.Instance.ThanksForRating();
		}
	}
}
