using UnityEngine;

public class UploadAudioToServer : MonoBehaviour 
{
    public AudioClip ac;
	// Use this for initialization
	void Start () 
    {
        AudioClip obj = Resources.Load("myfile") as AudioClip;
        // This relies on an AudioSource on the same object.
        audio.clip = obj;
        audio.Play();

        byte[] audioBytes = System.IO.File.ReadAllBytes(Application.dataPath + "/All_Voice/friendsVoice.wav");
        Debug.Log("lenght : " + audioBytes.Length);
        // ToString on a byte array logs its type name, not its contents.
        Debug.Log("bytes : " + audioBytes.ToString());
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
