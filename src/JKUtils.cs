/*
 * Static helpers, mostly reading level progress out of JKPlayerPrefs. Level keys are prefixLevel +
 * room + "-" + level, and their values are "score#state". Counts, star totals and room states are
 * recomputed by scanning the whole dictionary on every call. The room and level walkers stop at
 * the first missing number, so they expect numbering from 1 without gaps. The rest wrap Unity
 * analytics, shuffling, a 2D contact test, collider lookup and vector clamping.
 */
using System;
using UnityEngine;

using System.Collections;
using System.Collections.Generic;
using UnityEngine.Analytics;

public class JKUtils : MonoBehaviour
{
    public static void SendAnalytic(string name)
    {
        Analytics.CustomEvent (name);
    }

    public static void SendAnalytic(string name, Dictionary<string, object> parameters)
    {
        Analytics.CustomEvent(name, parameters);
    }


    /// <summary>
    /// In-place Fisher–Yates shuffle. Integer Random.Range excludes its maximum, so i + 1 lets
    /// element i stay where it is.
    /// </summary>
    public static void ShuffleArray(ArrayList arr)
    {
	    int arrLength = arr.Count;
	    for (int i = arrLength - 1; i > 0; i--) {
		    int random = UnityEngine.Random.Range(0, i + 1);
		    object tmp = arr[i];
		    arr[i] = arr[random];
		    arr[random] = tmp;
	    }
    }

    /// <summary>
    /// Gathers colliders within widthMovieClip of the body and returns true at the first
    /// non-trigger one, other than the body's own, that is actually in contact with it.
    /// </summary>
    public static bool CheckIfBodyTouchingAnotherBody(BaseActor pBody)
    {
	    Collider2D[] nearbyColliders = Physics2D.OverlapCircleAll(pBody.transform.position, pBody.widthMovieClip);
	    Collider2D bodyCollider = pBody.GetComponent<Collider2D>();
	    foreach (Collider2D otherCollider in nearbyColliders)
	    {
		    if (otherCollider != bodyCollider && !otherCollider.isTrigger && Physics2D.IsTouching(otherCollider, bodyCollider))
		    {
			    return true;
		    }
	    }
	    return false;
    }

    /// <summary>
    /// Returns the PolygonCollider2D of the first object whose name matches, or null when none
    /// does.
    /// </summary>
    public static PolygonCollider2D GetPolygonColliderForSprite(GameObject[] pPolygonObjects, string pName)
    {
	    foreach (GameObject polygonObject in pPolygonObjects)
	    {
		    if (polygonObject.name == pName)
		    {
			    return polygonObject.GetComponent<PolygonCollider2D>();
		    }
	    }
	    return null;
    }


    public static Vector2 Clamp(Vector2 value, Vector2 Min, Vector2 Max)
    {
	    value.x = Mathf.Clamp(value.x, Min.x, Max.x);
	    value.y = Mathf.Clamp(value.y, Min.y, Max.y);
	    return value;
    }

    /// <summary>
    /// Takes the text after the first '_' and splits it on '-', so "2-3" gives room 2 and level 3.
    /// A string without prefixLevel returns defaults, so numRoom is 0.
    /// </summary>
    public static LevelParseNum GetLevelParseNum(string pString)
    {
	    LevelParseNum result = default(LevelParseNum);
	    if (pString.Contains(MainFile.Instance.prefixLevel))
	    {
		    result.roomLevel = pString.Split(new char[]
		    {
			    '_'
		    })[1];
		    string[] roomAndLevel = result.roomLevel.Split(new char[]
		    {
			    '-'
		    });
		    result.numRoom = Convert.ToInt32(roomAndLevel[0]);
		    result.numLevel = Convert.ToInt32(roomAndLevel[1]);
	    }
	    return result;
    }

    /// <summary>
    /// A missing key returns the default struct, score 0 and state value 0, rather than throwing.
    /// </summary>
    public static LevelFromSave GetLevelFromPrefs(string pLevelKey)
    {
	    if (JKPlayerPrefs.Instance.HasKey(pLevelKey))
	    {
		    return LevelFromSave.CreateStruct(JKPlayerPrefs.Instance.GetString(pLevelKey));
	    }
	    return default(LevelFromSave);
    }

    /// <summary>
    /// Turns 2-3 into the key for 2-4 and returns null when that key is not stored.
    /// </summary>
    public static string GetNextByCountLevelNameInRoom(string pCurrentLevel)
    {
	    LevelParseNum levelParseNum = JKUtils.GetLevelParseNum(pCurrentLevel);
	    string nextLevelKey = MainFile.Instance.prefixLevel + levelParseNum.numRoom + "-" + (levelParseNum.numLevel + 1);
	    if (JKPlayerPrefs.Instance.HasKey(nextLevelKey))
	    {
		    return nextLevelKey;
	    }
	    return null;
    }

    /// <summary>
    /// Sums the scores of all stored levels; a total above maxScores is reported as 0.
    /// </summary>
    public static int GetTotalScores()
    {
	    int totalScores = 0;
	    foreach (string levelKey in JKPlayerPrefs.Instance.GetData().Keys)
	    {
		    if (levelKey.StartsWith(MainFile.Instance.prefixLevel))
		    {
			    totalScores += LevelFromSave.CreateStruct(JKPlayerPrefs.Instance.GetString(levelKey)).score;
		    }
	    }
	    if (totalScores > MainFile.Instance.maxScores)
	    {
		    totalScores = 0;
	    }
	    return totalScores;
    }

    /// <summary>
    /// Counts levels whose state value is greater than OPENED.
    /// </summary>
    public static int GetPassedLevels()
    {
	    int passedCount = 0;
	    foreach (string levelKey in JKPlayerPrefs.Instance.GetData().Keys)
	    {
		    if (levelKey.StartsWith(MainFile.Instance.prefixLevel))
		    {
			    if (LevelFromSave.CreateStruct(JKPlayerPrefs.Instance.GetString(levelKey)).state > LevelSaveState.OPENED)
			    {
				    passedCount++;
			    }
		    }
	    }
	    return passedCount;
    }

    /// <summary>
    /// Counts stored level keys only, so levels AddLevelSaves has not seeded are left out.
    /// GetTotalStars allows three stars per counted level.
    /// </summary>
    public static int GetTotalLevels()
    {
	    int levelCount = 0;
	    foreach (string levelKey in JKPlayerPrefs.Instance.GetData().Keys)
	    {
		    if (levelKey.StartsWith(MainFile.Instance.prefixLevel))
		    {
			    levelCount++;
		    }
	    }
	    return levelCount;
    }

    /// <summary>
    /// Scans rooms 1 to openedRooms and their levels in order, returning the first OPENED level's
    /// key, or firstLevel when none is found.
    /// </summary>
    public static string FindFirstOpenedLevel()
    {
	    for (int i = 0; i < MainFile.Instance.openedRooms; i++)
	    {
		    int room = i + 1;
		    int countOfLevelInCurrentRoom = GetLevelCountInRoom(room);
		    for (int level = 0; level < countOfLevelInCurrentRoom; level++)
		    {
			    int levelNumber = level + 1;
			    string currentLevelKey = MainFile.Instance.prefixLevel + room + "-" + levelNumber;
			    LevelFromSave levelFromPrefs = JKUtils.GetLevelFromPrefs(currentLevelKey);
			    if (levelFromPrefs.state == LevelSaveState.OPENED)
			    {
					return currentLevelKey;
			    }
		    }
	    }
	    return MainFile.Instance.firstLevel;
    }

    public static int GetTotalStars()
    {
	    return GetTotalLevels() * 3;
    }

    /// <summary>
    /// STAR_1 to STAR_3 add one to three stars; every other state adds none.
    /// </summary>
    public static int GetTotalCollectedStars()
    {
	    int collectedStars = 0;
	    foreach (string levelKey in JKPlayerPrefs.Instance.GetData().Keys)
	    {
		    if (levelKey.StartsWith(MainFile.Instance.prefixLevel))
		    {
			    LevelFromSave levelFromSave = LevelFromSave.CreateStruct(JKPlayerPrefs.Instance.GetString(levelKey));
			    if (levelFromSave.state == LevelSaveState.STAR_1)
			    {
				    collectedStars++;
			    }
			    else if (levelFromSave.state == LevelSaveState.STAR_2)
			    {
				    collectedStars += 2;
			    }
			    else if (levelFromSave.state == LevelSaveState.STAR_3)
			    {
				    collectedStars += 3;
			    }
		    }
	    }
	    return collectedStars;
    }

    /// <summary>
    /// The trailing "-" in the pattern keeps room 1 from also counting room 11's keys.
    /// </summary>
    public static int GetLevelCountInRoom(int pRoom)
    {
        int levelCount = 0;
        foreach (string levelKey in JKPlayerPrefs.Instance.GetData().Keys)
        {
            if (levelKey.Contains(MainFile.Instance.prefixLevel + pRoom + "-"))
            {
                levelCount++;
            }
        }
        return levelCount;
    }

    public static int GetTotalStarsForRoom(int pRoom)
    {
        return GetLevelCountInRoom(pRoom) * 3;
    }

    /// <summary>
    /// Walks levels 1, 2, 3 and so on, returning the first one that is OPENED, or 0 on reaching a
    /// level with no stored key. If levels 1 and 2 are passed and 3 is OPENED, the result is 3.
    /// </summary>
    public static int FindOpenedLevelInRoom(int pRoom)
    {
        int levelNumber = 1;
        for (;;)
        {
            string levelKey = MainFile.Instance.prefixLevel + pRoom + "-" + levelNumber;
            if (JKUtils.GetLevelFromPrefs(levelKey).state == LevelSaveState.OPENED)
            {
                return levelNumber;
            }
            if (!JKPlayerPrefs.Instance.HasKey(levelKey))
            {
                break;
            }
            levelNumber++;
        }
        return 0;
    }

    /// <summary>
    /// Opens CLOSED levels in order until five levels are OPENED, counting those already open. With
    /// level 1 opened and levels 2 to 7 closed, levels 2 to 5 open and 6 and 7 stay closed. Changes
    /// stay in memory until JKPlayerPrefs.Save.
    /// </summary>
    public static void KeepSomeLevelsOpened(int room)
    {
        int maxOpenedLevels = 5;
        int openedCount = 0;
        int levelCountInRoom = JKUtils.GetLevelCountInRoom(room);
        for (int i = 1; i < levelCountInRoom + 1; i++)
        {
            string levelKey = MainFile.Instance.prefixLevel + room + "-" + i;
            LevelFromSave levelFromPrefs = JKUtils.GetLevelFromPrefs(levelKey);
            if (levelFromPrefs.state == LevelSaveState.OPENED)
            {
                openedCount++;
            }
            else if (levelFromPrefs.state == LevelSaveState.CLOSED && openedCount < maxOpenedLevels)
            {
                JKPlayerPrefs.Instance.SetString(levelKey, 0 + "#" + (int)LevelSaveState.OPENED);
                openedCount++;
            }
        }
    }

    /// <summary>
    /// Walks rooms while their level 1 exists. When a room's state is ordered at or above
    /// COMPLETE_WITH_HELMET and the next room exists, it opens levels in that next room.
    /// </summary>
    public static void CheckAllRoomsAndOpenNextsIfPreviousCompleted()
    {
        int i = 1;
        while (JKPlayerPrefs.Instance.GetData().ContainsKey(MainFile.Instance.prefixLevel + i + "-1"))
        {
            if (JKUtils.GetRoomState(i) >= RoomState.COMPLETE_WITH_HELMET && JKPlayerPrefs.Instance.GetData().ContainsKey(MainFile.Instance.prefixLevel + (i + 1) + "-1"))
            {
                JKUtils.KeepSomeLevelsOpened(i + 1);
            }
            i++;
        }
    }

    public static int GetTotalCollectedStarsForRoom(int pRoom)
    {
        int collectedStars = 0;
        foreach (string levelKey in JKPlayerPrefs.Instance.GetData().Keys)
        {
            if (levelKey.StartsWith(MainFile.Instance.prefixLevel + pRoom + "-"))
            {
                LevelFromSave levelFromPrefs = JKUtils.GetLevelFromPrefs(levelKey);
                if (levelFromPrefs.state == LevelSaveState.STAR_1)
                {
                    collectedStars++;
                }
                else if (levelFromPrefs.state == LevelSaveState.STAR_2)
                {
                    collectedStars += 2;
                }
                else if (levelFromPrefs.state == LevelSaveState.STAR_3)
                {
                    collectedStars += 3;
                }
            }
        }
        return collectedStars;
    }

    /// <summary>
    /// True when every stored level of the room has exactly pState; also true for a room with no
    /// stored levels.
    /// </summary>
    public static bool IsLevelsOrWorldWithState(int pRoom, LevelSaveState pState)
    {
        foreach (string levelKey in JKPlayerPrefs.Instance.GetData().Keys)
        {
            if (levelKey.StartsWith(MainFile.Instance.prefixLevel + pRoom + "-"))
            {
                if (JKUtils.GetLevelFromPrefs(levelKey).state != pState)
                {
                    return false;
                }
            }
        }
        return true;
    }

    /// <summary>
    /// A room is CLOSED if no level is above CLOSED, which includes a room with no stored levels.
    /// It is complete if every level is above OPENED, and opened otherwise. Either result takes the
    /// helmet variant when any level is in HELMET.
    /// </summary>
    public static RoomState GetRoomState(int pNumRoom)
    {
        bool anyLevelWithHelmet = false;
        bool allLevelsPassed = true;
        bool allLevelsClosed = true;
        foreach (string levelKey in JKPlayerPrefs.Instance.GetData().Keys)
        {
            if (levelKey.Contains(MainFile.Instance.prefixLevel + pNumRoom + "-"))
            {
                LevelFromSave levelFromPrefs = JKUtils.GetLevelFromPrefs(levelKey);
                if (levelFromPrefs.state > LevelSaveState.CLOSED)
                {
                    allLevelsClosed = false;
                }
                if (levelFromPrefs.state == LevelSaveState.HELMET)
                {
                    anyLevelWithHelmet = true;
                }
                if (levelFromPrefs.state <= LevelSaveState.OPENED)
                {
                    allLevelsPassed = false;
                }
            }
        }
        if (allLevelsClosed)
        {
            return RoomState.CLOSED;
        }
        if (allLevelsPassed)
        {
            if (anyLevelWithHelmet)
            {
                return RoomState.COMPLETE_WITH_HELMET;
            }
            return RoomState.COMPLETE_WITHOUT_HELMET;
        }
        else
        {
            if (anyLevelWithHelmet)
            {
                return RoomState.OPENED_WITH_HELMET;
            }
            return RoomState.OPENED_WITHOUT_HELMET;
        }
    }

    /// <summary>
    /// Compares the state of the room found by GetLastRoomNumber against CLOSED.
    /// </summary>
    public static bool IsAllRoomsOpened()
    {
        return JKUtils.GetRoomState(JKUtils.GetLastRoomNumber()) > RoomState.CLOSED;
    }

    /// <summary>
    /// Counts up while room N level 1 exists, then steps back one. With rooms 1 to 5 stored it
    /// returns 5; with no room 1 it returns 0.
    /// </summary>
    public static int GetLastRoomNumber()
    {
        int roomNumber = 1;
        for (;;)
        {
            if (JKPlayerPrefs.Instance.GetData().ContainsKey(MainFile.Instance.prefixLevel + roomNumber + "-1"))
            {
                roomNumber++;
            }
            else
            {
                roomNumber--;
                break;
            }
        }
        return roomNumber;
    }

    /// <summary>
    /// Replaces every occurrence of the marker with a newline.
    /// </summary>
    public static string ProcessString(string pString)
    {
        return pString.Replace("jopajopa", "\n");
    }


    /// <summary>
    /// Stores a new GUID on the first call and returns the stored one afterwards; it reaches
    /// PlayerPrefs only on the next Save.
    /// </summary>
    public static string DeviceID()
    {
        if (!JKPlayerPrefs.Instance.HasKey(Constants.DEVICE_ID_KEY))
        {
            JKPlayerPrefs.Instance.SetString(Constants.DEVICE_ID_KEY, Guid.NewGuid().ToString());
        }
        return JKPlayerPrefs.Instance.GetString(Constants.DEVICE_ID_KEY);
    }
}
