using UnityEngine;
using System.Collections.Generic;
using JPush;

public class PlayerBehaviour : MonoBehaviour {
	private const int _isCow = 1;
	private const int _isChicken = 2;

	public TextMesh currentScore_TextMesh;
	public Animation scoreText_Animation;

	public GameObject gameOver_UI;
	public Animation gameOver_UI_Animation;
	public TextMesh gameOver_scoreText;
	public TextMesh gameOver_highScoreText;

	public Animator cameraAnimation;
	public Animation scoreSparkle;
	public Animation titleAnimation;
	public Animation chicken_Animation1;
	public Animation chicken_Animation2;
	public Animation dieAnimation;

	public Animation dieAnimation_Chicken;
	public Animation dieAnimation_Cow;

	public Animation ingame_coin_Animation;

	public GameObject chicken01;
	public GameObject chicken02;

	public CameraScript cameraScript;

	//hair animation
	public Animation hair_Animation;
	public Animation hair_Animation_Chicken;
	public Animation hair_Animation_Cow;

	//sound
	public AudioClip button_Pressed;
	public AudioClip jump_sound;
	public AudioClip chicken_inflate_sound;
	public AudioClip cow_inflate_sound;
	public AudioClip chicken_loop_sound;
	public AudioClip chicken_highPitch_sound;
	public AudioClip cow_loop_sound;
	public AudioClip cow_highPitch_sound;
	public AudioClip explode_sound;
	public AudioSource chickenAudioSource;
	public AudioSource backgroundMusic_Normal;
	public AudioSource backgroundMusic_GameOver;

	//main obj
	public LayerMask buttonLayerMask;
	public GameObject avatar_Button;
	public Material background_Material;
	public Texture2D background_Texture_Blue;
	public Texture2D background_Texture_Dark;
	public Texture2D background_Texture_Grey;
	public Texture2D background_Texture_Yellow;

	private float dropingSpeed;
	private float currentSpeed;

	private bool playStartingAnimation;
	private bool gameStart;
	private bool changingAvatar;
	private bool gameOver;
	private bool playerFalling;
	private bool startJumping;
	private int previousIdleAnimation;

	private int currentAvatarType;

	private bool isConnectedToInternet;

	private Vector3 playerCurrentAngle = new Vector3(0,0,0);
	private float sideSpeed = 13f;
	private float gravitySpeed = -14f;
	private float gravitySpeed1 = -50f;
	private float gravitySpeed2 = -40f;
	private float jumpSpd = 25f;
	private float jumpSpd2 = 23f;
	private float maxDropSpd = -20f;
	private float maxJumpSpd = 30f;
	private int getScoreDistance = 20;

	private GameObject currentHoldingButton;
	
	public int score;

	public static PlayerBehaviour instance;

	void Awake()
	{


	}
	
	void Start()
	{
		if(instance != null){
			Destroy(instance.gameObject);
		}else
		{
			FlurryAndroid.onStartSession("YOUR_FLURRY_API_KEY",false, false);
			if(PlayerPrefs.HasKey("player_id")  && PlayerPrefs.GetString("player_id") != string.Empty)
			{
				FlurryAndroid.setUserID(PlayerPrefs.GetString("player_id"));
				FlurryAndroid.logEvent("LaunchGame");
			}
		}
		instance = this;
		backgroundMusic_Normal = GameObject.FindGameObjectWithTag("MusicNormal").GetComponent<AudioSource>();
		backgroundMusic_GameOver = GameObject.FindGameObjectWithTag("MusicGameOver").GetComponent<AudioSource>();
		backgroundMusic_GameOver.volume = 0;
		backgroundMusic_Normal.volume = 1;
		score = 0;

		Handheld.SetActivityIndicatorStyle(AndroidActivityIndicatorStyle.Large);
		AdvertisementHandler.HideAds();
		Handheld.StopActivityIndicator();
		Application.targetFrameRate = 60;
		gameOver = false;
		gameStart = false;
		playStartingAnimation = false;
		isConnectedToInternet = true;
		if(GameFacebook.instance == null)GameFacebook.GetGameFacebook();

		RandomBackground();
		hair_Animation_Chicken.gameObject.SetActive(false);
		hair_Animation_Cow.gameObject.SetActive(false);
	}

	void Update () {
		if(gameOver)return;

		#if UNITY_ANDROID
		if(Input.GetKeyDown (KeyCode.Escape) && !changingAvatar)
		{
			JPushBinding.isQuit();
			Application.Quit();
			
		}
		#endif
		dropingSpeed += gravitySpeed*Time.deltaTime;
		currentSpeed += gravitySpeed*Time.deltaTime;
		
		if(currentSpeed < maxDropSpd){
			currentSpeed = maxDropSpd;
		}

		if(currentSpeed > 0)
		{
			gravitySpeed = gravitySpeed1;
		}else
		{
			gravitySpeed = gravitySpeed2;
		}

		if(gameStart)
		{
			transform.rigidbody.velocity = Vector3.up*currentSpeed;
			float gravity = Input.acceleration.x;
			if(gravity > 0.7f)
			{
				gravity = 0.7f;
			}else if(gravity < -0.7f)
			{
				gravity = -0.7f;
			}
			transform.rigidbody.velocity += new Vector3(gravity*-sideSpeed,0,0);

			if(!chicken02.animation.isPlaying)
			{
				playerFalling = true;
				chicken02.animation.Play("FLY02");
			}

			playerCurrentAngle = Vector3.Lerp(playerCurrentAngle , new Vector3(0,0,gravity*100),Time.deltaTime*3);
			transform.eulerAngles = playerCurrentAngle;
		}

		if(!gameStart && Input.touchCount>0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit, 1000f, buttonLayerMask))
				{
					Debug.Log("hit : "+hit.transform.name);
					if(hit.transform.name == string.Empty)
					{
						currentHoldingButton = hit.transform.gameObject;
						hit.transform.gameObject.GetComponent<PressButtonController>().ButtonPressed();								
					}else if(hit.transform.name == "Avatar_Button_Left")
					{
						if(AvatarController.instance.AnimationIsPlaying())
						{
							return;
						}
						currentHoldingButton = hit.transform.gameObject;
						hit.transform.gameObject.GetComponent<PressButtonController>().ButtonPressed();		
					}else if(hit.transform.name == "Avatar_Button_Right")
					{
						if(AvatarController.instance.AnimationIsPlaying())
						{
							return;
						}
						currentHoldingButton = hit.transform.gameObject;
						hit.transform.gameObject.GetComponent<PressButtonController>().ButtonPressed();		
					}else if(hit.transform.name == "Avatar_Button_Done")
					{
						if(AvatarController.instance.AnimationIsPlaying())
						{
							return;
						}
						currentHoldingButton = hit.transform.gameObject;
						hit.transform.gameObject.GetComponent<PressButtonController>().ButtonPressed();		
					}else if(hit.transform.name == "Avatar_Button_Buy")
					{
						currentHoldingButton = hit.transform.gameObject;
						hit.transform.gameObject.GetComponent<PressButtonController>().ButtonPressed();	
					}else if(hit.transform.name == "Avatar_Button")
					{
						currentHoldingButton = hit.transform.gameObject;
						hit.transform.gameObject.GetComponent<PressButtonController>().ButtonPressed();		
					}
				}else
				{
					if(!changingAvatar)
					{
						StartGame();
					}
				}
			}
		}else if(!changingAvatar && gameStart && Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Began)
			{
				Jump();
			}
		}

		if(Input.touchCount > 0)
		{
			if(Input.GetTouch(0).phase == TouchPhase.Ended && currentHoldingButton != null)
			{
				Ray ray = Camera.main.ScreenPointToRay(Input.mousePosition);
				RaycastHit hit;
				if(Physics.Raycast(ray, out hit, 1000f, buttonLayerMask))
				{
					Debug.Log("hit.transform : "+hit.transform);
					if(hit.transform.name == currentHoldingButton.name)
					{
						if(currentHoldingButton.name == "Avatar_Button")
						{
							AvatarButtonPressed();
							audio.PlayOneShot(button_Pressed);
						}else if(currentHoldingButton.name == "Avatar_Button_Left")
						{
							AvatarController.instance.RotateWorldStart("right");
							audio.PlayOneShot(button_Pressed);
						}else if(currentHoldingButton.name == "Avatar_Button_Right")
						{
							AvatarController.instance.RotateWorldStart("left");
							audio.PlayOneShot(button_Pressed);
						}else if(currentHoldingButton.name == "Avatar_Button_Done")
						{
							AvatarController.instance.SelectAvatarDone();
							audio.PlayOneShot(button_Pressed);
						}else if(currentHoldingButton.name == "Avatar_Button_Buy")
						{
							AvatarController.instance.BuyAvatar();
						}
					}
				}
				currentHoldingButton.GetComponent<PressButtonController>().ButtonUnpressed();	
				currentHoldingButton = null;
			}
		}

		if(!gameStart && !playStartingAnimation)
		{
			if(chicken_Animation1 != null && !chicken_Animation1.isPlaying)
			{
				if(currentAvatarType == _isChicken)
				{
					RandomChickenAnimation();
				}else{
					RandomCowAnimation();
				}
			}
			if(currentAvatarType == _isChicken && !chickenAudioSource.isPlaying && chicken_Animation1 != null)
			{
				chickenAudioSource.clip = chicken_loop_sound;
				chickenAudioSource.Play();
			}
		}

		if(!gameStart && playStartingAnimation && !chicken_Animation1.isPlaying)
		{
			Jump(true);
			titleAnimation.Play("Hide_title");
			chicken01.SetActive(false);
			chicken02.SetActive(true);
			chicken_Animation2.Stop();
			chicken_Animation2.Play("inflate");

			hair_Animation.gameObject.SetActive(true);
			hair_Animation.Play();

			chickenAudioSource.Stop();
			if(currentAvatarType == _isChicken)
			{
				audio.PlayOneShot(chicken_inflate_sound);
			}else if(currentAvatarType == _isCow)
			{
				audio.PlayOneShot(cow_inflate_sound);
			}
			cameraScript.CameraStartFollow();
		}
		if(gameStart && !chicken_Animation2.IsPlaying("inflate"))//waiting inflate
		{
			startJumping = false;
		}


	}

	private void Jump(bool startJump = false)
	{
		if(gameOver)return;
		if(currentSpeed < 5)
		{
			currentSpeed = jumpSpd;
		}else{
			currentSpeed += jumpSpd;
		}
		if(currentSpeed > maxJumpSpd)
		{
			currentSpeed = maxJumpSpd;
		}
		dropingSpeed = 0;
		playerFalling = false;
		if(!startJump)
		{
			chicken_Animation2.Stop();
			chicken_Animation2.Play("FLY",PlayMode.StopAll);
			audio.PlayOneShot(jump_sound);
		}else{
			startJumping = true;
		}

		if(!gameStart)
		{
			SpawningObstacles.StartGame();
			gameStart = true;
			transform.collider.enabled = true;
		}
	}

	private void RandomChickenAnimation()
	{
		int random;
		if(previousIdleAnimation == 3)
		{
			random = Random.Range(0,3);
		}else
		{
			random = Random.Range(0,4);
		}
		previousIdleAnimation = random;
		if(random == 0)
		{
			chicken_Animation1.Play("loop 01");
		}else if(random == 1)
		{
			chicken_Animation1.Play("loop 02");
		}else if(random == 2)
		{
			chicken_Animation1.Play("loop 04");
		}else{
			chicken_Animation1.Play("loop 03");
			chickenAudioSource.clip = chicken_highPitch_sound;
			chickenAudioSource.Play();
		}
	}

	private void RandomCowAnimation()
	{
		int random;
		if(previousIdleAnimation == 4)
		{
			random = Random.Range(0,4);	
		}else
		{
			random = Random.Range(0,5);
		}

		previousIdleAnimation = random;
		if(random == 0)
		{
			chicken_Animation1.Play("loop 01");
			chickenAudioSource.clip = cow_loop_sound;
			Debug.Log("loop01");
		}else if(random == 1)
		{
			chicken_Animation1.Play("loop 02");
			chickenAudioSource.clip = cow_loop_sound;
			Debug.Log("loop02");
		}else if(random == 2)
		{
			chicken_Animation1.Play("loop 04");
			chickenAudioSource.clip = cow_loop_sound;
			Debug.Log("loop04");
		}else if(random == 3)
		{
			chicken_Animation1.Play("loop 03");
			chickenAudioSource.clip = cow_loop_sound;
			Debug.Log("loop03");
		}else{
			chicken_Animation1.Play("Take 0010");
			chickenAudioSource.clip = cow_highPitch_sound;
			Debug.Log("Take 0010");
		}
		chickenAudioSource.Play();
	}
	
	private void StartGame()
	{
		avatar_Button.SetActive(false);
		chicken_Animation1.Play("Take 001");
		cameraAnimation.enabled = true;
		playStartingAnimation = true;
	}
	
	private void GameIsOver()
	{
		if(gameOver)return;

		Dictionary<string,string> param = new Dictionary<string, string>();
		param.Add("Score",score.ToString());
		FlurryAndroid.logEvent("GameOver",param);

		gameOver = true;
		backgroundMusic_GameOver.volume = 1;
		backgroundMusic_Normal.volume = 0;
		transform.rigidbody.velocity = new Vector3(0,0,0);
		gameOver_scoreText.text = score.ToString();

		chicken02.SetActive(false);
		dieAnimation.gameObject.SetActive(true);
		dieAnimation.Play();

		chickenAudioSource.clip = explode_sound;
		chickenAudioSource.Play();

		SpawningObstacles.GameOver();
		cameraScript.GameOver();

		if(score > PlayerPrefs.GetInt("player_score"))
		{
			if(GameFacebook.instance != null && GameFacebook.instance.loggedIn == true)
			{
				GameFacebook.instance.SaveScore(score);
			}
			
			PlayerPrefs.SetInt("player_score",score);
		}
		gameOver_highScoreText.text = PlayerPrefs.GetInt("player_score").ToString();

	}

	public void DieAnimationFinished()
	{
		gameOver_UI.SetActive(true);
		gameOver_UI_Animation.Play();
		ingame_coin_Animation.Play("DropDown");
		AdvertisementHandler.ShowAds();

	}
	
	void OnCollisionEnter(Collision collison)
	{
		if(collison.gameObject.tag == "Obstacle")
		{
			GameIsOver();
		}
	}

	public void AddScore()
	{
		score++;
		if(score >= 5)
		{
			SpawningObstacles.setNewObstacle(true);
		}
		currentScore_TextMesh.text = score.ToString();
	}

	void AvatarButtonPressed()
	{
		changingAvatar = true;
		AvatarController.instance.AvatarButtonPressed();
	}

	public void ChangeAvatarDone()
	{
		changingAvatar = false;
	}

	public void ChangeAvatarAnimation(GameObject avatar)
	{
		chickenAudioSource.Stop();
		if(avatar == null)
		{
			chicken_Animation1 = null;
		}else{
			chicken01 = avatar.transform.FindChild("normal").gameObject;
			chicken02 = avatar.transform.FindChild("flying").gameObject;
			chicken_Animation1 = chicken01.transform.animation;
			chicken_Animation2 = chicken02.transform.animation;
			chicken02.animation["FLY02"].speed = 1.1f;
			if(avatar.tag == "ChickenAvatar")
			{
				dieAnimation = dieAnimation_Chicken;
				hair_Animation = hair_Animation_Chicken;
				currentAvatarType = _isChicken;
			}else if(avatar.tag == "CowAvatar")
			{
				dieAnimation = dieAnimation_Cow;
				hair_Animation = hair_Animation_Cow;
				currentAvatarType = _isCow;
			}
		}
	}

	void RandomBackground()
	{
		int random = Random.Range(0,3);

		if(random == 0)
		{
			background_Material.mainTexture = background_Texture_Blue;
		}else if(random == 1)
		{
			background_Material.mainTexture = background_Texture_Dark;
		}else if(random == 2)
		{
			background_Material.mainTexture = background_Texture_Grey;
		}
	}

	void OnApplicationQuit()
	{
		FlurryAndroid.onEndSession();
		Debug.Log("quit app");
	}

}
