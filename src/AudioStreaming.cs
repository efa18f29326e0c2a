/*
 * Downloads the clip at voiceURL when the object starts and plays it once through the attached
 * AudioSource as soon as it is ready.
 */
using UnityEngine;
using System.Collections;

public class AudioStreaming : MonoBehaviour {

	public AudioSource audio;
	WWW www;
	private string url = "http://www.virginmegastore.me/Library/Music/CD_001214/Tracks/Track1.mp3";
	private string sound1 = "http://download.wavetlan.com/SVV/Media/HTTP/WAV/Media-Convert/Media-Convert_test7_PCM_Stereo_VBR_16SS_22050Hz.wav";
	private string sound2 = "http://download.wavetlan.com/SVV/Media/HTTP/WAV/NeroSoundTrax/NeroSoundTrax_test8_PCM_Mono_VBR_16SS_48000Hz.wav";
	private string sound3 = "http://download.wavetlan.com/SVV/Media/HTTP/sample14.wav";
	private string sound4 = "http://download.wavetlan.com/SVV/Media/HTTP/OtherWAV2.wav";
	private float time;
	public GUIStyle textStyle;
	
	private bool playOnce;
	public string voiceURL = string.Empty;
	
	// Use this for initialization
	void Start () {
		// StartCoroutine runs WaitForAudioClip only up to its first yield on the download, so
		// audio is assigned below before the coroutine writes audio.clip.
		www = new WWW (voiceURL);
		StartCoroutine(WaitForAudioClip());
		audio = GetComponent<AudioSource> ();
		// A panLevel of 0 plays the clip as 2D sound, regardless of the listener's position.
		audio.panLevel = 0;
		
	}
	
	// Update is called once per frame
	void Update () {
		// playOnce lets this fire only once, so the clip is not restarted after it ends.
		if(audio.clip != null && audio.isPlaying==false && 
		   audio.clip.isReadyToPlay==true && playOnce==false)
		{
			playOnce = true;
			audio.Play();
			Debug.Log("playing music");
		}
		
		time+=Time.deltaTime;
	}
	
	/// <summary>
	/// Started by Start; assigns audio.clip once the download is done, and Update then plays it.
	/// </summary>
	public IEnumerator WaitForAudioClip()
	{
		yield return www;
		audio.clip = www.audioClip;
	}

	void OnGUI()
	{
		GUI.Label(new Rect(10,10,100,100),"hello",textStyle);
	}
}
