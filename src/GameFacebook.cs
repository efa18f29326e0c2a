/*
 * Wraps the Android Facebook plugin in a persistent object that logs in, tracks the session's
 * permissions, syncs the player's best score between PlayerPrefs and Facebook, and builds a
 * leaderboard list with avatars and per-player audio clips. The session-opened event leads to
 * LoginSuccess, which checks permissions and then requests the player's own score and the app's
 * score list; their callbacks fill PlayerPrefs and playerDetailList. Each leaderboard row starts a
 * LoadAvatar coroutine that chains into LoadAudioClip, which writes the clip back to its row by
 * index and appends it to the static audioList after the bundled default clips. If there is still
 * no session eight seconds after start, placeholder rows with audio are created instead, and a
 * deferred action string lets a wall post wait for login.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;
using System.Security.Cryptography;
using System;
using SimpleJSON;

public class GameFacebook : MonoBehaviour 
{
	// instance
	public static GameFacebook instance;

	private const string FB_APP_ID = "YOUR_FACEBOOK_APP_ID";
	public const string ICON_URL = "http://www.mygamesite.com/fbicon.png"; 
	
	/// <summary>
	/// Possible values of nextAction; the shown code sets only the wall-post value, from
	/// PostScoreToWall, and OnNextAction consumes and clears it.
	/// </summary>
	private const string NEXT_ACTION_NONE = "NextActionNone"; 
	private const string NEXT_ACTION_POST_SCORE = "NextActionPostScore"; 
	private const string NEXT_ACTION_POST_TO_WALL = "NextActionPostToWall"; 
	private const string NEXT_ACTION_POST_REQUEST_PERMISSION = "NextActionRequestPermission"; 

	/// <summary>
	/// One leaderboard row; grabAudioTried counts this row's failed audio downloads and stops
	/// retries at 10.
	/// </summary>
	public class PlayerDetail
	{
		public string player_Name;
		public string player_ID;
		public int player_Score;
		public Texture2D player_Img;
		public AudioClip player_AudioClip;
		public int grabAudioTried;
	}

	/// <summary>
	/// A clip paired with the row's avatar as it was when the clip arrived; the texture is null for
	/// default sounds and placeholder rows.
	/// </summary>
	public class AudioList
	{
		public AudioClip audio;
		public Texture2D texture;
	}
	/// <summary>
	/// Score held while PostScoreToWall waits for a login to complete.
	/// </summary>
	private int tempScore;
	


	private string nextAction = NEXT_ACTION_NONE; 
	public List<Texture2D> userListAvatars;
	public List<string> userListNames;
	public List<double> userListScores;
	
	/// <summary>
	/// Stays -1 until Login, Logout or a score fetch sets it.
	/// </summary>
	public int bestScore {get { return _bestScore; }} 
	public string currentId { get { return _currentId; } }
	public string currentName { get {  return _currentName; } }
	/// <summary>
	/// Asks the plugin each time rather than caching the session state.
	/// </summary>
	public bool loggedIn { get { 
			return FacebookAndroid.isSessionValid(); 
		}
	}
	
	private int _bestScore = -1;
	
	private string _currentId;
	private string _currentName;
	
	/// <summary>
	/// Result of the most recent CheckPermissions call; ReauthSuccess reads it right after
	/// refreshing it.
	/// </summary>
	private bool permissionIsValid = false;
	/// <summary>
	/// Serves both as the minimum number of leaderboard rows and as the maximum length of a shown
	/// player name.
	/// </summary>
	private const int minimun_sound = 15;
	// cached permissions so we have them next time we are checking permissions and no read is done
	private List<object> currentPermissions = null;

	/// <summary>
	/// Row count of the last score response, and a running count of finished avatar loads compared
	/// against it.
	/// </summary>
	private int leaderboardTotal = 0;
	private int leaderboardCount = 0;

	// keep a record of all previously played friends
	private List<PlayerDetail> playerDetailList = new List<PlayerDetail>();
	/// <summary>
	/// Static, so GetGameFacebook can add the default sounds to it before any instance exists.
	/// </summary>
	public static List<AudioList> audioList = new List<AudioList>();

	private bool isConnectedToInternet;

	/// <summary>
	/// Seconds since start, counted only up to 8 so the offline fallback in Update fires once.
	/// </summary>
	float FB_Timer = 0;

	public Material test_mat;

	/// <summary>
	/// Creates the object from a Resources prefab only when no instance exists; the default sounds
	/// are added first because audioList is static.
	/// </summary>
	public static void GetGameFacebook()
	{
		if(instance == null)
		{
			Debug.Log("I need to create a GameFacebook!");
			AddDefaultSound();
			UnityEngine.Object GameFacebookPrefab = Resources.Load("Prefabs/GameFacebookPrefab");
			GameObject newGameFacebook = (GameObject)Instantiate(GameFacebookPrefab, Vector3.zero, Quaternion.identity);
			newGameFacebook.name = "GameFacebook";
		}else
		{
			Debug.Log("Already a GameFacebook existing!");
		}
	}
	
	void Awake()
	{
		Debug.Log("GameFacebook >>> Awake!");
		// Keeps the session handlers and downloaded lists alive across scene loads.
		DontDestroyOnLoad(this);
		if(instance == null)
		{
			instance = this;
		}else
		{
			return;
		}
		
		// listen to all the Facebook events
		FacebookManager.sessionOpenedEvent += LoginSuccess;
		FacebookManager.reauthorizationSucceededEvent += ReauthSuccess;
		
		// Runs only for the first instance, after the event handlers are attached.
		FacebookAndroid.init(true);
		
		if(!this.loggedIn)
		{
		}
		Debug.Log("check got log in or not ");

	}
	
	// Use this for initialization
	void Start () 
	{
	}
		
	// make sure to clean up all handlers
	void OnDisable()
	{
		FacebookManager.sessionOpenedEvent -= LoginSuccess;
		FacebookManager.reauthorizationSucceededEvent -= ReauthSuccess;
	}

	void Update()
	{
		// On the frame the timer first reaches 8 seconds, if there is still no session, 15
		// placeholder rows are appended, each starting an audio download with no player id.
		if (FB_Timer < 8)
		{
			FB_Timer += Time.deltaTime;
			if (FB_Timer >= 8)
			{
				if (!loggedIn)
				{
					Debug.Log("FB no login, start create random voice");
					for(int i = 0; i < minimun_sound; i++)
					{

						PlayerDetail newPlayerDetail = new PlayerDetail();
						newPlayerDetail.player_Name = "No Name";
						newPlayerDetail.player_Score = 0;
						playerDetailList.Add(newPlayerDetail);

						// retrieve Player's audio from server
						string url = "http://203.0.113.10/Brivotro/Submission/AudioRetrieval.ashx";
						newPlayerDetail.player_ID = null;
						
						// Start download
						WWW audioWWW = new WWW(url);
						StartCoroutine(LoadAudioClip(i, audioWWW));
						playerDetailList[i].player_Img = null;
					}

				}
			}
		}
	}
	
	/// <summary>
	/// Handler for the session-opened event. CheckPermissions(true) starts a reauthorization when
	/// something is missing, in which case the score and leaderboard requests wait for
	/// ReauthSuccess instead.
	/// </summary>
	private void LoginSuccess()
	{
		GuiTextDebug.debug(" *** GameFacebook >> LoginSuccess *** ");
		Debug.Log(" *** GameFacebook >> LoginSuccess *** ");

		bool isPermissionOK = CheckPermissions(true);
		
		// if not good then CheckPermissions will kick off a request
		if(isPermissionOK)
		{
			// get score
			GetMyScore();

			// get leader board
			GetLeaderBoard();

			// A pending wall post is not run from this handler; ReauthSuccess runs any pending
			// action.
			if(nextAction != NEXT_ACTION_NONE && nextAction != NEXT_ACTION_POST_TO_WALL){
				OnNextAction();
			}
		}
	}
				
	/// <summary>
	/// CheckPermissions(false) only refreshes permissionIsValid without asking again, so a refused
	/// reauthorization does not lead to another request from here.
	/// </summary>
	private void ReauthSuccess()
	{
		Debug.Log(" *** Facebook >> ReauthSuccess ***  permissionIsValid: " + permissionIsValid);
		
		CheckPermissions(false);
		// we only care about this if it means we're able to publish
		if(permissionIsValid)
		{
			GetMyScore();
			OnNextAction();
		}
	}
	
		
	/// <summary>
	/// Only the wall-post branch does any work; every branch ends by clearing nextAction, so a
	/// deferred action runs at most once.
	/// </summary>
	private void OnNextAction()
	{			
		// related facebook permission should be obtained.
		if(nextAction == NEXT_ACTION_POST_SCORE)
		{
		}else if(nextAction == NEXT_ACTION_POST_TO_WALL)
		{
			PostScoreToWall(tempScore);
		}else if(nextAction == NEXT_ACTION_POST_REQUEST_PERMISSION)
		{
		}
		nextAction = NEXT_ACTION_NONE;
	}
		
	
    #region Public Method
	/// <summary>
	/// Requests read and publish permissions in a single login; the result arrives through the
	/// session-opened event and LoginSuccess.
	/// </summary>
	public void Login()
	{
		GuiTextDebug.debug(" *** GameFacebook >> Login *** ");		
		_bestScore = 0;

        string[] permissions = new string[] {"email", "user_friends", "publish_actions" };
        FacebookAndroid.loginWithPublishPermissions(permissions);
	}
	
	/// <summary>
	/// Clears the stored name, id and score and sets NeedUpdateToken; clearing currentPermissions
	/// makes the next CheckPermissions read from the plugin again.
	/// </summary>
	public void Logout()
	{
		FlurryLogEvent("FacebookLogout",false);

		FacebookAndroid.logout();
		
		PlayerPrefs.SetString("player_name", string.Empty);
        PlayerPrefs.SetString("player_id", string.Empty);
        FlurrySetUserID(string.Empty);

		PlayerPrefs.SetInt("player_score", 0);

		PlayerPrefs.SetInt("NeedUpdateToken", 1);
					
		_bestScore = 0;
		leaderboardCallback = null;
		currentPermissions = null;
	}

	/// <summary>
	/// Counts the entries that equal one of the three wanted names, and three or more counts as
	/// complete; once currentPermissions is set it is used instead of the plugin's list. For
	/// example, [email, user_friends] gives 2, so false is returned and a reauthorization is
	/// requested when requestIfNeeded is true. A repeated name is counted each time.
	/// </summary>
	public bool CheckPermissions(bool requestIfNeeded = true)
	{
		Debug.Log("Facebook >> CheckPermissions");
		
		if(!this.loggedIn)
		{
			return false;
		}
		
		bool allPermissionsAreInPlace = false;
		int checkPermissions = 0;

		// get permissions
         List<object> cachedPermissions = FacebookAndroid.getSessionPermissions();
		
		if (currentPermissions != null)
		{       cachedPermissions = currentPermissions;	}
		
		// now check for permissions
		if (cachedPermissions != null && cachedPermissions.Count > 0)
		{
			// cache for next time because we have them
			currentPermissions = new List<object>(cachedPermissions);

			foreach(string pm in cachedPermissions)
			{
				if (pm == "email" || pm == "publish_actions" || pm == "user_friends")
                    checkPermissions++;
			}
		}
		
		if (checkPermissions >= 3)
            allPermissionsAreInPlace = true;
		
		if(requestIfNeeded && !allPermissionsAreInPlace)
		{   RequestPermissions();	}
		
		permissionIsValid = allPermissionsAreInPlace;
		return allPermissionsAreInPlace;
	}
		
	/// <summary>
	/// Drops the cache so the check in ReauthSuccess reads the plugin's new permission list.
	/// </summary>
	public void RequestPermissions()
	{
		currentPermissions = null;
        string[] permissions = new string[] {"publish_actions", "user_friends", "email" };
        FacebookAndroid.reauthorizeWithPublishPermissions(permissions, FacebookSessionDefaultAudience.Everyone);
	}
		

	/// <summary>
	/// Only a positive score above the stored best is saved and posted; with a stored 120, a score
	/// of 90 returns at once, while 150 stores 150 and posts it.
	/// </summary>
	public void SaveScore(int score)
	{
		if(score > 0 && score > PlayerPrefs.GetInt("player_score"))
		{
            PlayerPrefs.SetInt("player_score", score);
        }
        else
            return;

		PostScore(score);
	}

	/// <summary>
	/// Posts the score to the network as it is, with no record check.
	/// </summary>
	private void PostScore(int score)
	{
		string apiEndpoint = "me/scores";
		var args = new Dictionary<string, object>()
		{
			{ "score", score.ToString() },
		};


         Facebook.instance.graphRequest(apiEndpoint, Prime31.HTTPVerb.POST, args, OnPostGraphComplete);
	}
	
	/// <summary>
	/// Only logs the reply; the error argument is not checked.
	/// </summary>
	void OnPostGraphComplete(string error, object result)
	{
		Prime31.Utils.logObject(result);
	}
		
	/// <summary>
	/// Gets id, name and score in one Graph call; OnGetScoreComplete merges the result with the
	/// local best.
	/// </summary>
	public void GetMyScore()
	{
		Debug.Log("Facebook >> GetMyScore >> ");	
		string apiEndpoint = "/me?fields=id,name,score";
		Facebook.instance.graphRequest(apiEndpoint, Prime31.HTTPVerb.GET, OnGetScoreComplete);
	}

	

	/// <summary>
	/// Any error or empty reply logs the player out. Otherwise the higher score wins: local 300
	/// against Facebook 250 posts 300 back, while local 200 against 250 stores 250 locally and
	/// updates the game-over text. With no score field the Facebook score stays -1, so the local
	/// value wins and is posted.
	/// </summary>
	private void OnGetScoreComplete(string error, object result)
	{
		Debug.Log("Facebook >> OnGetScoreComplete >> result: " + result);
					
		if(error == null || error == string.Empty)
		{
			Debug.Log("no error showed");
		}else
		{
			Debug.Log("error : " + error);
			Logout();
			return;
		}
		
		if(result == null || result.ToString() == string.Empty)
		{
			Debug.Log("No Result");
			Logout();
			return;
		}
		
		JSONNode object_id = JSON.Parse(result.ToString());
		
	
		int score = -1;
		if(object_id["score"] != null)
		{
			// Reads the first entry of the score list nested under data.
			score = object_id["score"]["data"][0]["score"].AsInt;	
			Debug.Log("score on FB is : " + score);
			Debug.Log("score on playerpref is : " + PlayerPrefs.GetInt("player_score"));
		}
		
		string id = (string)object_id["id"];
		string name = (string)object_id["name"];
		
		PlayerPrefs.SetString("player_name", name);
        PlayerPrefs.SetString("player_id", id);

        FlurrySetUserID(id);

		if(PlayerPrefs.GetInt("player_score") > score)
		{
			// local high score is big then score on FB
			// save local high score to FB
			this.PostScore(PlayerPrefs.GetInt("player_score"));
			_bestScore = PlayerPrefs.GetInt("player_score");
			Debug.Log("save to FB");
		}else{ // save FB score to local
			PlayerPrefs.SetInt("player_score", score);
			_bestScore = score;
			Debug.Log("save to PlayerPref");

			// update Wall HighScore Info
			if (PlayerBehaviour.instance != null)
			{
				PlayerBehaviour.instance.gameOver_highScoreText.text
					= PlayerPrefs.GetInt("player_score").ToString();
			}
		}

		if (PushNotification.instance != null)
		{
			PushNotification.instance.UpdateTokenID();
		}


		Debug.Log("name : " + name);
		Debug.Log("id : " + id);
		Debug.Log("score : " + score);

		_currentId = id;
		_currentName = name;
	}

	/// <summary>
	/// Kept across calls: a call without a callback reuses the last one, and Logout clears it.
	/// </summary>
	private Action leaderboardCallback = null;

	/// <summary>
	/// CheckPermissions may start a reauthorization, but the score request is sent either way.
	/// </summary>
	public void GetLeaderBoard(System.Action callback = null)
	{
		if (callback != null)
			leaderboardCallback = callback;

		CheckPermissions();

		// get leaderboard
		string apiEndpoint = "/" + GameFacebook.FB_APP_ID + "/scores";
		Facebook.instance.graphRequest(apiEndpoint, OnLeaderboardComplete);
	}

	private void OnLeaderboardComplete(string error, object result)
	{
		Debug.Log("Facebook >> OnLeaderboardComplete");

		// On an error the list is kept as it was, and the waiting screen is still called back.
		if((error != null && error != string.Empty) || result == null)
		{
			Debug.Log("error : " + error);
			if (leaderboardCallback != null)
				leaderboardCallback();
			return;
		}

		TextAsset friendsVoice = (TextAsset)Resources.Load("leaderboard", typeof(TextAsset));

		JSONNode scoreResult = JSON.Parse(result.ToString());
		// Becomes the total that LoadAvatar's counter is compared against.
		leaderboardTotal = scoreResult["data"].Count;


		// Rebuilds from scratch and re-adds the two default clips, so audioList starts with the
		// defaults and downloaded clips follow in arrival order, not row order.
		playerDetailList.Clear();
		audioList.Clear();
		Debug.Log("audiolist count : " + audioList.Count);
		AddDefaultSound();
		
		Debug.Log(" >>> result: " + result.ToString());

		int it = 0;
		for(it = 0;
		    it < scoreResult["data"].Count;
		    it++)
		{
			// store var
			PlayerDetail newPlayerDetail = new PlayerDetail();
			newPlayerDetail.player_Name = (string)scoreResult["data"][it]["user"]["name"];

			// Names longer than 15 characters are cut to the first 15.
			if (newPlayerDetail.player_Name.Length > minimun_sound)
			{	newPlayerDetail.player_Name = newPlayerDetail.player_Name.Substring(0, minimun_sound); }

			newPlayerDetail.player_ID = (string)scoreResult["data"][it]["user"]["id"];
			newPlayerDetail.player_Score = scoreResult["data"][it]["score"].AsInt;
			playerDetailList.Add(newPlayerDetail);
			// Download Avatar from FB
			string url = "http://graph.facebook.com/"+ newPlayerDetail.player_ID +"/picture";
			// The avatar coroutine starts this row's audio download and writes back by the index
			// it, so rows must stay in place while loads are pending.
			StartCoroutine(LoadAvatar(it, url));
		}

		// add more empty spaces if there is less than 15 people played
		if (it < minimun_sound)
		{
			// create playerDetial
			for(;
			    it < minimun_sound;
			    it++)
			{
				PlayerDetail newPlayerDetail = new PlayerDetail();
				newPlayerDetail.player_Name = "No Name";
				newPlayerDetail.player_Score = 0;
				playerDetailList.Add(newPlayerDetail);

				// retrieve Player's audio from server
				string url = "http://203.0.113.10/Brivotro/Submission/AudioRetrieval.ashx";
				newPlayerDetail.player_ID = null;
				
				// Start download
				WWW audioWWW = new WWW(url);
				StartCoroutine(LoadAudioClip(it, audioWWW));
				playerDetailList[it].player_Img = null;
			}
		}

		// call the passed back function
		if (leaderboardCallback != null)
			leaderboardCallback();

	}
	
	/// <summary>
	/// Waits for a request to finish and only logs the outcome.
	/// </summary>
	private IEnumerator WaitForSubmitAudioRequest(WWW www)
	{
		yield return www;
		
		if(www.error == null || www.error == string.Empty)
		{
			Debug.Log("WWW Submit Ok!: " + www.data);
		}else
		{
			Debug.Log("WWW Submit Error: " + www.error);
		}
	}


	/// <summary>
	/// Returns the live list, which downloads keep updating, not a copy.
	/// </summary>
	public List<PlayerDetail> GetPlayerDetailList()
	{
		return playerDetailList;
	}

	/// <summary>
	/// On success stores the clip on the row and appends a pair with the row's current avatar to
	/// audioList. On failure it retries the same URL with a new request until the row has failed 10
	/// times.
	/// </summary>
	private IEnumerator LoadAudioClip(int userCount, WWW www)
	{	
		yield return www;
		
		if(www.error == null || www.error == string.Empty)
		{
			Debug.Log("audioNumber " + userCount + " Success at " + playerDetailList[userCount].grabAudioTried );
			playerDetailList[userCount].player_AudioClip = www.GetAudioClip(true, false, AudioType.MPEG);
			
			AudioList newAudio = new AudioList();
			newAudio.audio = www.GetAudioClip(true, false, AudioType.MPEG);
			newAudio.texture = playerDetailList[userCount].player_Img;
			audioList.Add(newAudio);
		}else
		{
			// try again
			playerDetailList[userCount].player_AudioClip = null;
			playerDetailList[userCount].grabAudioTried++;
			if(playerDetailList[userCount].grabAudioTried < 10)
			{
				WWW retryWWW = new WWW(www.url);
				Debug.Log("audioNumber " + userCount + " grabAudioTried : " + playerDetailList[userCount].grabAudioTried );
				StartCoroutine(LoadAudioClip(userCount, retryWWW));
			}else
			{
				Debug.Log("audioNumber " + userCount + " Failed" );
			}
		}
	}

	// Private Method
	private static void AddDefaultSound()
	{
		AudioList chicken = new AudioList();
		chicken.audio = Resources.Load("chicken_highPitch") as AudioClip;
		chicken.texture = null;
		audioList.Add(chicken);
		
		AudioList cow = new AudioList();
		cow.audio = Resources.Load("cow_moo") as AudioClip;
		cow.texture = null;
		audioList.Add(cow);
	}

	/// <summary>
	/// Indexes audioList, not playerDetailList, and returns null past the end.
	/// </summary>
	public Texture2D GetImageFromList(int i)
	{
		Debug.Log("audioList.Count : " + audioList.Count);
		Debug.Log("i : " + i);
		if(audioList.Count <= i)
		{	return null;	}

		return audioList[i].texture;
	}

	public AudioClip GetAudioFromList(int i)
	{
		return audioList[i].audio;
	}

	public int GetAudioListCount()
	{
		return audioList.Count;
	}


	/// <summary>
	/// Waits for the picture, giving up on the wait after 4 seconds, then starts the row's audio
	/// download keyed by its Facebook id; the texture is assigned whether or not the request
	/// failed.
	/// </summary>
	private IEnumerator LoadAvatar(int userCount, string url)
	{
		// Start a download of the given URL
		WWW www = new WWW(url);

		yield return www;
		float elapsedTime = 0.0f;
		while (!www.isDone)
		{
			elapsedTime += Time.deltaTime;
			
			if (elapsedTime >= 4f)
			{
				break;
			}
			yield return null;
		}

		if(www.error == null || www.error == string.Empty)
		{
			// retrieve Player's audio from server
			string audioURL = "http://203.0.113.10/Brivotro/Submission/AudioRetrieval.ashx?fbid=" + playerDetailList[userCount].player_ID;
			
			// Start download
			WWW audiowww = new WWW(audioURL);
			StartCoroutine(LoadAudioClip(userCount, audiowww));
		}else
		{
			Debug.Log("WWW Avatar Error: " + www.error);
		}

		playerDetailList[userCount].player_Img = www.texture;

		if(++leaderboardCount >= leaderboardTotal){
		}
	}
	
	
	/// <summary>
	/// Without a session it stores the score and the deferred action, then logs in, and
	/// OnNextAction posts later. With a session it opens the feed dialog, with the score shown with
	/// thousands separators, e.g. 12345 as 12,345 under an English culture.
	/// </summary>
	public void PostScoreToWall(int score)
	{
		if(!loggedIn)
		{
			tempScore = score;
			nextAction = NEXT_ACTION_POST_TO_WALL; 
			Login();
			return;
		}
		
		string link = "http://www.google.com";
		string name = "Beat my score of " + String.Format("{0:n0}", score) + " pts in My Mobile Game!";
		string caption = string.Empty;
		string description = "A caption for my game.";
		
		var dict = new Dictionary<string, string>
        {
            { "link", link },
            { "name", name},
            { "picture", ICON_URL },
            { "caption", description},
        };
        FacebookAndroid.showDialog("stream.publish", dict);
	}
	
	/// <summary>
	/// Opens the app-request dialog with a fixed title and message.
	/// </summary>
	public void InvitePlayer()
	{
		string title = "Invite a Friend to Play!";
		string message = "Join me in playing a new game!";

		var dict = new Dictionary<string, string>();
		dict["message"] = message;
		dict["title"] = title;

        FacebookAndroid.showDialog("apprequests", dict);
	}

	#region in Game Flurry Function

	private void FlurryLogEvent(string str, bool isTimed){
		FlurryAndroid.logEvent(str, isTimed);
	}

	private void FlurrySetUserID(string userID){
        FlurryAndroid.setUserID(userID);
    }

	#endregion


				
	#region guitest
	public void OnGUI()
	{
	}
	#endregion
	#endregion
}
