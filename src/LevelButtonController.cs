/*
 * Sets up one level button from saved progress. It builds the level's save key from the room
 * number and the button's object name, reads the saved state, and then toggles labels, stars,
 * helmet, lock and dimming to match. Pressing the button hands that key to the level selector, so
 * InitLevelButton must run first.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class LevelButtonController : MonoBehaviour
{
    public LevelSelectorController levelSelectorControllerRef;
    public GameObject noHelmetUI;
    public string levelScene;

    public bool locked = true;

    public Button button;
    public Image helmet;
    public Text numLevel;
    public Text scoreLevel;
    public Image star1;
    public Image star2;
    public Image star3;
    public Image lockObj;
    public Image completeSign;

    public LevelFromSave levelState;
    public Vector2 initPosForLevel;

    public void InitLevelButton()
    {
        numLevel.enabled = true;

        // The GameObject name doubles as the level number within the room.
        levelScene = MainFile.Instance.prefixLevel + LevelSelectorController.numRoom + "-" + name;

        levelState = JKUtils.GetLevelFromPrefs(levelScene);

        if (MainFile.Instance.part == 1)
        {
            scoreLevel.text = LocalizationController.Instance.GetLocalizedString("_loc_score").text + " " + levelState.score;
            if (MainFile.Instance.nameGame == "CO1_Android")
                numLevel.text = LevelSelectorController.numRoom + "-" + name;
            else
                numLevel.text = ((LevelSelectorController.numRoom - 1) * 20 + Convert.ToInt32(name)).ToString();
        }
        else
        {
            numLevel.text = name;
        }

        // Relies on the enum order: every state ranked above CLOSED counts as unlocked.
        if (levelState.state > LevelSaveState.CLOSED) //ЛИБО ОТКРЫТ ИЛИ ВЫПОЛНЕН
        {
            locked = false;
            button.enabled = true;

            if (MainFile.Instance.part == 2)
            {
                lockObj.enabled = false;
            }
            else
            {
                scoreLevel.enabled = false;
                button.GetComponent<Image>().color = new Color(1f, 1f, 1f, 1f);
            }

            if (levelState.state == LevelSaveState.OPENED) //ЕСЛИ ПРОСТО ОТКРЫТ
            {
                noHelmetUI.SetActive(false);
                helmet.enabled = false;
                // Registers an opened but unfinished level with the selector only once, even if
                // this method runs again.
                if (!levelSelectorControllerRef.openedLevels.Contains(this)) levelSelectorControllerRef.openedLevels.Add(this);
            }
            
            else if (levelState.state == LevelSaveState.HELMET)
            {
                // The HELMET test comes before the completed test, so a HELMET state never reaches
                // that branch even if it ranks above OPENED.
                noHelmetUI.SetActive(false);
                helmet.enabled = true;
            }

            else if (levelState.state > LevelSaveState.OPENED) //ЕСЛИ ПРИ ВЫПОЛНЕННЫЙ
            {
                noHelmetUI.SetActive(true);
                helmet.enabled = false;
                scoreLevel.enabled = true;

                if (MainFile.Instance.part == 2)
                {
                    star1.enabled = true;
                    star2.enabled = false;
                    star3.enabled = false;

                    // Any completed state shows one star; STAR_2 adds the second star, and STAR_3
                    // adds both of the others.
                    if (levelState.state == LevelSaveState.STAR_2)
                    {
                        star2.enabled = true;
                    }
                    if (levelState.state == LevelSaveState.STAR_3)
                    {
                        star2.enabled = true;
                        star3.enabled = true;
                    }
                }
            }
        }
        else
        {
            locked = true;
            button.enabled = false;

            if (MainFile.Instance.part == 2)
            {
                lockObj.enabled = true;
            }
            else
            {
                scoreLevel.enabled = false;
                // In part 1 a locked level is marked by half transparency, while in part 2 it is
                // marked by the lock image.
                button.GetComponent<Image>().color = new Color(1f, 1f, 1f, 0.5f);
            }
            noHelmetUI.SetActive(false);
            numLevel.enabled = false;
            helmet.enabled = false;
        }

    }

    public void ButtonPressed()
    {
        levelSelectorControllerRef.LevelPressed(levelScene);
    }
}
