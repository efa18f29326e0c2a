/*
 * Records up to four seconds from the default microphone into the attached AudioSource, saves the
 * take as a WAV file and uploads it in a form post. StartRecording begins capture, and FixedUpdate
 * calls StopRecording once the timer reaches maxTime. StopRecording writes the file that
 * SubmitAudio then reads back from the same path. A separate coroutine can fetch an MPEG clip from
 * a WWW request and play it through the same source.
 */
using UnityEngine;
using System.Collections;

/// <summary>
/// Attach to an AudioSource Component AND the button handling the action.
/// </summary>
[RequireComponent(typeof(AudioSource))]
public class AudioRecorder : MonoBehaviour
{   
    private bool micConnected = false;
    //record device details
    private AudioClip audioClip = default(AudioClip);
    private int minFreq, maxFreq;
    /// <summary>
    /// Clip length in seconds passed to Microphone.Start, and also the auto-stop threshold in
    /// FixedUpdate.
    /// </summary>
    private int maxTime = 4;    
    private float recordTimer = 0f;
    private AudioSource goAudioSource;
    // inital setup
    void Start()
    {   
        goAudioSource = GetComponent<AudioSource>();
        // check for microphone
        if(Microphone.devices.Length <= 0)
        {
            Debug.LogWarning("Microphone not connected!");
        }
        else //if record device is connected,
        {   
            micConnected = true;
            // When both values come back 0, maxFreq is set to 44100 so Microphone.Start still gets
            // a usable rate; minFreq is not read afterwards.
            Microphone.GetDeviceCaps(null, out minFreq, out maxFreq);//Gets the frequency capabilities of a device.Get the min and max frequencies of the device
            if (minFreq == 0 && maxFreq == 0) 
            {   //These 2 lines added cause editor gives min/max values as 0
                maxFreq = 44100;
            }
            // Playback on this source runs at 1.4 times speed, which also raises the pitch of
            // replayed recordings.
            goAudioSource.pitch = 1.4f;
        }
    }
    public void StartRecording()
    {
        if (!Microphone.IsRecording(null))
        {
            Debug.Log("StartRecording");
            goAudioSource.clip = Microphone.Start(null, true, maxTime, maxFreq);//Start recording and store the audio captured from the microphone at the AudioClip in the AudioSource

            // Resetting here gives each new recording the full maxTime before FixedUpdate stops
            // it.
            recordTimer = 0f;
        }
    }
    public void StopRecording(bool saveFile=true)
    {
        if (Microphone.IsRecording(null))
        {
            Debug.Log("StopRecording");
            Microphone.End(null);
            // Passing false ends capture without writing or uploading, while the clip stays on the
            // AudioSource for ReplaySound.
            if (saveFile)
            {
                GuiTextDebug.debug("Start save : "+Application.persistentDataPath);
                string filepath = Application.persistentDataPath;
                // Every save overwrites the same myfile.wav, which SubmitAudio reads straight back
                // from disk.
                SavWav.Save(filepath + "/myfile.wav", goAudioSource.clip);
                GuiTextDebug.debug("End save");
                
                SubmitAudio();
            }

        }
    }
    public void ReplaySound()
    {
        goAudioSource.Play();
    }
    void GetAudio()
    {
        Debug.Log("AUDIORECORDER.CS ERROR");
    }
    void FixedUpdate()
    {   
        // check if the microphone is recording
        if ( Microphone.IsRecording(null) ) 
        {
            // Inside FixedUpdate, Time.deltaTime returns the fixed timestep, so the timer counts
            // seconds; with maxTime 4 the take is stopped and saved after about four seconds.
            if (recordTimer >= maxTime)
            {
                recordTimer = 0.0f;
                StopRecording();    
            }
            recordTimer += Time.deltaTime;
        }
    
    }
    
    
    //WEB SUBMISSION
    private IEnumerator WaitForGetAudioRequest( WWW www )
    {
  yield return www;
        if(www.error == null || www.error == string.Empty)
        {
            Debug.Log("WWW Get Audio Ok!: " + www.data);
            // Decodes the response as a 3D, non-streamed MPEG clip and plays it at once.
            audioClip = www.GetAudioClip(true, false, AudioType.MPEG);

            goAudioSource.clip = audioClip;
            goAudioSource.Play();
        }
        else
        {
            Debug.Log("WWW Get Audio Error: " + www.error);
        }
    }
    
    private void SubmitAudio()
    {
        string dataUrl = "https://203.0.113.10/Pocok/Submission/AudioSubmission.ashx";
        string filepath = Application.persistentDataPath;
        // Depends on StopRecording having written this file first; ReadAllBytes throws if the file
        // is missing.
        byte[] soundBytes = System.IO.File.ReadAllBytes(filepath + "/myfile.wav");
        
		string guid = "Android_"+SystemInfo.deviceUniqueIdentifier;
        WWWForm form = new WWWForm();
        Debug.Log("SubmitAudio : "+PlayerPrefs.GetString("player_name"));
		// With an active login, the stored player name and id are sent and the audio part is named
		// after the player; otherwise placeholder values and the device-based id are used.
		if(GameFacebook.instance != null && GameFacebook.instance.loggedIn)
		{
	        form.AddField( "name", PlayerPrefs.GetString("player_name"));
			form.AddField( "fbid", PlayerPrefs.GetString("player_id"));
			form.AddBinaryData( PlayerPrefs.GetString("player_name"), soundBytes);
		}else{
	        form.AddField( "name", "No Name");
			form.AddField( "fbid", guid);
	        form.AddBinaryData( "No Name", soundBytes);
		}
        
        WWW www = new WWW(dataUrl, form);
        StartCoroutine(WaitForSubmitAudioRequest(www));

    }
    
    private IEnumerator WaitForSubmitAudioRequest(WWW www)
    {
        yield return www;
        if(www.error == null || www.error == string.Empty)
        {
            Debug.Log("WWW Submit Audio Ok!: " + www.data);
        }
        else
        {
            Debug.Log("WWW Submit Audio Error: " + www.error);
        }    
    }
}
