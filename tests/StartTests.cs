using System.IO;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

public class StartTests
{
	[Fact]
	public void FirstRunCreatesSavesAndLaterRunCountsTheStart()
	{
		string data = Play.Fresh();
		Play.Start();
		Assert.Equal("mainMenu", SceneManager.GetActiveScene().name);
		Assert.Equal(1, JKPlayerPrefs.Instance.GetInt("TIMES_GAME_STARTED_KEY"));
		Assert.True(JKPlayerPrefs.Instance.HasKey(MainFile.Instance.firstLevel));
		Assert.Empty(Host.Exceptions);

		Play.Fresh();
		Host.Reset(data);
		Play.Start();
		Assert.Equal(2, JKPlayerPrefs.Instance.GetInt("TIMES_GAME_STARTED_KEY"));
		Assert.True(JKPlayerPrefs.Instance.GetBool("GAME_WAS_STARTED_SECOND_TIME_KEY"));
	}
}
