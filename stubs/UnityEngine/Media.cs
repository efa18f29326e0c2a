// Stand-in for the Unity engine: animations with events, sound, microphone, and what is drawn
// (renderers, materials, textures, text, the camera). Nothing is rendered; the host's `show` lists
// visible texts and playing sounds.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;

namespace UnityEngine
{
	public enum PlayMode { StopSameLayer = 0, StopAll = 4 }
	public enum AudioType { UNKNOWN = 0, MPEG = 13, WAV = 20 }

	public class AnimationState
	{
		public string name;
		public float length;
		public float time;
		public float speed = 1;
		public bool loop;
		internal bool playing;
		internal readonly List<(float time, string function)> events = new List<(float, string)>();

		internal AnimationState Copy()
		{
			var s = new AnimationState { name = name, length = length, speed = speed, loop = loop, time = time, playing = playing };
			s.events.AddRange(events);
			return s;
		}

		// Moves the clip on by dt and fires the events it passes; speed below 0 runs back to 0.
		internal void Advance(float dt, GameObject go)
		{
			float from = time, to = time + dt * speed;
			bool end = speed >= 0 ? to >= length : to <= 0;
			if (end && loop && length > 0) to = speed >= 0 ? to % length : length + to % length;
			else if (end) to = speed >= 0 ? length : 0;
			time = to;
			foreach (var e in events.ToList())
			{
				bool hit = speed >= 0 ? (e.time > from || (from == 0 && e.time == 0)) && e.time <= (end && loop ? length : to)
					: e.time < from && e.time >= to;
				if (hit) Engine.SendMessage(go, e.function);
			}
			if (end && !loop) { playing = false; time = 0; }
		}
	}

	public class Animation : Behaviour
	{
		readonly Dictionary<string, AnimationState> states = new Dictionary<string, AnimationState>();
		string defaultClip;
		public bool playAutomatically;

		// Host side: a clip as Unity's scene held it, with its length and its events.
		public AnimationState AddClip(string name, float length, bool loop = false, params (float time, string function)[] events)
		{
			var s = new AnimationState { name = name, length = length, loop = loop };
			s.events.AddRange(events);
			states[name] = s;
			// The default clip is the first one added. Unity's Play() with no name plays the clip
			// set as Animation.clip instead.
			if (defaultClip == null) defaultClip = name;
			return s;
		}

		public AnimationState this[string name] { get { return states.TryGetValue(name, out AnimationState s) ? s : null; } }
		public bool isPlaying { get { return states.Values.Any(s => s.playing); } }
		public bool IsPlaying(string name) { return this[name] != null && this[name].playing; }
		public bool Play() { return defaultClip != null && Play(defaultClip); }
		/// <summary>
		/// The mode is ignored, so every other clip is stopped and rewound, as with StopAll. In
		/// Unity, StopSameLayer stops only the clips on the same layer.
		/// </summary>
		public bool Play(string name, PlayMode mode) { return Play(name); }
		public bool Play(string name)
		{
			if (!states.TryGetValue(name, out AnimationState s)) { Debug.Log("[engine] no animation clip " + name + " on " + gameObject.name); return false; }
			foreach (AnimationState other in states.Values) if (other != s) { other.playing = false; other.time = 0; }
			if (!s.playing && s.speed < 0 && s.time <= 0) s.time = s.length;
			s.playing = true;
			return true;
		}
		public void Stop() { foreach (AnimationState s in states.Values) { s.playing = false; s.time = 0; } }

		internal void Advance(float dt) { foreach (AnimationState s in states.Values.ToList()) if (s.playing) s.Advance(dt, gameObject); }
		internal override void OnEngineEnable() { if (playAutomatically && !isPlaying) Play(); }
		internal override void CopyFrom(Component src)
		{
			base.CopyFrom(src);
			var a = (Animation)src;
			foreach (var pair in a.states) states[pair.Key] = pair.Value.Copy();
			defaultClip = a.defaultClip;
			playAutomatically = a.playAutomatically;
		}
	}

	// Enabling the Animator plays its one clip, with its events, as an Animation would.
	public class Animator : Behaviour
	{
		public AnimationState clip;
		public void SetClip(float length, params (float time, string function)[] events)
		{
			clip = new AnimationState { name = "Animator", length = length };
			clip.events.AddRange(events);
		}
		internal override void OnEngineEnable() { if (clip != null) { clip.time = 0; clip.playing = true; } }
		internal void Advance(float dt) { if (clip != null && clip.playing) clip.Advance(dt, gameObject); }
		internal override void CopyFrom(Component src) { base.CopyFrom(src); clip = ((Animator)src).clip?.Copy(); }
	}

	public class AudioClip : Object
	{
		internal float[] data = new float[0];
		public int frequency { get; internal set; } = 44100;
		public int channels { get; internal set; } = 1;
		public int samples { get { return data.Length / Math.Max(1, channels); } }
		public float length { get { return frequency == 0 ? 0 : (float)samples / frequency; } }
		public bool isReadyToPlay { get; internal set; } = true;

		public bool GetData(float[] buffer, int offsetSamples)
		{
			Array.Copy(data, offsetSamples * channels, buffer, 0, Math.Min(buffer.Length, data.Length - offsetSamples * channels));
			return true;
		}
		public static AudioClip Create(string name, int lengthSamples, int channels, int frequency, bool threeD, bool stream)
		{
			return new AudioClip { name = name, channels = channels, frequency = frequency, data = new float[lengthSamples * channels] };
		}

		// Reads a PCM WAV (8 or 16 bit); anything else gives a clip that is not ready to play.
		internal static AudioClip FromWav(byte[] bytes, string name)
		{
			var clip = new AudioClip { name = name, isReadyToPlay = false };
			if (bytes == null || bytes.Length < 12 || System.Text.Encoding.ASCII.GetString(bytes, 0, 4) != "RIFF") return clip;
			int pos = 12, bits = 16;
			while (pos + 8 <= bytes.Length)
			{
				string id = System.Text.Encoding.ASCII.GetString(bytes, pos, 4);
				int size = BitConverter.ToInt32(bytes, pos + 4);
				int body = pos + 8;
				if (id == "fmt ")
				{
					clip.channels = BitConverter.ToInt16(bytes, body + 2);
					clip.frequency = BitConverter.ToInt32(bytes, body + 4);
					bits = BitConverter.ToInt16(bytes, body + 14);
				}
				else if (id == "data")
				{
					size = Math.Min(size, bytes.Length - body);
					int step = bits / 8;
					clip.data = new float[size / step];
					for (int i = 0; i < clip.data.Length; i++)
						clip.data[i] = bits == 8 ? (bytes[body + i] - 128) / 128f : BitConverter.ToInt16(bytes, body + i * 2) / 32768f;
					clip.isReadyToPlay = true;
					return clip;
				}
				pos = body + size + (size & 1);
			}
			return clip;
		}
	}

	public class AudioSource : Behaviour
	{
		public AudioClip clip;
		public float pitch = 1, volume = 1, panLevel = 1;
		public bool mute, loop;
		AudioClip playingClip;
		float playEnd;
		readonly List<(AudioClip clip, float end)> oneShots = new List<(AudioClip, float)>();

		static float Duration(AudioClip c, float pitch) { return c.length / Math.Max(0.01f, Math.Abs(pitch)); }
		public bool isPlaying { get { return playingClip != null && (loop || Time.time < playEnd); } }
		public void Play()
		{
			if (clip == null) return;
			playingClip = clip;
			playEnd = Time.time + Duration(clip, pitch);
		}
		public void Stop() { playingClip = null; }
		public void PlayOneShot(AudioClip c)
		{
			if (c != null) oneShots.Add((c, Time.time + Duration(c, pitch)));
		}
		// The clips heard now from this source.
		internal IEnumerable<string> Playing()
		{
			if (mute || volume <= 0) yield break;
			if (isPlaying) yield return playingClip.name;
			foreach (var s in oneShots) if (Time.time < s.end) yield return s.clip.name;
		}
		internal override void CopyFrom(Component src)
		{
			base.CopyFrom(src);
			var a = (AudioSource)src;
			clip = a.clip; pitch = a.pitch; volume = a.volume; panLevel = a.panLevel; mute = a.mute; loop = a.loop;
		}
	}

	// One device when the setting MIC_WAV names a WAV file; recording fills the clip from that file
	// as game time passes.
	public static class Microphone
	{
		static AudioClip recording, source;
		static float startTime;
		static bool looping;
		static int filled;

		static AudioClip Source
		{
			get
			{
				string path = Settings.Get("MIC_WAV");
				if (path == null || !File.Exists(path)) return null;
				return source != null && source.name == path ? source : source = AudioClip.FromWav(File.ReadAllBytes(path), path);
			}
		}
		public static string[] devices { get { return Source == null ? new string[0] : new[] { "Microphone (" + Path.GetFileName(Settings.Get("MIC_WAV")) + ")" }; } }
		public static void GetDeviceCaps(string deviceName, out int minFreq, out int maxFreq)
		{
			minFreq = maxFreq = Source == null ? 0 : Source.frequency;
		}
		public static AudioClip Start(string deviceName, bool loop, int lengthSec, int frequency)
		{
			if (Source == null) return null;
			recording = AudioClip.Create("Microphone", lengthSec * frequency, 1, frequency, false, false);
			startTime = Time.time;
			looping = loop;
			filled = 0;
			return recording;
		}
		public static bool IsRecording(string deviceName) { return recording != null; }
		public static void End(string deviceName) { Tick(); recording = null; }

		internal static void Tick()
		{
			if (recording == null) return;
			AudioClip src = Source;
			int total = recording.data.Length;
			int heard = (int)((Time.time - startTime) * recording.frequency);
			if (!looping && heard >= total) heard = total;
			for (; filled < heard; filled++)
			{
				int srcIndex = (int)((long)filled * src.frequency / recording.frequency) * src.channels;
				recording.data[filled % total] = srcIndex < src.data.Length ? src.data[srcIndex] : 0;
			}
			if (!looping && heard >= total) recording = null;
		}
		internal static void Clear() { recording = null; source = null; }
	}

	public class Texture2D : Object
	{
		public int width, height;
		public Texture2D(int width, int height) { this.width = width; this.height = height; }
	}

	public class Material : Object
	{
		public Texture2D mainTexture;
	}

	public class Renderer : Component
	{
		public bool enabled = true;
		public Material material;
		internal override void CopyFrom(Component src) { enabled = ((Renderer)src).enabled; material = ((Renderer)src).material; }
	}

	public class TextMesh : Component
	{
		public string text = "";
		internal override void CopyFrom(Component src) { text = ((TextMesh)src).text; }
	}

	// The camera looks along +z. One plain mapping: the screen's height covers ViewHeight world units
	// around the camera's position.
	public class Camera : Behaviour
	{
		public const float ViewHeight = 48f;
		public float fieldOfView = 60;
		public static Camera main
		{
			get
			{
				GameObject go = Engine.Objects.FirstOrDefault(g => g.tag == "MainCamera" && g.activeInHierarchy && !g.destroyed && g.GetComponent<Camera>() != null);
				return go == null ? null : go.GetComponent<Camera>();
			}
		}
		static float Unit { get { return ViewHeight / Screen.height; } }
		/// <summary>
		/// fieldOfView and the camera's rotation play no part, and every ray points along +z from a
		/// point on the camera's plane. At 1080×1920, a tap at (540, 960) starts at the camera's
		/// own x and y. Unity's perspective camera starts the ray on the near plane and spreads
		/// rays by the field of view.
		/// </summary>
		public Ray ScreenPointToRay(Vector3 pos)
		{
			Vector3 c = transform.position;
			return new Ray(new Vector3(c.x + (pos.x - Screen.width / 2f) * Unit, c.y + (pos.y - Screen.height / 2f) * Unit, c.z), Vector3.forward);
		}
		public Vector3 WorldToScreenPoint(Vector3 p)
		{
			Vector3 c = transform.position;
			return new Vector3((p.x - c.x) / Unit + Screen.width / 2f, (p.y - c.y) / Unit + Screen.height / 2f, p.z - c.z);
		}
		internal override void CopyFrom(Component src) { base.CopyFrom(src); fieldOfView = ((Camera)src).fieldOfView; }
	}
}
