/// <summary>
/// Achievement ids as string constants; AchievementsController reports them and uses them inside
/// its per-achievement prefs keys.
/// </summary>
public static class RPMGP
{

    public const string achievement_test_achievement_2 = "ACHIEVEMENT_ID_2";
    public const string achievement_test_achievement_3 = "ACHIEVEMENT_ID_3";
    public const string achievement_test_achievement_4 = "ACHIEVEMENT_ID_4";
    public const string achievement_test_achievement_5 = "ACHIEVEMENT_ID_5";
    public const string achievement_test_achievement_1 = "ACHIEVEMENT_ID_1";
}
