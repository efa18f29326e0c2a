/*
 * Draws a column of test buttons, each making one GameFacebook call: log in, fetch the
 * leaderboard, save a score, read the player's score, invite a friend or log out. Start calls
 * GameFacebook.GetGameFacebook before the buttons are drawn, and every button handler then goes
 * through GameFacebook.instance.
 */
using UnityEngine;

public class MyFacebookManager : MonoBehaviour {
	
	
	// Use this for initialization
	void Start () {
		GameFacebook.GetGameFacebook();	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	void OnGUI()
	{
		if(GUI.Button(new Rect(10,10,200,50),"LogIn"))
		{
			GameFacebook.instance.Login();	
		}
		if(GUI.Button(new Rect(10,70,200,50),"Get LeaderBoard"))
		{
			GameFacebook.instance.GetLeaderBoard(null);	
		}
		if(GUI.Button(new Rect(10,140,200,50),"Save Score"))
		{
			// Saves the constant 110, not a score from play.
			GameFacebook.instance.SaveScore(110);	
		}
		if(GUI.Button(new Rect(10,210,200,50),"Get Score"))
		{
			GameFacebook.instance.GetMyScore();	
		}
		if(GUI.Button(new Rect(10,280,200,50),"invite friend"))
		{
			GameFacebook.instance.InvitePlayer();
		}
		if(GUI.Button(new Rect(10,350,200,50),"Log out"))
		{
			GameFacebook.instance.Logout();	
		}
	}
}
