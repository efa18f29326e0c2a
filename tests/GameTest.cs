// Test helper: runs the game in this process through the host example's scenes and input lines,
// against the stand-in server on a free port, with settings pointed at a temporary folder.
using System.Net;
using System.Net.Sockets;
using UnityEngine;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public abstract class GameTest : IDisposable
{
	static readonly StandInServer server = StartServer();
	protected readonly string dir = Directory.CreateTempSubdirectory("game").FullName;
	readonly StringWriter log = new StringWriter();
	readonly TextWriter console = Console.Out;

	static StandInServer StartServer()
	{
		var probe = new TcpListener(IPAddress.Loopback, 0);
		probe.Start();
		int port = ((IPEndPoint)probe.LocalEndpoint).Port;
		probe.Stop();
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:" + port);
		return StandInServer.Start(port);
	}

	protected GameTest()
	{
		Server.Voices.Clear();
		Server.Scores.Clear();
		Server.Users.Clear();
		Server.Devices.Clear();
		Environment.SetEnvironmentVariable("GAME_PERSISTENT", dir);
		Environment.SetEnvironmentVariable("FB_USER", null);
		Environment.SetEnvironmentVariable("MIC_WAV", Wav("mic.wav", 3, 0.5f));
		Console.SetOut(log);
	}

	protected StandInServer Server { get { return server; } }
	protected string Log { get { return log.ToString(); } }

	// A mono 16-bit WAV of a tone, written into the test's folder.
	protected string Wav(string name, float seconds, float level)
	{
		string path = Path.Combine(dir, name);
		using (var w = new BinaryWriter(File.Create(path)))
		{
			int n = (int)(seconds * 8000);
			w.Write("RIFF"u8.ToArray()); w.Write(36 + n * 2); w.Write("WAVEfmt "u8.ToArray());
			w.Write(16); w.Write((short)1); w.Write((short)1); w.Write(8000); w.Write(16000); w.Write((short)2); w.Write((short)16);
			w.Write("data"u8.ToArray()); w.Write(n * 2);
			for (int i = 0; i < n; i++) w.Write((short)(Math.Sin(i * 0.1) * level * short.MaxValue));
		}
		return path;
	}

	// A new launch of the game (or of a tool scene), as the user FB_USER when given.
	protected void Launch(string scene = "game", string fbUser = null)
	{
		Environment.SetEnvironmentVariable("FB_USER", fbUser);
		GameFacebook.audioList.Clear();
		UnityEngine.Random.seed = 1;
		Driver.Start(scene);
	}

	// Logged in as Ann with a score and a voice, the leaderboard scene is opened from the game-over screen.
	protected void OpenLeaderboard()
	{
		Server.Voices["1"] = File.ReadAllBytes(Wav("ann.wav", 1, 0.3f));
		Launch("game", "1:Ann");
		PlayToGameOver();
		Do("tap Facebook", "wait 2", "tap Ranking", "wait 2");
	}

	// A returning player with these coins and only the first avatar.
	protected static void Coins(int coins)
	{
		PlayerPrefs.SetInt("ingame_coin", coins);
		PlayerPrefs.SetInt("currentAvatar", 0);
		PlayerPrefsX.SetStringArray("unlockedAvatarString", new[] { "Chicken Parent 05" });
	}

	protected List<string> Do(params string[] lines)
	{
		var shown = new List<string>();
		foreach (string line in lines) shown = Driver.Do(line);
		return shown;
	}

	// Runs the action with every request sent to a closed port, as with no network.
	protected static void Offline(Action action)
	{
		string server = Environment.GetEnvironmentVariable("GAME_SERVER");
		Environment.SetEnvironmentVariable("GAME_SERVER", "http://127.0.0.1:1");
		try { action(); }
		finally { Environment.SetEnvironmentVariable("GAME_SERVER", server); }
	}

	protected List<string> Show() { return Host.Show(); }
	protected static GameObject Find(string path) { return Host.Find(path); }
	protected static T Get<T>(string path) where T : Component { return Host.Find(path).GetComponent<T>(); }

	// Title screen to a crash with one point, and the game-over screen with its coins.
	protected void PlayToGameOver()
	{
		Do("wait 1", "tap 540,700", "wait 2");
		for (int i = 0; i < 3; i++) Do("tap 540,700", "wait 0.3");
		Do("tilt 0.7");
		for (int i = 0; i < 3; i++) Do("tap 540,700", "wait 0.3");
		Do("tilt 0", "wait 4");
	}

	public void Dispose()
	{
		Host.Reset();
		Console.SetOut(console);
		Directory.Delete(dir, true);
	}
}
