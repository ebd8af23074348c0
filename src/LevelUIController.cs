/*
 * Drives the in-level UI: level number label, high score, helmet count, the sliding game panel,
 * and the star and score countdowns. Awake sets the star step from starLimit1 and starts the panel
 * slide with buttons left off, and Start fills in the high score and helmet display. FixedUpdate
 * advances the star animation and lowers the score while their flags are set, and the button
 * handlers forward to the level controller instance. The shift methods share one coroutine slot,
 * since each stops all coroutines before starting its own.
 */
using UnityEngine;
using UnityEngine.UI;
using UnityEngine.SceneManagement;
using System.Collections;

public class LevelUIController : MonoBehaviour {
	public RectTransform panelForDrops = null;
	public RectTransform pointForSmallDrop = null;
	//кадр после которого убывает вступщий в игру звездный счёт
	public AnimationMovieClipController star = null;
	//информационная панель
	public RectTransform gamePanelRect = null;
	//Зона в которую попадать нельзя
	public RectTransform leftSafeZone = null;
	public RectTransform rightSafeZone = null;
	//Кнопочки 
	public Button resetButton = null;
	public Button helmetButton = null;
	public Button pauseButton = null;
	//показывает окончательный рекорд
	public Text highScoreText = null;
	public Text helmetsText = null;
	//показывает текущий результат
	public Text scoreText = null;
	public RectTransform scorePanel = null;
	public RectTransform dropupPosition = null;
	public Transform cloudPosition = null;
	public Transform birdiePosition = null;
	public Transform pointForStar = null;
	public Image unlimitedHelmetsImg = null;
	public int starLimit1;
	//для гарантированного отключения звезды
	//определяет пауза или нет
	public bool canUpdateStar = false;
	//Показывает можно ли обновлять счёт
	public bool canUpdateScore = false;
	//Кнопка начать новый уровень
	public Button nextlevelButton = null;
	public Image nextlevelButtonImage = null;
	public Text levelNum = null;
	
	//Величина расчитывается в зависимости от начального значения уровня
	private int initForDecreaseStar;
	//сколько раз выполнилась фиксированная функция
	private int counterForStar = 0;
	//Показывает позицию в списке кадров звезды
	private int starFramePointer=0;
	private int counterForScore = 0;

	//Константы для двигания вверх кнопок
	private const float yForDefaultGamePanel = 300f;
	private const float yForOutGamePanel = 230f;
	private const float speedForPanels = 9f;

	private bool tempActiveButtonsAfter = false;

	private bool currentHelmetButtonState = true;

	private void Awake() {
		CloudController.Instance.HandleCloudHelmetsSync(false);

		// Sets the star step length in fixed updates: with starLimit1 = 990, the star moves one
		// frame every 9 fixed steps.
		initForDecreaseStar = 999 - starLimit1;

		// Buttons are disabled and, in part 2, the panel snaps to the out position; the slow slide
		// back then runs without re-enabling buttons.
		ShiftOutGamePanel(true);
		ShiftInGamePanel(false, false);

		LevelParseNum parseRes = JKUtils.GetLevelParseNum(SceneManager.GetActiveScene().name);
		if (MainFile.Instance.part == 1) {
			if (MainFile.Instance.nameGame == "CO1_Android") {
				levelNum.text = parseRes.numRoom + "-" + parseRes.numLevel;
			}
			else {
				// Other part 1 games show an absolute number with 20 levels per room, so room 3
				// level 5 gives "- 45 -".
				levelNum.text = "- " + ((parseRes.numRoom - 1) * 20 + parseRes.numLevel) + " -";
			}
		}
		else {
			levelNum.text = parseRes.numRoom + "-" + parseRes.numLevel;
		}
		
	}

	private void Start() {
		if (MainFile.Instance.part == 2)
			AjustStar();

		LevelFromSave levelSave = JKUtils.GetLevelFromPrefs(SceneManager.GetActiveScene().name);
		// A state above OPENED shows the saved score and disables the helmet button; otherwise a
		// dash is shown.
		if (levelSave.state > LevelSaveState.OPENED) {
			DisableHelmetButton();
			highScoreText.text = LocalizationController.Instance.GetLocalizedString("_loc_highscore").text + " " + levelSave.score;
		}
		else {
			highScoreText.text = LocalizationController.Instance.GetLocalizedString("_loc_highscore").text + " -";
		}

		SetHelmets();
	}

	public void DEBUG_ShowZeroHalmetsMessage() {
		LevelControllerCO2.Instance.ShowMessageAboutWherePlayerCangetMoreHelmets();
	}

	public void DEBUG_ShowHelmetsTutorial() {
		LevelControllerCO2.Instance.ShowHelmetsTutorialDebug();
	}

	public void SetHelmets() {
		// The version 2 flag switches the display to the unlimited image; otherwise the stored
		// count is shown.
		if (JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_VERSION_2")) {
			helmetsText.gameObject.SetActive(false);
			unlimitedHelmetsImg.gameObject.SetActive(true);
		}
		else {
			helmetsText.gameObject.SetActive(true);
			helmetsText.text = JKPlayerPrefs.Instance.GetInt("SYSTEM_ERASE_FUNCTION").ToString();
			unlimitedHelmetsImg.gameObject.SetActive(false);
		}
	}

	public void DecreaseHelmets() {
		// Only the label drops by one, and only when the count is positive and the unlimited flag
		// is off; the stored value is not changed here.
		if (!JKPlayerPrefs.Instance.GetBool("SYSTEM_ERASE_FUNCTION_VERSION_2") && JKPlayerPrefs.Instance.GetInt("SYSTEM_ERASE_FUNCTION") > 0) {
			helmetsText.text = (JKPlayerPrefs.Instance.GetInt("SYSTEM_ERASE_FUNCTION") - 1).ToString();
		}
	}

	public void AjustStar() {
		star.transform.position = pointForStar.position;
		star.Init(0);
		star.SetConcreteFrame("singleAnimation", 0);
	}

	public void NextLevel() {
		LevelControllerCO2.Instance._CheatNextLevel();
	}

	public void shiftOutDrops() {
		StartCoroutine("ShiftingDrops");
	}

	private IEnumerator ShiftingDrops() {
		// Moves the drop panel up speedForPanels units per frame until it reaches dropupPosition,
		// then destroys it.
		while (panelForDrops.anchoredPosition.y < dropupPosition.anchoredPosition.y) {
			Vector2 pos = panelForDrops.anchoredPosition;
			pos.y += speedForPanels;
			panelForDrops.anchoredPosition = pos;
			yield return null;
		}
		Destroy(panelForDrops.gameObject);
	}

	/// <summary>
	/// Сдвигает к левому краю определенные кнопки
	/// </summary>
	public void ShiftOutGamePanel(bool fast) {
		EnableAllButtons(false);

		if (MainFile.Instance.part == 2) {
			if (fast) {
				gamePanelRect.anchoredPosition = new Vector2(gamePanelRect.anchoredPosition.x, yForOutGamePanel);
			}
			else {
				// StopAllCoroutines also ends a slide in the other direction and any drop shift
				// still running on this object.
				StopAllCoroutines();
				StartCoroutine("ShiftOutGamePanelIE");
			}
		}
	}

	private IEnumerator ShiftOutGamePanelIE() {
		while (gamePanelRect.anchoredPosition.y > yForOutGamePanel) {
			gamePanelRect.anchoredPosition = new Vector2(gamePanelRect.anchoredPosition.x, gamePanelRect.anchoredPosition.y - speedForPanels);
			yield return null;
		}
		// Snaps to the exact target, because the 9-unit steps can pass it.
		gamePanelRect.anchoredPosition = new Vector2(gamePanelRect.anchoredPosition.x, yForOutGamePanel);
	}

	/// <summary>
	/// Сдвигает кнопки к прежнему месту
	/// </summary>
	public void ShiftInGamePanel(bool fast, bool activeButtonsAfter = true) {
		// Stored for the coroutine, which reads it when the slide ends.
		tempActiveButtonsAfter = activeButtonsAfter;

		if (fast) {
			gamePanelRect.anchoredPosition = new Vector2(gamePanelRect.anchoredPosition.x, yForDefaultGamePanel);
			EnableAllButtons(true);
		}
		else {
			StopAllCoroutines();
			StartCoroutine("ShiftInGamePanelIE");
		}
	}

	private IEnumerator ShiftInGamePanelIE() {
		while (gamePanelRect.anchoredPosition.y < yForDefaultGamePanel) {
			gamePanelRect.anchoredPosition =
				new Vector2(gamePanelRect.anchoredPosition.x,
							gamePanelRect.anchoredPosition.y + speedForPanels);

			// From 230 the panel reaches 302 after 8 steps, so the loop breaks and the line after
			// it snaps the panel to 300.
			if (gamePanelRect.anchoredPosition.y > yForDefaultGamePanel) {
				StopCoroutine("ShiftInGamePanelIE");
				break;
			}
			yield return null;
		}
		gamePanelRect.anchoredPosition = new Vector2(gamePanelRect.anchoredPosition.x, yForDefaultGamePanel);


		// Buttons are enabled only after the slide finishes, and not at all when the caller passed
		// false.
		if (tempActiveButtonsAfter)
			EnableAllButtons(true);
	}

	public void EnableAllButtons(bool active) {
		resetButton.enabled = active;
		pauseButton.enabled = active;

		// The helmet button follows currentHelmetButtonState, so once DisableHelmetButton has run
		// it stays off.
		if (active)
			helmetButton.enabled = currentHelmetButtonState;
		else
			helmetButton.enabled = active;
	}

	public void DisableHelmetButton() {
		helmetButton.enabled = false;
		currentHelmetButtonState = false;
		Color color = Color.white;
		color.a = 0.3f;
		helmetButton.GetComponent<Image>().color = color;
		color = Color.white;
		color.a = 0.15f;
		helmetsText.color = color;
		unlimitedHelmetsImg.color = color;
	}

	/// <summary>
	/// Tests the screen point against both zones using the main camera.
	/// </summary>
	public bool PointInSafeZone(Vector2 pPos) {
		if (RectTransformUtility.RectangleContainsScreenPoint(leftSafeZone, pPos, Camera.main) ||
			RectTransformUtility.RectangleContainsScreenPoint(rightSafeZone, pPos, Camera.main)) {
			return true;
		}
		return false;
	}

	public void HelmetsHandler() {
		SoundManager.Instance.PlaySound("anyButtonsPressure");
		LevelControllerCO2.Instance.UseHelmet();
	}

	public void ResetHandler() {
		SoundManager.Instance.PlaySound("anyButtonsPressure");
		LevelControllerCO2.Instance.ResetLevel();
	}

	public void PauseHandler() {
		SoundManager.Instance.PlaySound("anyButtonsPressure");
		LevelControllerCO2.Instance.PauseLevel(false);
	}

	public void EffectForStar() {
		ScaleAndUnScaleObject(star.gameObject);
	}

	private void ScaleAndUnScaleObject(GameObject pObject) {
		iTween.Stop(pObject);
		// Stop cancels any earlier pulse first. The object then grows to 1.3 times its current
		// scale in 0.02 s, and a second tween, delayed by 0.02 s, shrinks it back over 0.2 s.
		float time = 0.01f * 2;
		Vector3 initScale = pObject.transform.localScale;
		iTween.ScaleTo(pObject,
			iTween.Hash(
				"name", "scaleUp",
				"scale", initScale * 1.3f,
				"time", time,
				"easetype", iTween.EaseType.linear)
			);
		iTween.ScaleTo(pObject,
			iTween.Hash(
				"name", "scaleDown",
				"scale", initScale,
				"time", time * 10,
				"delay", time,
				"easetype", iTween.EaseType.linear)
			);
	}

	void FixedUpdate() {
		if (MainFile.Instance.part == 2) {
			if (canUpdateStar) {
				// Runs only in part 2 while canUpdateStar is true: the star advances one frame
				// every initForDecreaseStar steps, and at frame 36 the countdown stops and the
				// star pulses.
				counterForStar++;
				if (counterForStar == initForDecreaseStar) {
					counterForStar = 0;
					starFramePointer += 1;
					star.SetConcreteFrame("singleAnimation", starFramePointer);

					if (starFramePointer == 36) {
						canUpdateStar = false;
						EffectForStar();
					}
				}
			}
		}
		
		// The score drops by one every scoreDecreaseFreq fixed steps while it is above 0, and the
		// label follows it.
		if (canUpdateScore && LevelControllerCO2.Instance.scorelevel > 0) {
			counterForScore++;
			if (counterForScore == MainFile.Instance.scoreDecreaseFreq) {
				counterForScore = 0;
				LevelControllerCO2.Instance.scorelevel--;
				scoreText.text = LevelControllerCO2.Instance.scorelevel.ToString();
			}
		}
	}
}
