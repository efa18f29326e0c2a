// One short test for each job of the game (design.md, "The jobs"), run from the host example.
using UnityEngine;
using Xunit;

public class JobTests : GameTest
{
	/// <summary>
	/// The title screen is checked one second after launch; the background texture may be any of
	/// the three named variants, so a randomly chosen background still passes.
	/// </summary>
	[Fact]
	public void Job01_TitleScreen()
	{
		Launch();
		List<string> shown = Do("wait 1", "show");
		Assert.Contains("sound MusicNormal: music normal", shown);
		Assert.Contains("sound ChickenAudio: chicken loop", shown);
		Assert.Contains(Get<PlayerBehaviour>("Player").background_Material.mainTexture.name, new[] { "blue", "dark", "grey" });
		Assert.NotNull(Find("GameFacebook"));
		// The session start is read from Log rather than from show, because it is a log line and
		// not a visible object.
		Assert.Contains("[Flurry] start session", Log);
	}

	[Fact]
	public void Job02_StartRun()
	{
		Launch();
		float cameraY = Find("Main Camera").transform.position.y;
		// The tap at 540,700 starts the run. Two seconds later the score must read 0 and the
		// player collider must be on.
		List<string> shown = Do("wait 1", "tap 540,700", "wait 2", "show");
		Assert.Contains("text Score: 0", shown);
		Assert.True(Find("Player").GetComponent<Collider>().enabled);
		Assert.True(Find("Player/CharacterParent/Chicken Parent 05(Clone)/flying").activeSelf);
		// Matches a branch decoration named normal whose grandparent's name begins with Branch.
		// The ?. and == true make an object without a grandparent count as no match instead of
		// throwing.
		Assert.Contains(Host.Objects, g => g.name == "normal" && g.transform.parent.parent?.name.StartsWith("Branch") == true && g.GetComponent<Animation>().IsPlaying("loop 01"));
		Do("wait 2");
		// cameraY was taken before the tap, so the camera must have risen during the four seconds
		// of play.
		Assert.True(Find("Main Camera").transform.position.y > cameraY);
	}

	[Fact]
	public void Job03_Fly()
	{
		Launch();
		Do("wait 1", "tap 540,700", "wait 2");
		Transform player = Find("Player").transform;
		float y = player.position.y;
		// One tap must lift the player more than 2 units within 0.2 seconds.
		Do("tap 540,700", "wait 0.2");
		Assert.True(player.position.y > y + 2);
		// A tilt of 0.5 must carry the player left past x = -1, so positive tilt moves the player
		// toward negative x.
		Do("tilt 0.5", "wait 0.5");
		Assert.True(player.position.x < -1);
		// y is read again after the tilt, so the next check covers only the second with no taps,
		// during which the player must fall.
		y = player.position.y;
		Do("wait 1");
		Assert.True(player.position.y < y);
	}

	[Fact]
	public void Job04_Score()
	{
		Launch();
		// Three taps 0.3 seconds apart keep the player climbing. The fourth tap comes in the next
		// call, whose show must report score 1, the first obstacle's sound and its Picture
		// animation.
		Do("wait 1", "tap 540,700", "wait 2", "tap 540,700", "wait 0.3", "tap 540,700", "wait 0.3");
		List<string> shown = Do("tap 540,700", "wait 0.3", "show");
		Assert.Contains("text Score: 1", shown);
		Assert.Contains("sound Obstacle 0: cow_moo", shown);
		Assert.Contains(Find("Obstacle 0").transform.GetComponentsInChildren<Animation>(), a => a.name == "Picture" && a.IsPlaying("Take 001"));
		// top is the highest obstacle before four direct AddScore calls. After them some obstacle
		// must sit above top.
		float top = Host.Objects.Where(g => g.name.StartsWith("Obstacle ")).Max(g => g.transform.position.y);
		for (int i = 0; i < 4; i++) PlayerBehaviour.instance.AddScore();
		Assert.True(Host.Objects.Where(g => g.name.StartsWith("Obstacle ")).Max(g => g.transform.position.y) > top);
	}

	[Fact]
	public void Job05_GameOver()
	{
		Launch();
		// PlayToGameOver ends this run with a score of 1, so the event, the best text and the
		// saved player_score all read 1.
		PlayToGameOver();
		List<string> shown = Show();
		Assert.Contains("[Flurry] event GameOver Score=1", Log);
		Assert.Contains("text GameOver_Best: 1", shown);
		Assert.Contains("sound MusicGameOver: music game over", shown);
		Assert.Equal(1, PlayerPrefs.GetInt("player_score"));
		Assert.Contains("[Ads] show", Log);
	}

	[Fact]
	public void Job06_Coins()
	{
		// Starting from 40 coins, one run to game over must leave 41 both on screen and in player
		// prefs, which means the run earns one coin.
		Coins(40);
		Launch();
		PlayToGameOver();
		Assert.Contains("text Coin_Text: 41", Show());
		Assert.Equal(41, PlayerPrefs.GetInt("ingame_coin"));
	}

	[Fact]
	public void Job07_Avatars()
	{
		Coins(600);
		Launch();
		// Opens the avatar screen and steps one avatar to the right. The treasure box must be
		// present before buying.
		Do("wait 1", "tap Avatar_Button", "wait 1", "tap Avatar_Button_Right", "wait 1");
		Assert.NotNull(Find("Treasure Box(Clone)"));
		Do("tap Avatar_Button_Buy", "wait 1.5", "tap Avatar_Button_Done", "wait 1");
		// 600 coins minus the 500 price leaves 100. currentAvatar 1 is the index reached by the
		// single step right.
		Assert.Equal(100, PlayerPrefs.GetInt("ingame_coin"));
		Assert.Equal(1, PlayerPrefs.GetInt("currentAvatar"));
		// Index 1 of the unlocked list is the avatar just bought. Its name is read before
		// relaunching so the clone can be found by path afterwards.
		string bought = PlayerPrefsX.GetStringArray("unlockedAvatarString")[1];
		// The relaunch checks that the purchase survives a restart: the bought avatar is worn, and
		// two avatars are unlocked, the starting one and the new one.
		Launch();
		Do("wait 1");
		Assert.NotNull(Find("Player/CharacterParent/" + bought + "(Clone)"));
		Assert.Equal(2, AvatarController.instance.GetUnlockedAvatar().Count);
	}

	[Fact]
	public void Job08_Scenery()
	{
		Launch();
		Do("wait 1");
		int clouds = Host.Objects.Count(g => g.name.StartsWith("Cloud "));
		int branches = Host.Objects.Count(g => g.name.StartsWith("Blur Branch "));
		// Gathers the Take 001 time of every tree and leaf animation. Exactly four distinct times
		// must appear, so these animations do not all start in step.
		float[] times = Host.Objects.Where(g => g.name.StartsWith("Tree ") || g.name.StartsWith("Leaf ")).Select(g => g.GetComponent<Animation>()["Take 001"].time).ToArray();
		Assert.Equal(4, times.Distinct().Count());
		Do("tap 540,700", "wait 2");
		// The counts were taken at rest. Eight timed taps climb high enough that more clouds and
		// blur branches must then exist.
		for (int i = 0; i < 8; i++) Do("tap 540,700", "wait 0.3");
		Assert.True(Host.Objects.Count(g => g.name.StartsWith("Cloud ")) > clouds);
		Assert.True(Host.Objects.Count(g => g.name.StartsWith("Blur Branch ")) > branches);
	}

	[Fact]
	public void Job09_RecordVoice()
	{
		Launch();
		PlayToGameOver();
		// A two-second hold on Record must save myfile.wav under dir and send the same bytes to
		// the server, keyed by Android_ plus the device id.
		Do("hold Record 2", "wait 1");
		byte[] saved = File.ReadAllBytes(Path.Combine(dir, "myfile.wav"));
		Assert.Equal(saved, Server.Voices["Android_" + SystemInfo.deviceUniqueIdentifier]);
		// Skipping 44 bytes passes over the standard WAV header, so the file must hold at least
		// one nonzero sample and not just a header.
		Assert.Contains(saved.Skip(44), b => b != 0);
		Assert.Contains("sound Recorder: Microphone", Do("tap Replay_Sound", "show"));
	}

	[Fact]
	public void Job10_FirstPlayHints()
	{
		Launch();
		PlayToGameOver();
		// On a first game over the hint dialogs appear in turn: the first at once, the second
		// after recording and the third after replaying. Skipping stores firstPlay 1, so after a
		// relaunch the first dialog no longer shows.
		Assert.True(Find("GameOverUI/Dialog 1").activeSelf);
		Do("hold Record 2", "wait 1");
		Assert.NotNull(Find("GameOverUI/Dialog 2"));
		Do("tap Replay_Sound", "wait 4");
		Assert.NotNull(Find("GameOverUI/Dialog 3"));
		Do("tap Facebook_Skip", "wait 1");
		Assert.Null(Find("Facebook_Skip"));
		Assert.Equal(1, PlayerPrefs.GetInt("firstPlay"));
		Launch();
		PlayToGameOver();
		Assert.Null(Find("GameOverUI/Dialog 1"));
	}

	[Fact]
	public void Job11_FacebookLogin()
	{
		// The second argument pairs an account id with a name. Id 1 is the key later checked in
		// the server scores and devices.
		Launch("game", "1:Ann");
		PlayToGameOver();
		Do("tap Facebook", "wait 2");
		Assert.NotNull(Find("GameOverUI/Ranking"));
		Assert.Equal("Ann", PlayerPrefs.GetString("player_name"));
		Assert.Equal(1, Server.Scores["1"]);
		// Logging out and in again must register a device for id 1 with platform "0".
		GameFacebook.instance.Logout();
		GameFacebook.instance.Login();
		Do("wait 1");
		Assert.Contains(Server.Devices, d => d.fbid == "1" && d.platform == "0");
	}

	[Fact]
	public void Job12_Ranking()
	{
		// A second player is seeded with 12, which beats the local score of 1. That player must
		// therefore head the list, with an image loaded, once level 1 is open.
		Server.Scores["7"] = 12;
		Server.Users["7"] = "Cy";
		Launch("game", "1:Ann");
		PlayToGameOver();
		Do("tap Facebook", "wait 2", "tap Ranking", "wait 2");
		Assert.Equal(1, Host.LoadedLevel);
		Assert.Equal("Cy", GameFacebook.instance.GetPlayerDetailList()[0].player_Name);
		Assert.NotNull(GameFacebook.instance.GetPlayerDetailList()[0].player_Img);
	}

	[Fact]
	public void Job13_ReplayAndBackKey()
	{
		Launch();
		PlayToGameOver();
		// Replay returns to the title screen, where Escape must log the quit and ask the host to
		// quit.
		Do("tap Replay", "wait 1");
		Assert.NotNull(Find("Avatar_Button"));
		Do("key Escape");
		Assert.Contains("[JPush] quit", Log);
		Assert.True(Host.QuitRequested);
	}

	[Fact]
	public void Job14_AnonymousVoices()
	{
		Server.Voices["x"] = File.ReadAllBytes(Wav("x.wav", 1, 0.3f));
		Launch();
		Do("wait 7.5");
		// The list size is pinned at two moments, 2 and then 17 one second later, so the list
		// fills in stages rather than all at once.
		Assert.Equal(2, GameFacebook.instance.GetAudioListCount());
		Do("wait 1");
		Assert.Equal(17, GameFacebook.instance.GetAudioListCount());
	}

	[Fact]
	public void Job15_LeaderboardScene()
	{
		OpenLeaderboard();
		Assert.Equal("Ann", Get<TextMesh>("Row 0/Name_Text").text);
		Assert.Equal("1", Get<TextMesh>("Row 0/Rank_Text").text);
		Assert.Equal("base highlight", Find("Row 0/Bar").renderer.material.name);
		// The opened leaderboard holds 20 players, with the local player at rank 1 on the
		// highlight bar.
		Assert.Equal(20, GameFacebook.instance.GetPlayerDetailList().Count);
		Transform cam = Find("Main Camera").transform;
		// After a drag of 100 the camera is below -20 and keeps sliding for the next second, so a
		// drag leaves momentum.
		Do("drag 100");
		float afterDrag = cam.position.y;
		Do("wait 1");
		Assert.True(afterDrag < -20 && cam.position.y < afterDrag);
		Do("drag 300", "wait 3");
		Assert.Contains("text Rank_Text: 20", Show());
	}

	[Fact]
	public void Job16_VoiceIcon()
	{
		OpenLeaderboard();
		// Tapping a row's voice area streams that row's audio by fbid. The play icon shows while
		// it plays and is hidden again after just over three seconds.
		Assert.Contains("sound LeaderboardUI: http://203.0.113.10/Brivotro/Submission/AudioRetrieval.ashx?fbid=1", Do("tap Row 0/Voice_Collision", "show"));
		Assert.True(Find("Row 0/Play_Icon").renderer.enabled);
		Do("wait 3.1");
		Assert.False(Find("Row 0/Play_Icon").renderer.enabled);
	}

	[Fact]
	public void Job17_BackAndLogout()
	{
		OpenLeaderboard();
		Assert.Contains("text Best_Score: 1", Show());
		bool bounced = false;
		// Polls up to 45 times at 0.1 seconds, about 4.5 seconds in all, for the logout bounce,
		// and stops as soon as it plays.
		for (int i = 0; i < 45 && !bounced; i++)
		{
			Do("wait 0.1");
			bounced = Find("logout").animation.isPlaying;
		}
		Assert.True(bounced);
		Do("tap logout", "wait 0.5");
		Assert.False(GameFacebook.instance.loggedIn);
		Assert.Null(Find("logout"));
		// Escape on the leaderboard must return to level 0, the title screen.
		Do("key Escape", "wait 0.5");
		Assert.Equal(0, Host.LoadedLevel);
		Assert.NotNull(Find("Avatar_Button"));
	}

	[Fact]
	public void Job18_FacebookPanel()
	{
		Launch("facebook", "3:Dee");
		// The panel is driven by clicking labelled controls. Posting to the wall logs in first,
		// and asking for permissions must open the stream.publish dialog.
		Do("click Post score to wall", "wait 1");
		Assert.True(GameFacebook.instance.loggedIn);
		GameFacebook.instance.RequestPermissions();
		Do("wait 1");
		Assert.Contains("[Facebook] dialog stream.publish", Log);
		Do("click Save Score", "wait 1", "click invite friend", "click Get LeaderBoard", "wait 1");
		// Save Score must post 110 under id 3.
		Assert.Equal(110, Server.Scores["3"]);
		Assert.Contains("[Facebook] dialog apprequests", Log);
		Do("click Log out");
		Assert.False(GameFacebook.instance.loggedIn);
	}

	[Fact]
	public void Job19_JsonReader()
	{
		Server.Scores["1"] = 5;
		Server.Users["1"] = "Ann";
		Launch("json");
		Do("wait 0.1", "click Read leaderboard", "wait 0.1");
		Assert.Contains("version : 1.0", Log);
		Assert.Contains("data : third", Log);
		Assert.Contains("name : Ann", Log);
	}

	[Fact]
	public void Job20_AudioStreaming()
	{
		Server.Voices["1"] = File.ReadAllBytes(Wav("v.wav", 2, 0.3f));
		Launch("stream");
		Assert.Contains("sound AudioStreaming: http://203.0.113.10/Brivotro/Submission/AudioRetrieval.ashx", Do("wait 0.5", "show"));
	}

	[Fact]
	public void Job21_VoiceFile()
	{
		Launch("voicefile");
		List<string> shown = Do("wait 0.1", "show");
		Assert.Contains("All_Voice/friendsVoice.wav", Log);
		// The spelling lenght must match the log line exactly as it is written.
		Assert.Contains("lenght : 16044", Log);
		Assert.Contains("sound VoiceFile: myfile", shown);
	}
}
