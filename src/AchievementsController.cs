/*
 * Unlocks platform achievements from saved progress. When the player is signed in,
 * CheckAchievements tests five conditions read through JKPlayerPrefs and JKUtils, and
 * CheckAchievement reports each met one at 100 percent. A per-achievement flag in the prefs is set
 * only after a successful report. That flag stops a reported achievement from being sent again,
 * while a failed report is tried again on the next check.
 */
using UnityEngine;

public class AchievementsController
{
    private static AchievementsController instance = null;

    public static AchievementsController Instance
    {
        get
        {
            if (instance == null)
            {
                instance = new AchievementsController();
            }
            return instance;
        }
    }

    public void CheckAchievements()
    {
        if (!Social.localUser.authenticated)
        {
            return;
        }
        CheckAchievement(RPMGP.achievement_test_achievement_1, JKPlayerPrefs.Instance.GetBool(Constants.FACEBOOK_PRESSED_KEY));
        CheckAchievement(RPMGP.achievement_test_achievement_2, JKPlayerPrefs.Instance.GetBool(Constants.CREATED_ORANGE_KEY));
        CheckAchievement(RPMGP.achievement_test_achievement_3, JKUtils.GetPassedLevels() > 0);
        // Room 1 counts when its state is COMPLETE_WITH_HELMET or any enum value ordered after it.
        CheckAchievement(RPMGP.achievement_test_achievement_4, JKUtils.GetRoomState(1) >= RoomState.COMPLETE_WITH_HELMET);
        CheckAchievement(RPMGP.achievement_test_achievement_5, JKUtils.GetTotalCollectedStars() >= JKUtils.GetTotalStars());
    }

    private void CheckAchievement(string pId, bool pCondition)
    {
        // The flag key is the prefix joined to the id, for example ACHIEVEMENT_PREFIX +
        // "ACHIEVEMENT_ID_1".
        string key = Constants.ACHIEVEMENT_PREFIX + pId;
        if (!pCondition || JKPlayerPrefs.Instance.GetBool(key))
        {
            return;
        }
        // The callback may run later; until it succeeds the flag stays unset, so the condition is
        // checked again next time.
        Social.ReportProgress(pId, 100, (bool success) =>
        {
            if (success)
            {
                JKPlayerPrefs.Instance.SetBool(key, true);
                JKPlayerPrefs.Instance.Save();
            }
        });
    }
}
