/*
 * Runs the game-over screen. Each frame it raycasts the first touch against layer 8 and remembers
 * which named button the touch began on. It shows that button's pressed child while the finger
 * stays on it, and acts only on release over the same button. On a first play, a tutorial leads
 * from Record to Replay_Sound to Facebook, giving each current button the local z firstPlayPos; it
 * begins when AnimationFinished is called. Recording mutes the game-over music until the take
 * stops or is cancelled.
 */
using UnityEngine;
using System.Collections;

public class EndGameUIController : MonoBehaviour
{
	/// <summary>
	/// Bit 8 is set (value 256), so raycasts only hit colliders on layer 8.
	/// </summary>
	private int UI_LayerMask = 1 << 8;

	public GameObject button_FB;
	public GameObject button_Ranking;
	public GameObject button_Record;
	public GameObject button_Replay;
	public GameObject button_PlaySound;
	public GameObject button_FBSkip;

	public GameObject button_FB_Pressed;
	public GameObject button_Ranking_Pressed;
	public GameObject button_Record_Pressed;
	public GameObject button_Replay_Pressed;
	public GameObject button_PlaySound_Pressed;


	public GameObject button_FB_Pos;
	private float firstPlayPos = -1.2f;

	public Animation animation_FB;

	public GameObject grey_Transparent;
	public GameObject dialog_1;
	public GameObject dialog_2;
	public GameObject dialog_3;

	public GameObject loadingAnimation;

	private AudioSource backgroundMusic_GameOver;

	private Transform buttonPressed;
	private Transform buttonPressed_child;


	public Animation animation_Record;
	public Animation animation_UI;
	public Transform recordSparkle;

	public AudioRecorder audioRecorder;

	public TextMesh gameOver_highScoreText;

	public AudioClip button_Pressed;

	private bool soundRecording; 

	/// <summary>
	/// Set once the leaderboard request is sent; while true, Update returns at once, so no later
	/// touch is handled.
	/// </summary>
	private bool waitingCallBack;

	private bool facebook_LoggedIn;
	private bool waitingFB;
	private bool playFBAnimation;

	private float timer_FBAnimation;
	private float triggerTimer_FBAnimation;

	private float fb_Timer;

	private float recordTimer;


	private bool isConnectedToInternet;

	private bool firstPlay;
	/// <summary>
	/// One saved z is passed along the tutorial: each step restores the previous button from it,
	/// then stores the next button's z before moving that one to firstPlayPos.
	/// </summary>
	private float previousButtonPos;
	private bool showGreyTransparent;
	private float playSoundTimer;
	private bool playingSound;
	private bool hidingDialog2;
	private bool dialogPlayed_1;
	private bool dialogPlayed_2;
	private bool dialogPlayed_3;
	private FirstPlayState firstPlayeState;

	/// <summary>
	/// First-play steps in order: Record, Replay (after StopRecording), Facebook (after
	/// Replay_Sound), END (after Facebook or Facebook_Skip); Nothing means no tutorial.
	/// </summary>
	enum FirstPlayState { Nothing, Record, Replay, Facebook, END};

	AsyncOperation async;
	// Use this for initialization
	void Awake ()
	{
		isConnectedToInternet = true;


		// The key is set to 1 only when Facebook or Facebook_Skip is released, so the tutorial
		// repeats on each game over until then.
		if (PlayerPrefs.GetInt("firstPlay") != 1)
		{
			firstPlay = true;
			firstPlayeState = FirstPlayState.Record;
			playFBAnimation = false;
		}
		else
		{
			firstPlayeState = FirstPlayState.Nothing;
			playFBAnimation = true;
			triggerTimer_FBAnimation = Random.Range (1.0f, 3.0f);
		}

		Debug.Log ("start UI");
		if (backgroundMusic_GameOver == null)
		{
			backgroundMusic_GameOver = GameObject.FindGameObjectWithTag ("MusicGameOver").GetComponent<AudioSource> ();
		}

		if (GameFacebook.instance.loggedIn)
		{
			button_FB.SetActive (false);
			button_Ranking.SetActive (true);
			facebook_LoggedIn = true;
		}

		// Integer division: 720 / 1280 gives 0, so only screens taller than wide reset the scale
		// to 1; 1280 / 720 gives 1 and leaves it.
		int ratio = Screen.width / Screen.height;

		if (ratio == 0)
		{
			transform.localScale = new Vector3 (1.0f, 1.0f, 1.0f);
		}
	}

	void Start ()
	{
	}

	// Update is called once per frame
	void Update ()
	{
		if (waitingCallBack)
		{
			return;
		}

		// Escape reloads scene 0, but not during the tutorial.
		if (!firstPlay && Input.GetKeyDown (KeyCode.Escape))
		{
			FlurryLogEvent ("ReplayButtonPressed", false);
			loadingAnimation.SetActive (true);
			grey_Transparent.SetActive (true);
			Application.LoadLevelAsync (0);

		}

		if (playFBAnimation)
		{
			timer_FBAnimation += Time.deltaTime;

			// Replays the Facebook button animation after a random wait of 1 to 3 seconds, drawn
			// anew each time.
			if (timer_FBAnimation > triggerTimer_FBAnimation)
			{
				timer_FBAnimation = 0;
				triggerTimer_FBAnimation = Random.Range (1.0f, 3.0f);
				animation_FB.Play ();
			}

		}

		if (!facebook_LoggedIn)
		{
			if (waitingFB)
			{
				// After the Facebook button is tapped, login is checked once per second; on
				// success Ranking replaces Facebook and the stored score is shown.
				fb_Timer += Time.deltaTime;

				if (fb_Timer >= 1.0f)
				{
					fb_Timer = 0;
					if (GameFacebook.instance.loggedIn)
					{
						button_FB.SetActive (false);
						button_Ranking.SetActive (true);
						gameOver_highScoreText.text = PlayerPrefs.GetInt ("player_score").ToString ();

						facebook_LoggedIn = true;
						waitingFB = false;
					}

				}
			}
		}

		if (firstPlay)
		{

			if (dialogPlayed_1 && !dialogPlayed_2)
			{
				// Dialog 2 starts only after dialog 1's clip, started by StopRecording, stops
				// playing.
				if (!dialog_1.animation.isPlaying)
				{
					dialogPlayed_2 = true;
					dialog_2.animation.Play ();
					dialog_2.SetActive (true);
				}
			}


			if (hidingDialog2 && !dialog_2.animation.isPlaying && firstPlayeState == FirstPlayState.Facebook)
			{
				hidingDialog2 = false;
				dialog_3.SetActive (true);
				dialog_3.animation.Play ();
			}
		

			if (firstPlayeState == FirstPlayState.Facebook)
			{
				if (playingSound)
				{
					playSoundTimer += Time.deltaTime;
					// Three seconds after Replay_Sound is tapped, focus moves from the play-sound
					// button to the Facebook button and the skip button appears.
					if (playSoundTimer >= 3.0f)
					{
						playingSound = false;
						button_FBSkip.SetActive (true);
						button_PlaySound.transform.localPosition = new Vector3 (button_PlaySound.transform.localPosition.x, button_PlaySound.transform.localPosition.y, previousButtonPos);
						previousButtonPos = button_FB_Pos.transform.localPosition.z;
						button_FB_Pos.transform.localPosition = new Vector3 (button_FB_Pos.transform.localPosition.x, button_FB_Pos.transform.localPosition.y, firstPlayPos);
						dialog_2.animation.Play ("Take 0010");
						hidingDialog2 = true;
					}
				}
			}
		}


		// Only the first touch is read and its phase picks the branch; the ray itself is built
		// from Input.mousePosition.
		if (Input.touchCount > 0) {

			switch (Input.GetTouch(0).phase)
			{

			case TouchPhase.Began:
				
				buttonPressed = null;
				Ray ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				RaycastHit hit;

				if (Physics.Raycast (ray, out hit, 500.0f, UI_LayerMask))
				{
					if (hit.transform.name == "Facebook" || hit.transform.name == "Ranking" || hit.transform.name == "Record" || hit.transform.name == "Replay" || hit.transform.name == "Replay_Sound" || hit.transform.name == "Facebook_Skip")
					{

						buttonPressed = hit.transform;

						// GetComponentsInChildren includes the button itself, so the loop leaves
						// the last transform returned in buttonPressed_child, which is then shown
						// as the pressed state.
						Transform[] childrenTransform = buttonPressed.GetComponentsInChildren<Transform> ();
						foreach (Transform childrenTran in childrenTransform)
						{
							buttonPressed_child = childrenTran;
							Debug.Log ("buttonPressed_child : " + buttonPressed_child.name);
						}

						buttonPressed.renderer.enabled = false;	
						buttonPressed_child.renderer.enabled = true;	

						if (hit.transform.name == "Record")
						{

							// Recording starts on touch down, not on release: music is muted, the
							// recorder started, the record clip played forward, and recordTimer
							// reset to time the hold.
							soundRecording = true;	
							backgroundMusic_GameOver.mute = true;
							audioRecorder.StartRecording ();
							animation_Record["Take 001"].speed = 1;
							animation_Record.Play ();
							recordTimer = 0;

						}


					}
				}
				
				break;

			case TouchPhase.Moved:



			case TouchPhase.Stationary:
				if (buttonPressed == null)
				{
					break;
				}
				ray = Camera.main.ScreenPointToRay (Input.mousePosition);
				if (Physics.Raycast (ray, out hit, 500.0f, UI_LayerMask))
				{

					// Sliding off the button only restores its normal look; the press stays
					// tracked and counts again on return.
					if (hit.transform == buttonPressed)
					{
						buttonPressed.renderer.enabled = false;	
						buttonPressed_child.renderer.enabled = true;	

						if (buttonPressed.name == "Record")
						{
							// While the button is held, the recording ends once the record clip
							// finishes; until then the sparkle clip is kept playing.
							if (!animation_Record.isPlaying && soundRecording)
							{
								StopRecording ();
							}
							else if (!recordSparkle.animation.isPlaying && soundRecording)
							{
								recordSparkle.animation.Play ();
							}
						}

					}
					else{
						buttonPressed.renderer.enabled = true;	
						buttonPressed_child.renderer.enabled = false;	
						
					}
				}
				else{
					buttonPressed.renderer.enabled = true;	
					buttonPressed_child.renderer.enabled = false;	
				}


				break;



			// Canceled falls through to Ended, so a cancelled touch is treated like a release.
			case TouchPhase.Canceled:




			case TouchPhase.Ended:

				if (buttonPressed == null)
				{
					break;
				}
				buttonPressed.renderer.enabled = true;	
				buttonPressed_child.renderer.enabled = false;

				ray = Camera.main.ScreenPointToRay (Input.mousePosition);

				if (Physics.Raycast (ray, out hit, 500.0f, UI_LayerMask))
				{

					// An action runs only when the release is over the button the touch began on.
					if (hit.transform == buttonPressed)
					{

						if (hit.transform.name == "Facebook")
						{
							FlurryLogEvent ("FacebookButtonPressed", false);

							audio.PlayOneShot (button_Pressed);

							waitingFB = true;
							facebook_LoggedIn = false;

							PlayerPrefs.SetInt ("firstPlay", 1);

							GameFacebook.instance.Login ();

							if (firstPlay && firstPlayeState == FirstPlayState.Facebook)
							{
								firstPlayeState = FirstPlayState.END;
								Debug.Log ("previousButtonPos = " + previousButtonPos);
								button_FB_Pos.transform.localPosition = new Vector3 (button_FB_Pos.transform.localPosition.x, button_FB_Pos.transform.localPosition.y, previousButtonPos);
								dialog_3.animation.Play ("Take 0010");
								grey_Transparent.SetActive (false);
								button_FBSkip.SetActive (false);
								playFBAnimation = true;
							}
							firstPlay = false;

						}
						else if (hit.transform.name == "Ranking")
						{
							audio.PlayOneShot (button_Pressed);

							if (!isConnectedToInternet)
							{
								break;
							}

							FlurryLogEvent ("RankingButtonPressed", false);
							loadingAnimation.SetActive (true);
							grey_Transparent.SetActive (true);
							// LeaderBoardCallBack is passed for the request to call back; it loads
							// scene 1.
							GameFacebook.instance.GetLeaderBoard (LeaderBoardCallBack);
							waitingCallBack = true;

						}
						else if (hit.transform.name == "Record")
						{
							// Held longer than 1.5 s, the clip runs at speed 20 so it ends soon
							// and the check below calls StopRecording. Released at, say, 0.8 s,
							// the recorder stops with false, the clip rewinds at -20 and the music
							// unmutes, bypassing StopRecording so the tutorial does not advance.
							if (recordTimer > 1.5f)
							{
								animation_Record["Take 001"].speed = 20;
							}
							else{
								audioRecorder.StopRecording (false);
								animation_Record["Take 001"].speed = -20;
								soundRecording = false;
								backgroundMusic_GameOver.mute = false;
							}
						}
						else if (hit.transform.name == "Replay")
						{
							audio.PlayOneShot (button_Pressed);
							FlurryLogEvent ("ReplayButtonPressed", false);
							loadingAnimation.SetActive (true);
							grey_Transparent.SetActive (true);
							Application.LoadLevelAsync (0);
						}
						else if (hit.transform.name == "Replay_Sound")
						{
							FlurryLogEvent ("ReplaySoundButtonPressed", false);
							audioRecorder.ReplaySound ();

							if (firstPlay && firstPlayeState == FirstPlayState.Replay)
							{
								// In the tutorial, replaying the recording moves on to the
								// Facebook step and starts the 3-second timer checked above.
								firstPlayeState = FirstPlayState.Facebook;
								playingSound = true;
								playSoundTimer = 0;
							}
						}
						else if (hit.transform.name == "Facebook_Skip")
						{
							audio.PlayOneShot (button_Pressed);
							firstPlayeState = FirstPlayState.END;
							button_FB_Pos.transform.localPosition = new Vector3 (button_FB_Pos.transform.localPosition.x, button_FB_Pos.transform.localPosition.y, previousButtonPos);
							dialog_3.animation.Play ("Take 0010");
							grey_Transparent.SetActive (false);
							button_FBSkip.SetActive (false);
							PlayerPrefs.SetInt ("firstPlay", 1);
							firstPlay = false;
							playFBAnimation = true;
						}

					}
				}


				break;
			}
		}

		// Whenever the record clip stops while recording is still on, the take is finished;
		// otherwise the hold time keeps counting.
		if (soundRecording && !animation_Record.isPlaying )
		{
			StopRecording ();
		}
		else if (soundRecording)
		{
			recordTimer += Time.deltaTime;
		}
	}

	/// <summary>
	/// On a first play, greys the screen, shows dialog 1 and gives the Record button the tutorial
	/// z, saving its old z.
	/// </summary>
	public void AnimationFinished ()
	{
		if (firstPlay)
		{
			showGreyTransparent = true;
			grey_Transparent.SetActive (true);
			dialog_1.SetActive (true);
			dialog_1.animation.Play ();
			previousButtonPos = button_Record.transform.localPosition.z;
			button_Record.transform.localPosition = new Vector3 (button_Record.transform.localPosition.x, button_Record.transform.localPosition.y, firstPlayPos);
		}
	}

	private void StopRecording ()
	{
		// Does nothing unless recording is on, so the held-touch check and the per-frame check
		// finish a take only once.
		if (soundRecording)
		{
			
			FlurryLogEvent ("SoundRecorded", false);
			
			soundRecording = false;

			if (firstPlay)
			{
				firstPlayeState = FirstPlayState.Replay;
			}


			// Hands the tutorial z from Record to the play-sound button, which replaces Record on
			// screen.
			button_Record.transform.localPosition = new Vector3 (button_Record.transform.localPosition.x, button_Record.transform.localPosition.y, previousButtonPos);

			previousButtonPos = button_PlaySound.transform.localPosition.z;
			button_PlaySound.transform.localPosition = new Vector3 (button_PlaySound.transform.localPosition.x, button_PlaySound.transform.localPosition.y, firstPlayPos);

			button_Record.SetActive (false);
			button_PlaySound.SetActive (true);

			audioRecorder.StopRecording (true);	
			backgroundMusic_GameOver.mute = false;


			// Dialog 1 plays clip Take 0010; Update waits for it to end before showing dialog 2.
			dialog_1.animation.Play ("Take 0010");
			dialogPlayed_1 = true;
		}
	}

	private void FlurryLogEvent (string str, bool isTimed)
	{

		FlurryAndroid.logEvent (str, isTimed);

	}

	public void LeaderBoardCallBack ()
	{

		async = Application.LoadLevelAsync (1);

		LoadLevelASync ();
		Debug.Log ("come here 1st?");
	}

	IEnumerator LoadLevelASync ()
	{
		yield return async;
	}

	IEnumerator Load () 
	{
		
		Handheld.SetActivityIndicatorStyle (AndroidActivityIndicatorStyle.Small);
		loadingAnimation.SetActive (true);
		yield return new WaitForSeconds (0);

		
	}	


	void OnGUI ()
	{
	}
}
