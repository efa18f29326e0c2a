/*
 * Registers the device's stored push token with a game server, sending the saved player_id (or 0
 * without one) and a platform value of 0. UpdateTokenID posts only while the NeedUpdateToken pref
 * is 1. The coroutine clears that flag on success; on error it stays 1, so a later call retries.
 */
using UnityEngine;
using System.Collections;

public class PushNotification : MonoBehaviour {
	
	bool tokenSent = false;
	public static PushNotification instance;


	// Use this for initialization
	void Start () {
		// The most recently started component takes over instance and destroys the earlier one's
		// GameObject.
		if(instance != null){
			Destroy(instance.gameObject);
		}
		instance = this;
	}
	
	void FixedUpdate () {
	}

	public void UpdateTokenID()
	{
		// Sends only when the flag is 1. The flag is cleared once the server has taken the token.
		if(PlayerPrefs.GetInt("NeedUpdateToken") == 1)
		{
			Debug.Log("UpdateTokenID");
			SendTokenToServer();
		}
	}

	void SendTokenToServer()
	{
		string URL = "https://203.0.113.10/GameServer/Push/RegisterDevice.ashx";
		WWWForm form = new WWWForm();
		if(PlayerPrefs.HasKey("player_id"))
		{
			form.AddField("fbid",PlayerPrefs.GetString("player_id"));
		}else
		{
			form.AddField("fbid",0);
		}
		form.AddField("token",PlayerPrefs.GetString("Token"));
		form.AddField("platform",0);
		WWW www = new WWW(URL, form);
		StartCoroutine(WaitForPostToken(www));
	}

	IEnumerator WaitForPostToken(WWW www)
	{
		yield return www;
		if (www.error == null || www.error == string.Empty)
		{
			Debug.Log("WWW Send Token Ok!: " + www.data);
			PlayerPrefs.SetInt("NeedUpdateToken",0);
		}else{
			Debug.Log("WWW Send Token Error: " + www.error);
		}
	}
}
