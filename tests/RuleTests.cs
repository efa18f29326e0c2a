// The rules, branches and error paths that the jobs rest on.
using UnityEngine;
using Xunit;

public class ScoreSyncTests : GameTest
{
	/// <summary>
	/// Seeds the network score for id 1 only when networkScore has a value, stores localBest,
	/// launches signed in as id 1 and calls Login once more so the score sync has run before the
	/// checks.
	/// </summary>
	void LoggedIn(int localBest, int? networkScore)
	{
		if (networkScore.HasValue) { Server.Scores["1"] = networkScore.Value; Server.Users["1"] = "Ann"; }
		PlayerPrefs.SetInt("player_score", localBest);
		Launch("game", "1:Ann");
		Do("wait 1");
		GameFacebook.instance.Login();
		Do("wait 0.5");
	}

	[Fact]
	public void SaveScore_PostsOnlyANewPositiveRecord()
	{
		// The best is 5, so saving 3 or an equal 5 must leave the server at 5. Only 7, above the
		// best, is posted and also stored locally.
		LoggedIn(5, 5);
		GameFacebook.instance.SaveScore(3);
		GameFacebook.instance.SaveScore(5);
		Do("wait 0.2");
		Assert.Equal(5, Server.Scores["1"]);
		GameFacebook.instance.SaveScore(7);
		Do("wait 0.2");
		Assert.Equal(7, Server.Scores["1"]);
		Assert.Equal(7, PlayerPrefs.GetInt("player_score"));
	}

	[Fact]
	public void GetScore_TakesTheHigherNetworkScore()
	{
		// Local 3 against network 10: the higher network value wins and is copied into player
		// prefs, bestScore and the game over best text.
		LoggedIn(3, 10);
		Assert.Equal(10, PlayerPrefs.GetInt("player_score"));
		Assert.Equal(10, GameFacebook.instance.bestScore);
		Assert.Equal("10", PlayerBehaviour.instance.gameOver_highScoreText.text);
	}

	[Fact]
	public void GetScore_PostsTheHigherLocalBest()
	{
		// Local 12 against network 10: the local best is posted, so the server, player prefs and
		// bestScore all read 12.
		LoggedIn(12, 10);
		Assert.Equal(12, Server.Scores["1"]);
		Assert.Equal(12, PlayerPrefs.GetInt("player_score"));
		Assert.Equal(12, GameFacebook.instance.bestScore);
	}

	[Fact]
	public void TokenUpload_IsSentAgainAfterAFailure()
	{
		LoggedIn(0, null);
		PlayerPrefs.SetInt("NeedUpdateToken", 1);
		// A failed upload while offline must keep NeedUpdateToken at 1. The next online call
		// registers the device and clears the flag to 0.
		Offline(() => { PushNotification.instance.UpdateTokenID(); Do("wait 0.5"); });
		Assert.Contains("WWW Send Token Error", Log);
		Assert.Equal(1, PlayerPrefs.GetInt("NeedUpdateToken"));
		PushNotification.instance.UpdateTokenID();
		Do("wait 0.5");
		Assert.Contains(Server.Devices, d => d.fbid == "1");
		Assert.Equal(0, PlayerPrefs.GetInt("NeedUpdateToken"));
	}

	[Fact]
	public void GetScore_GraphErrorLogsOut()
	{
		PlayerPrefs.SetString("player_id", "1");
		Launch("game", "1:Ann");
		Do("wait 1");
		// A graph failure during login must log out, empty player_id and set NeedUpdateToken to 1.
		Offline(() => { GameFacebook.instance.Login(); Do("wait 0.5"); });
		Assert.False(GameFacebook.instance.loggedIn);
		Assert.Equal("", PlayerPrefs.GetString("player_id"));
		Assert.Equal(1, PlayerPrefs.GetInt("NeedUpdateToken"));
	}

	[Fact]
	public void CheckPermissions_CountsTheThreeAndAsksAgain()
	{
		Launch("game", "1:Ann");
		Do("wait 1");
		// With only email granted, CheckPermissions(false) fails. The reauthorization for all
		// three permissions is logged only after 0.2 seconds, not at once, and the check then
		// passes.
		FacebookAndroid.loginWithPublishPermissions(new[] { "email" });
		Assert.False(GameFacebook.instance.CheckPermissions(false));
		Assert.DoesNotContain("reauthorized", Log);
		Do("wait 0.2");
		Assert.Contains("[Facebook] reauthorized with publish_actions,user_friends,email", Log);
		Assert.True(GameFacebook.instance.CheckPermissions(false));
		Assert.Equal("Ann", PlayerPrefs.GetString("player_name"));
	}
}

public class GameOverScreenTests : GameTest
{
	[Fact]
	public void Coins_AreCappedAt9999()
	{
		// At the 9999 cap the run's coin is not added, so both the saved and the shown value stay
		// at 9999.
		Coins(9999);
		Launch();
		PlayToGameOver();
		Assert.Equal(9999, PlayerPrefs.GetInt("ingame_coin"));
		Assert.Contains("text Coin_Text: 9999", Show());
	}

	[Fact]
	public void BuyAvatar_IsRefusedUnder500Coins()
	{
		// 499 is one short of the price, so the buy button stays grey, the box is unopened, the
		// coins are untouched and one avatar stays unlocked.
		Coins(499);
		Launch();
		Do("wait 1", "tap Avatar_Button", "wait 1", "tap Avatar_Button_Right", "wait 1", "tap Avatar_Button_Buy", "wait 1.5");
		Assert.True(Find("Avatar_Button_Buy/Buy_Grey").activeSelf);
		Assert.NotNull(Find("Treasure Box(Clone)/box_01"));
		Assert.Equal(499, PlayerPrefs.GetInt("ingame_coin"));
		Assert.Single(PlayerPrefsX.GetStringArray("unlockedAvatarString"));
	}

	[Fact]
	public void ShortRecordHold_DiscardsTheClip()
	{
		Launch();
		PlayToGameOver();
		// A one-second hold is too short. No file is written, nothing is uploaded and Replay_Sound
		// never appears.
		Do("hold Record 1", "wait 1");
		Assert.False(File.Exists(Path.Combine(dir, "myfile.wav")));
		Assert.Empty(Server.Voices);
		Assert.NotNull(Find("GameOverUI/Record"));
		Assert.Null(Find("GameOverUI/Replay_Sound"));
		Assert.False(Find("GameOverUI/Record").animation.isPlaying);
	}

	/// <summary>
	/// Sends a single touch phase by hand, so a test can begin and end a touch on different
	/// targets.
	/// </summary>
	static void Touch(TouchPhase phase, string target) { Driver.Touch(phase, Driver.Target(target), new Vector2(0, 0)); }

	[Fact]
	public void Buttons_ActOnlyWhenReleasedOnTheButtonTheyBeganOn()
	{
		Launch();
		PlayToGameOver();
		Do("tap 540,1900", "wait 0.2");
		Assert.DoesNotContain("Error:", Log);
		// Beginning on Replay dims it, and moving onto Record restores it. Ending on Record
		// triggers neither button, and a touch begun off any button that ends on Replay triggers
		// nothing either.
		Touch(TouchPhase.Began, "GameOverUI/Replay");
		Assert.False(Find("GameOverUI/Replay").renderer.enabled);
		Touch(TouchPhase.Moved, "GameOverUI/Record");
		Assert.True(Find("GameOverUI/Replay").renderer.enabled);
		Touch(TouchPhase.Ended, "GameOverUI/Record");
		Do("wait 0.5");
		Assert.DoesNotContain("ReplayButtonPressed", Log);
		Assert.DoesNotContain("StartRecording", Log);
		Touch(TouchPhase.Began, "540,1900");
		Touch(TouchPhase.Ended, "GameOverUI/Replay");
		Do("wait 0.5");
		Assert.DoesNotContain("ReplayButtonPressed", Log);
		Assert.NotNull(Find("GameOverUI"));
		// Only a full tap on Replay closes GameOverUI.
		Do("tap GameOverUI/Replay", "wait 0.5");
		Assert.Null(Find("GameOverUI"));
	}

	[Fact]
	public void BackKey_IsIgnoredDuringFirstPlayHints()
	{
		Launch();
		PlayToGameOver();
		// While the hints show, Escape is ignored. After Facebook is tapped it closes the screen,
		// and with firstPlay already 1 it replays at once.
		Do("key Escape", "wait 0.5");
		Assert.NotNull(Find("GameOverUI"));
		Do("tap Facebook", "wait 0.5", "key Escape", "wait 0.5");
		Assert.Null(Find("GameOverUI"));
		PlayerPrefs.SetInt("firstPlay", 1);
		Launch();
		PlayToGameOver();
		Do("key Escape", "wait 0.5");
		Assert.Null(Find("GameOverUI"));
		Assert.Contains("[Flurry] event ReplayButtonPressed", Log);
	}
}

public class VoiceAndLeaderboardTests : GameTest
{
	[Fact]
	public void LoadAudioClip_GivesUpAfterTenFailures()
	{
		Launch();
		// After nine seconds the first player's audio attempts must stop at 10, leaving the clip
		// null and the failure logged.
		Do("wait 9");
		GameFacebook.PlayerDetail first = GameFacebook.instance.GetPlayerDetailList()[0];
		Assert.Equal(10, first.grabAudioTried);
		Assert.Null(first.player_AudioClip);
		Assert.Contains("audioNumber 0 Failed", Log);
		Assert.Equal(2, GameFacebook.instance.GetAudioListCount());
	}

	[Fact]
	public void LeaderboardRows_RecycleAtBothEdges_WithinTheScrollBounds()
	{
		OpenLeaderboard();
		Transform cam = Find("Main Camera").transform;
		// Dragging past the top clamps the camera at -20, and dragging past the end clamps it at
		// -73.
		Do("drag -200", "wait 2");
		Assert.Equal(-20f, cam.position.y, 2);
		Do("drag 400", "wait 4");
		Assert.Equal(-73f, cam.position.y, 2);
		// At the bottom rank 20 shows and rank 1 does not, and the reverse holds back at the top,
		// so rows are reused at both edges.
		List<string> shown = Show();
		Assert.Contains("text Rank_Text: 20", shown);
		Assert.DoesNotContain("text Rank_Text: 1", shown);
		Do("drag -400", "wait 4");
		Assert.Equal(-20f, cam.position.y, 2);
		shown = Show();
		Assert.Contains("text Rank_Text: 1", shown);
		Assert.DoesNotContain("text Rank_Text: 20", shown);
		Assert.DoesNotContain("Error:", Log);
	}

	[Fact]
	public void Ranking_WithTheGraphDown_StillOpensTheLeaderboard()
	{
		Launch("game", "1:Ann");
		PlayToGameOver();
		Do("tap Facebook", "wait 2");
		// The ranking is opened offline and level 1 must still load without an error.
		Offline(() => Do("tap Ranking", "wait 2"));
		Assert.DoesNotContain("Error:", Log);
		Assert.Equal(1, Host.LoadedLevel);
	}

	[Fact]
	public void LeaderboardRow_PastTheEnd_IsLeftUnfilled()
	{
		OpenLeaderboard();
		// Moving TopChecker to local y 30 lets rows reach past the last player. Scrolling to the
		// end must still show rank 20 and log no error.
		Find("Main Camera/TopChecker").transform.localPosition = new Vector3(0, 30, 50);
		Do("drag 400", "wait 4");
		Assert.Contains("text Rank_Text: 20", Show());
		Assert.DoesNotContain("Error:", Log);
	}
}
