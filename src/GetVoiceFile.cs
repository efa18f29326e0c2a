using UnityEngine;
using System.IO;

public class GetVoiceFile : MonoBehaviour {
		
	// Use this for initialization
	void Start () {
		// Logs only files named exactly friendsVoice.wav. A missing All_Voice folder makes
		// GetFiles throw.
		DirectoryInfo dirInfo = new DirectoryInfo(Application.dataPath + "/All_Voice");
		
		FileInfo[] info = dirInfo.GetFiles("friendsVoice.wav");
		
		foreach (FileInfo f in info) {
			Debug.Log("File Info : " + f);
		}
	}
		
	// Update is called once per frame
	void Update () {
		
	}
}
