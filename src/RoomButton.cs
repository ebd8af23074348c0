/*
 * Shows one room's tile on the room selector and reacts when it is tapped. The GameObject's name
 * is read as the room number. UpdateButton looks up that room's state through JKUtils and turns
 * the helmet, complete sign, lock and room sprites on or off to match it. When the game's part is
 * 2, it also shows the collected-star count and runs the tile's animations. RoomPressed uses the
 * state saved by the last UpdateButton call, so UpdateButton has to run first. It then hands the
 * tap to RoomSelectorController.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

public class RoomButton : MonoBehaviour
{
    public Image helmet;
    public Image completeSign;
    public Image shadow;
    public Image orange;
    public Image star;
    public Image zamok;
    public Text stars;
    public SpriteRenderer roomClosed;
    public SpriteRenderer roomOpened;

    public Button button;
    public JKAnimation animationController;
    RoomState roomState;
    // Use this for initialization
    void Start()
    {
        // The button's own graphic is made fully transparent, so only the child images are seen
        // while the button's area still takes taps.
        button.GetComponent<Image>().color = new Color(0, 0, 0, 0);
        if (animationController != null && MainFile.Instance != null && MainFile.Instance.part == 2)
        {//if is orange create animations
            animationController.InitJKAnimation();
        }
    }
    public void UpdateButton()
    {
        // The object's name must be a whole number such as "3"; Convert.ToInt32 throws on any
        // other name.
        int number = Convert.ToInt32(name);
        roomState = JKUtils.GetRoomState(number);
        // The helmet is hidden first, and only the two WITH_HELMET branches turn it back on.
        helmet.enabled = false;
        if (roomState == RoomState.CLOSED)
        {
            completeSign.enabled = false;
            if (MainFile.Instance.part == 2)
            {
                // Only orange is null-checked, so shadow is expected to be set whenever orange is.
                if (orange != null)
                {
                    shadow.enabled = false;
                    orange.enabled = false;
                }
                star.enabled = false;
                stars.enabled = false;
                zamok.enabled = true;
            }
            // Only roomClosed is checked, so roomOpened is expected to be set whenever roomClosed
            // is.
            if (roomClosed != null)
            {
                roomClosed.enabled = true;
                roomOpened.enabled = false;
            }
        }
        else if (roomState == RoomState.OPENED_WITHOUT_HELMET)
        {
            completeSign.enabled = false;
            if (MainFile.Instance.part == 2)
            {
                if (orange != null)
                {
                    shadow.enabled = true;
                    orange.enabled = true;
                }
                star.enabled = true;
                stars.enabled = true;
                zamok.enabled = false;
            }
            if (roomClosed != null)
            {
                roomClosed.enabled = false;
                roomOpened.enabled = true;
            }
        }
        else if (roomState == RoomState.OPENED_WITH_HELMET)
        {
            helmet.enabled = true;
            completeSign.enabled = false;
            if (MainFile.Instance.part == 2)
            {
                if (orange != null)
                {
                    shadow.enabled = true;
                    orange.enabled = true;
                }
                star.enabled = true;
                stars.enabled = true;
                zamok.enabled = false;
            }
            if (roomClosed != null)
            {
                roomClosed.enabled = false;
                roomOpened.enabled = true;
            }
        }
        else if (roomState == RoomState.COMPLETE_WITHOUT_HELMET)
        {
            completeSign.enabled = true;
            if (MainFile.Instance.part == 2)
            {
                if (orange != null)
                {
                    shadow.enabled = true;
                    orange.enabled = true;
                }
                star.enabled = true;
                stars.enabled = true;
                zamok.enabled = false;
            }
            if (roomClosed != null)
            {
                roomClosed.enabled = false;
                roomOpened.enabled = true;
            }
        }
        else if (roomState == RoomState.COMPLETE_WITH_HELMET)
        {
            helmet.enabled = true;
            completeSign.enabled = true;
            if (MainFile.Instance.part == 2)
            {
                if (orange != null)
                {
                    shadow.enabled = true;
                    orange.enabled = true;
                }
                star.enabled = true;
                stars.enabled = true;
                zamok.enabled = false;
            }
            if (roomClosed != null)
            {
                roomClosed.enabled = false;
                roomOpened.enabled = true;
            }
        }

        if (MainFile.Instance.part == 2)
        {
            int collectedStars = JKUtils.GetTotalCollectedStarsForRoom(number);
            int totalStars = JKUtils.GetTotalStarsForRoom(number);
            // For example, 3 of 5 stars collected gives the text "3/5".
            stars.text = "" + collectedStars + "/" + totalStars;
            // A fully collected room such as "5/5" gets FULL_STAR_COLOR; any other count is shown
            // in white.
            if (collectedStars == totalStars)
            {
                stars.color = Constants.FULL_STAR_COLOR;
            }
            else
            {
                stars.color = Color.white;
            }

            if (animationController != null)
            {
                // The final animation is stopped on every refresh, and idle animations restart
                // only for unlocked rooms, so a locked room is left without them.
                animationController.StopFinalAnimation(true);
                if (roomState > RoomState.CLOSED)
                {//if unlocked
                    animationController.StartIdleAnimations();
                }
            }
        }
    }

    public void RoomPressed()
    {
        // The check relies on RoomState listing CLOSED before all unlocked states.
        if (roomState > RoomState.CLOSED)
        {
            // The parent's name is passed, not this object's; OpenRoom converts it to a room
            // number.
            RoomSelectorController.Instance.OpenRoom(button.transform.parent.name);
        }
        else
        {
            RoomSelectorController.Instance.OpenAllWorldsMessage();
        }
    }
}
