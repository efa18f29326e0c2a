/*
 * Drives a leaderboard screen: it positions the camera and the back and logout buttons for the
 * screen shape, replays each button's animation after random delays, and handles Escape and touch
 * input. Touches are raycast into the scene. Pressing or dragging over "back" swaps in its pressed
 * sprite. On release, the code plays a voice clip, returns to scene 0, or logs out, depending on
 * which object is hit.
 */
using UnityEngine;

public class LeaderboardVoiceController : MonoBehaviour
{

	public Transform backButton;
	public Transform backButtonPressed;
	public Transform backButtonParent;
	public Animation backButtonAnimation;
	public Animation logoutButtonAnimation;
	public GameObject logoutButton;
	public GameObject loadingIcon;

	/// <summary>
	/// Seconds since the back animation last played; it is compared against a threshold that is
	/// redrawn each time the animation plays.
	/// </summary>
	private float backButtonTimer;
	private float backButtonTriggerTimer;

	private float logoutButtonTimer;
	private float logoutButtonTriggerTimer;

	void Start()
	{
		// Each button gets its own random 1 to 4 second delay, so the two animations rarely play
		// together.
		backButtonTriggerTimer = Random.Range(1.0f,4.0f);
		logoutButtonTriggerTimer = Random.Range(1.0f,4.0f);

		Camera.main.fieldOfView = 10;

		// These default positions stay unless a ratio branch below overrides them; z is kept from
		// the current position.
		backButtonParent.localPosition = new Vector3(-13.23414f, 18.25579f, backButtonParent.localPosition.z);
		logoutButton.transform.localPosition = new Vector3(11.46254f, 17.95487f, logoutButton.transform.localPosition.z);

		// Integer division truncates, so 1080x1920 gives 0 and 1920x1080 gives 1.
		int ratio = Screen.width / Screen.height;

		if(ratio == 0)
		{
			backButtonParent.localPosition = new Vector3(-11.0f, 20.5f, backButtonParent.localPosition.z);
			logoutButton.transform.localPosition = new Vector3(9.0f, 19.95487f, logoutButton.transform.localPosition.z);
			Camera.main.fieldOfView = 11;
		}else if(ratio == 0)
		{
			backButtonParent.localPosition = new Vector3(-11.5f, 18.25579f, backButtonParent.localPosition.z);
			logoutButton.transform.localPosition = new Vector3(10f, 17.95487f, logoutButton.transform.localPosition.z);
		}else if(ratio == 0)
		{
			backButtonParent.localPosition = new Vector3(-11.0f, 18.25579f, backButtonParent.localPosition.z);
			logoutButton.transform.localPosition = new Vector3(9.5f, 17.95487f, logoutButton.transform.localPosition.z);
		}
		else if(ratio == 0)
		{
			backButtonParent.localPosition = new Vector3(-11.0f, 20.5f, backButtonParent.localPosition.z);
			logoutButton.transform.localPosition = new Vector3(10.0f, 19.95487f, logoutButton.transform.localPosition.z);
			Camera.main.fieldOfView = 11;
		}

		Debug.Log("screen : " + (Screen.currentResolution.width/Screen.currentResolution.height));
	}

	void Update()
	{

		backButtonTimer += Time.deltaTime;
		logoutButtonTimer += Time.deltaTime;

		// With a threshold of 2.5, the animation plays once about 2.5 seconds have passed, then
		// the timer restarts with a new random threshold.
		if(backButtonTimer >= backButtonTriggerTimer)
		{
			backButtonTriggerTimer = Random.Range(1.0f,4.0f);
			backButtonTimer = 0;
			backButtonAnimation.Play();
		}
		// The logout button animation replays the same way.
		if(logoutButtonTimer >= logoutButtonTriggerTimer)
		{
			logoutButtonTriggerTimer = Random.Range(1.0f,4.0f);
			logoutButtonTimer = 0;
			logoutButtonAnimation.Play();
		}

		if(Input.GetKeyDown(KeyCode.Escape))
		{
			BackButtonPressed();
		}

		if(Input.touchCount > 0)
		{	
			// The ray comes from the mouse position rather than from the touch's own position.
			Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);

			switch (Input.GetTouch(0).phase) {
			case TouchPhase.Began:
			{
				RaycastHit hit;
				// A hit on "back" within 1000 units shows the pressed sprite.
				if(Physics.Raycast(ray, out hit, 1000))
				{
					if(hit.transform.name == "back")
					{
						backButton.renderer.enabled = false;
						backButtonPressed.renderer.enabled = true;
					}
				}
				break;
			}
			case TouchPhase.Stationary : 
			case TouchPhase.Moved: 
			{
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit, 1000))
				{
					if(hit.transform.name == "back")
					{
						backButton.renderer.enabled = false;
						backButtonPressed.renderer.enabled = true;
					}
				}
				else
				{
					// Dragging off every collider restores the normal back sprite.
					if(!backButton.renderer.enabled)
					{
						backButton.renderer.enabled = true;
						backButtonPressed.renderer.enabled = false;
					}
				}


				break;
			}
			case TouchPhase.Ended:
			case TouchPhase.Canceled:
			{
				Debug.Log("leaderboard Ended");
				RaycastHit hit;
				// Only the object under the pointer at release counts, so a touch that starts
				// elsewhere and ends on a button still triggers that button.
				if(Physics.Raycast(ray, out hit, 1000))
				{
					Debug.Log("leaderboard Hit");
					// Button
					if(hit.transform.name == "Voice_Collision")
					{
						// Assumes the hit collider's parent has a LeaderboardController attached.
						AudioClip voiceClip = hit.transform.parent.GetComponent<LeaderboardController>().GetVoice();

						if(voiceClip != null)
						{
							audio.clip = voiceClip;
							audio.Play();
							Debug.Log("leaderboard Play");
						}
						else
						{
							Debug.Log("leaderboard NULL");
						}
					}
					else if(hit.transform.name == "back")
					{
						BackButtonPressed();
					}
					else if(hit.transform.name == "logout")
					{
						GameFacebook.instance.Logout();
						logoutButton.SetActive(false);
					}

				}
				break;
			}
			}
		}
	}

	/// <summary>
	/// Shared by Escape and touch release; it resets the sprite, shows the loading icon and loads
	/// scene 0 asynchronously.
	/// </summary>
	void BackButtonPressed()
	{
		loadingIcon.SetActive(true);
		backButton.renderer.enabled = true;
		backButtonPressed.renderer.enabled = false;
		Application.LoadLevelAsync(0);
	}

	void OnGUI()
	{
	}
}
