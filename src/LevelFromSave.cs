/*
 * Holds one level's score and state and converts them to and from "score#state" save text, so
 * "150#3" reads back as score 150 with state value 3.
 */
using System;

public struct LevelFromSave
{
	public int score;

	public LevelSaveState state;

	public LevelFromSave(int pScore = 0, LevelSaveState pLSS = LevelSaveState.CLOSED)
	{
		this.score = pScore;
		this.state = pLSS;
	}

	public static LevelFromSave CreateStruct(string txt)
	{
		string[] parts = txt.Split(new char[]
		{
			'#'
		});
		return new LevelFromSave(Convert.ToInt32(parts[0]), (LevelSaveState)Convert.ToInt32(parts[1]));
	}

	public static string CreateString(LevelFromSave lfs)
	{
		return string.Concat(new object[]
		{
			lfs.score,
			"#",
			(int)lfs.state
		});
	}
}
