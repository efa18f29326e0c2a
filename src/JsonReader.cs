/*
 * Loads a JSON text resource at startup and logs chosen fields from it, and parses JSON strings
 * passed to ReadThis to log user names; the first instance to wake becomes the shared static
 * instance.
 */
using UnityEngine;
using SimpleJSON;

public class JsonReader : MonoBehaviour {
	public JSONNode json;
	public TextAsset file;
	public static JsonReader instance;
	private string fileName = "jsonNote";

	public JsonReader()
	{
		
	}

	// Use this for initialization
	void Awake () {
		if(instance == null) {
			instance = this;
		}
	}

	void Start () {
		file = (TextAsset)Resources.Load (fileName, typeof(TextAsset));
		if (file == null) {
			Debug.Log("file not loaded");
		} else {
			Debug.Log("File Exists");
			Debug.Log(file.text);
			JSONNode n = JSON.Parse(file.text);
			Debug.Log("version : "+ n["version"].Value);
			Debug.Log("data : "+ n["data"]["sampleArray"][2]["name"].Value);
		}
	}

	// Update is called once per frame
	void Update () {	
	}

	public void ReadThis(string readThis){
		Debug.Log ("reading this : " + readThis);
		JSONNode json = JSON.Parse (readThis);
		// Reads the user name from the first two entries of the "data" array, so each entry needs
		// a user object holding a name.
		Debug.Log ("name : " + json ["data"] [0]["user"]["name"]);
		Debug.Log ("name : " + json ["data"] [1]["user"]["name"]);
	}
}
