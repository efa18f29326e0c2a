/*
 * Runs the avatar selection screen, where the player rotates a world of avatar slots, picks an
 * unlocked avatar, or spends 500 coins at a treasure box to unlock a random one. Awake lays out
 * the buttons for the screen ratio, seeds first-run PlayerPrefs and rebuilds the unlocked and
 * unlockable lists from the saved name array. Start then shows the saved slot. The rotate, select,
 * done and buy methods share currentAvatarSlot, currentAvatar, previousAvatar and those lists, and
 * each avatar change is also passed to PlayerBehaviour.instance.
 */
using UnityEngine;
using System.Collections;
using System.Collections.Generic;

public class AvatarController : MonoBehaviour {
	
	/// <summary>
	/// Set by the first instance to run Awake; later instances leave it unchanged.
	/// </summary>
	public static AvatarController instance;
	
	public Transform characterParent;
	public Transform worldToRotate;
	public Transform allWorldObject;
	
	public AudioSource idleSoundAudio;
	
	public AudioClip tressureBox_Explode;
	
	public GameObject cow_MainAvatar;
	public GameObject sheep_MainAvatar;
	
	public Transform currentCharacter;
	public GameObject currentAvatar;
	public GameObject tressureBoxPrefab;
	
	//button team
	public GameObject button_Left;
	public GameObject button_Right;
	public GameObject button_Done;
	public GameObject button_Buy;
	public GameObject button_Buy_Normal;
	public GameObject button_Buy_Grey;
	public GameObject button_Avatar;


	public GameObject topRight_IngameCoin;
	public TextMesh topRight_IngameCoin_Text;
	
	public GameObject instrution_Image;
	
	public Animation camera_Animation;
	
	public Material button_Left_Material;
	public Material button_Right_Material;
	
	public Texture2D left_Texture_Normal;
	public Texture2D right_Texture_Normal;
	public Texture2D left_Texture_Grey;
	public Texture2D right_Texture_Grey;
	
	private GameObject cowObject;
	private GameObject sheepObject;
	private GameObject tressureBox;
	
	private bool changingAvatar;
	
	private int currentAvatarSlot;
	
	private GameObject previousAvatar;
	
	/// <summary>
	/// Indexed by slot number, the same index as unlockedAvatar, so it needs an entry for every
	/// reachable slot including the treasure-box slot.
	/// </summary>
	public List<Transform> allAvatarPosition;
	
	public List<GameObject> allAvatar;
	
	/// <summary>
	/// After Awake this is the same list object as allAvatar, so removing entries here also removes
	/// them from allAvatar.
	/// </summary>
	private List<GameObject> unlockableAvatar;
	
	private List<GameObject> unlockedAvatar;
	
	private List<string> unlockedAvatarString;
	
	private int currentCoin;
	
	/// <summary>
	/// True until the first SelectAvatarDone call, which Start makes, so the zoom-in is skipped on
	/// load.
	/// </summary>
	bool skipCameraZoom=true;
	
	void Awake()
	{	
		float ratio = (float)Screen.width / Screen.height;
		Debug.Log("ratio : "+Screen.width+" : "+Screen.height);
		Debug.Log("1080f/1920f "+(1080f/1920f));
		
		Debug.Log("1440/2560 "+(1440f/2560f));
		Debug.Log("ratio "+(ratio));
				
		// Exact float comparison; 1080x1920 and 1440x2560 both give 0.5625 and take this branch.
		if(ratio == 1080f/1920f)
		{
			button_Avatar.transform.localPosition = new Vector3(-4.95005f,-15.47038f,3.5f);
			topRight_IngameCoin.transform.localPosition = new Vector3(3.913722f,9.88476f,131.5013f);
			button_Right.transform.localPosition = new Vector3(-3.3f,-13.19086f,2.389984f);
			button_Left.transform.localPosition = new Vector3(3.3f,-13.19086f,2.389984f);
		}
		else if(ratio == 10f/16f)
		{
			Debug.Log("10/16 detected");
			button_Avatar.transform.localPosition = new Vector3(-6.1504f,-15.47038f,3.5f);
			topRight_IngameCoin.transform.localPosition = new Vector3(4.986702f,9.88476f,131.5013f);
			button_Right.transform.localPosition = new Vector3(-3.716772f,-13.19086f,2.389984f);
			button_Left.transform.localPosition = new Vector3(3.716772f,-13.19086f,2.389984f);
		}
		else if(Mathf.Abs(ratio - (3f/5f)) < 0.01f)
		{
			Debug.Log("3/5 detected");
			button_Avatar.transform.localPosition = new Vector3(-5.45157f,-15.47038f,3.5f);
			topRight_IngameCoin.transform.localPosition = new Vector3(4.313272f,9.88476f,131.5013f);
			button_Right.transform.localPosition = new Vector3(-3.3f,-13.19086f,2.389984f);
			button_Left.transform.localPosition = new Vector3(3.3f,-13.19086f,2.389984f);
		}
		else if(Mathf.Abs(ratio - (2f/3f)) < 0.01f)
		{
			Debug.Log("2/3 detected");
			button_Avatar.transform.localPosition = new Vector3(-6.1504f,-15.47038f,3.5f);
			topRight_IngameCoin.transform.localPosition = new Vector3(4.986702f,9.88476f,131.5013f);
			button_Right.transform.localPosition = new Vector3(-3.716772f,-13.19086f,2.389984f);
			button_Left.transform.localPosition = new Vector3(3.716772f,-13.19086f,2.389984f);
		}
		
		
		if(instance == null)
		{
			instance = this;
		}
		
		unlockedAvatar = new List<GameObject>();
		unlockedAvatarString = new List<string>();
		unlockableAvatar = allAvatar;
		// A missing currentAvatar key marks a first run, so defaults are written and only the
		// chicken avatar name is saved as unlocked.
		if(!PlayerPrefs.HasKey("currentAvatar"))
		{
			PlayerPrefs.SetInt("currentAvatar",0);
			PlayerPrefs.SetFloat("currentWorldRotationZ",0f);
			PlayerPrefs.SetInt("ingame_coin",0);
			
			PlayerPrefs.SetInt("unlocked_cow",0);
			PlayerPrefs.SetInt("unlocked_cow_style1",0);
			PlayerPrefs.SetInt("unlocked_cow_style1_colour1",0);
			PlayerPrefs.SetInt("unlocked_cow_style1_colour2",0);

			PlayerPrefs.SetInt("unlocked_chicken",1);
			PlayerPrefs.SetInt("unlocked_chicken_style1",1);
			PlayerPrefs.SetInt("unlocked_chicken_style1_colour1",1);
			PlayerPrefs.SetInt("unlocked_chicken_style1_colour2",0);
			
			currentAvatarSlot = 0;
			unlockedAvatarString.Add("Chicken Parent 05");
			
			PlayerPrefsX.SetStringArray("unlockedAvatarString",unlockedAvatarString.ToArray());
		}
		
		currentAvatarSlot = PlayerPrefs.GetInt("currentAvatar");
	

		allWorldObject.localEulerAngles = new Vector3(0,0,PlayerPrefs.GetFloat("currentWorldRotationZ"));

		string [] stringList = PlayerPrefsX.GetStringArray("unlockedAvatarString");
		Debug.Log("already unlocked : "+stringList.Length);
		// For each saved name, the first avatar with that name moves from unlockable to unlocked.
		// unlockedAvatar therefore follows the saved order and slot numbers index into it, and
		// names with no match are skipped.
		for(int i=0; i<stringList.Length; i++)
		{//loop throguh all listed already unlocked avatar
			
			for(int j=0; j<unlockableAvatar.Count; j++)
			{//inner loop to compare each listed already unlock string with current key
				if(unlockableAvatar[j].transform.name == stringList[i])
				{
					unlockedAvatarString.Add(stringList[i]);
					unlockedAvatar.Add(unlockableAvatar[j]);
					unlockableAvatar.RemoveAt(j);
					break;
				}
			}
		}
	}

	// Use this for initialization
	void Start () {
		
		// Needs the saved slot to be below unlockedAvatar.Count and PlayerBehaviour.instance to be
		// already set.
		GameObject instantiatedAvatar = Instantiate(unlockedAvatar[currentAvatarSlot]) as GameObject;
		instantiatedAvatar.transform.position = allAvatarPosition[currentAvatarSlot].position;
		instantiatedAvatar.transform.rotation = allAvatarPosition[currentAvatarSlot].rotation;
		instantiatedAvatar.transform.parent = allAvatarPosition[currentAvatarSlot];

		if(previousAvatar!=null){
			Destroy(previousAvatar);
		}
		previousAvatar = currentAvatar;
		currentAvatar = instantiatedAvatar;
		PlayerBehaviour.instance.ChangeAvatarAnimation(currentAvatar);
		
		// Parents the avatar under characterParent and stores the slot, just as a later Done press
		// does.
		SelectAvatarDone();
	}
	
	// Update is called once per frame
	void Update () {
		if(Input.GetKeyDown(KeyCode.Escape))
		{
			// Escape acts as Done, but only while the selection screen shows the Done button.
			if(button_Done.activeSelf)
			{
				SelectAvatarDone();	
			}
		}
	}
	
	public bool AnimationIsPlaying()
	{
		return animation.isPlaying;
	}
	
	/// <summary>
	/// "left" moves to the next slot and any other value moves back one. Calls are ignored while a
	/// world turn plays, and the arrows stay greyed until RotateWorldFinish restores them.
	/// </summary>
	public void RotateWorldStart(string direction)
	{
		if(animation.isPlaying)
		{
			return;
		}else{
			ArrowButtonGrey();
		}
		if(direction == "left")
		{
			animation.Play("world turn left");
			
			currentAvatarSlot++;
			// Example: with 3 unlocked avatars at slot 2, pressing left makes the slot 3, which
			// fails this test, so the treasure box is shown instead.
			if(unlockedAvatar.Count>currentAvatarSlot)
			{
				GameObject instantiatedAvatar = Instantiate(unlockedAvatar[currentAvatarSlot]) as GameObject;
				instantiatedAvatar.transform.position = allAvatarPosition[currentAvatarSlot].position;
				instantiatedAvatar.transform.rotation = allAvatarPosition[currentAvatarSlot].rotation;
				instantiatedAvatar.transform.parent = allAvatarPosition[currentAvatarSlot];
				
				// The older previousAvatar is destroyed and the avatar being left becomes
				// previousAvatar, so it stays visible while the world turns.
				if(previousAvatar!=null){
					Destroy(previousAvatar);
				}
				previousAvatar = currentAvatar;
				currentAvatar = instantiatedAvatar;
				
				PlayerBehaviour.instance.ChangeAvatarAnimation(currentAvatar);
				// Hides the right arrow when nothing remains to buy and this is the last unlocked
				// slot.
				if(unlockableAvatar.Count<=0 && unlockedAvatar.Count <= currentAvatarSlot+1)
				{
					button_Right.SetActive(false);
				}
			}else{
				
				tressureBox = Instantiate(tressureBoxPrefab) as GameObject;
				tressureBox.transform.position = allAvatarPosition[currentAvatarSlot].position;
				tressureBox.transform.rotation = allAvatarPosition[currentAvatarSlot].rotation;
				tressureBox.transform.parent = allAvatarPosition[currentAvatarSlot];
				
				if(previousAvatar!=null){
					Destroy(previousAvatar);
				}
				previousAvatar = currentAvatar;
				currentAvatar = tressureBox;
				// Null tells PlayerBehaviour no avatar is shown; Buy replaces Done so the box
				// cannot be selected.
				PlayerBehaviour.instance.ChangeAvatarAnimation(null);
				
				button_Buy.SetActive(true);
				button_Done.SetActive(false);
				button_Right.SetActive(false);
			}
			
			if(false == button_Left.activeSelf)
			{
				button_Left.SetActive(true);
				button_Left.animation.Play();
			}
		}else{
			
			if(currentAvatarSlot>0)
			{
				animation.Play("world turn right");
				
				currentAvatarSlot--;
								
				// Moving back from the box slot lands on the last unlocked avatar, so Done is
				// swapped back in for Buy.
				if(unlockedAvatar.Count>currentAvatarSlot)
				{
					GameObject instantiatedAvatar = Instantiate(unlockedAvatar[currentAvatarSlot]) as GameObject;
					instantiatedAvatar.transform.position = allAvatarPosition[currentAvatarSlot].position;
					instantiatedAvatar.transform.rotation = allAvatarPosition[currentAvatarSlot].rotation;
					instantiatedAvatar.transform.parent = allAvatarPosition[currentAvatarSlot];
					
					if(previousAvatar!=null){
						Destroy(previousAvatar);
					}
					previousAvatar = currentAvatar;
					currentAvatar = instantiatedAvatar;
					
					PlayerBehaviour.instance.ChangeAvatarAnimation(currentAvatar);
					
					button_Buy.SetActive(false);
					button_Done.SetActive(true);
					
					if(false == button_Right.activeSelf)
					{
						button_Right.SetActive(true);
						button_Right.animation.Play();
					}
				}
				
				if(currentAvatarSlot<=0)
				{
					button_Left.SetActive(false);
				}
			}

		}
		
	}
	
	/// <summary>
	/// Assigning parent keeps the world pose, so the world stays where the turn animation left it
	/// while worldToRotate is reset to identity and takes the world back as its child. The next
	/// turn therefore starts from an unrotated pivot.
	/// </summary>
	IEnumerator RotateWorldFinish()
	{
		allWorldObject.parent = null;
		yield return new WaitForSeconds(0.05f);
		
		ArrowButtonUngrey();
		
		worldToRotate.rotation = Quaternion.identity;
		allWorldObject.parent = worldToRotate;
		
		if(previousAvatar!=null){
			Destroy(previousAvatar);
		}
		
	}
	
	public void AvatarButtonPressed()
	{
		instrution_Image.SetActive(false);
			
		changingAvatar = true;
		// Parenting the avatar to the world makes it turn with the slots; SelectAvatarDone moves
		// it back under characterParent.
		currentAvatar.transform.parent = allWorldObject;
		camera_Animation.Play("AvatarZoomOut");
		
		if(currentAvatarSlot>0)
		{
			button_Left.SetActive(true);
			button_Left.animation.Play();
		}
		
		// The right arrow shows when something can still be bought or a later unlocked slot
		// exists.
		if(unlockableAvatar.Count>0 ||(currentAvatarSlot+1)<unlockedAvatar.Count)
		{
			button_Right.SetActive(true);
			button_Right.animation.Play();
		}
		button_Done.SetActive(true);
		button_Avatar.SetActive(false);
		
		topRight_IngameCoin.SetActive(true);
		currentCoin = PlayerPrefs.GetInt("ingame_coin");
		topRight_IngameCoin_Text.text = currentCoin.ToString();
		
		// 500 is the price BuyAvatar checks, and the grey Buy image shows when the player cannot
		// afford it.
		if(currentCoin >= 500)
		{
			button_Buy_Normal.SetActive(true);
			button_Buy_Grey.SetActive(false);
		}else{
			button_Buy_Normal.SetActive(false);
			button_Buy_Grey.SetActive(true);
		}
	}
	
	public void SelectAvatarDone()
	{
		// Ignored mid-rotation, so the slot and rotation are never saved while the world is still
		// turning.
		if(animation.isPlaying)
		{
			return;
		}
		
		if(!skipCameraZoom) //prevent zooming in for the first time
			camera_Animation.Play("AvatarZoomIn");
		else
			skipCameraZoom = false;
		
		instrution_Image.SetActive(true);
		
		PlayerPrefs.SetInt("currentAvatar",currentAvatarSlot);
		// The z rotation is stored so that Awake restores the same facing on the next run.
		PlayerPrefs.SetFloat("currentWorldRotationZ",allWorldObject.localEulerAngles.z);
		Debug.Log("Z : "+allWorldObject.localEulerAngles.z);
		
		currentAvatar.transform.parent = characterParent;
		
		changingAvatar = false;
		PlayerBehaviour.instance.ChangeAvatarDone();
		button_Left.SetActive(false);
		button_Right.SetActive(false);
		button_Done.SetActive(false);
		button_Avatar.SetActive(true);
		topRight_IngameCoin.SetActive(false);
	}
	
	public void BuyAvatar(){
		
		// currentCoin is the value read in AvatarButtonPressed and kept up to date here, not a
		// fresh PlayerPrefs read.
		if(currentCoin<500)
			return;
		int random = Random.Range(0,unlockableAvatar.Count);
		
		unlockedAvatar.Add(unlockableAvatar[random]);
		unlockedAvatarString.Add(unlockableAvatar[random].transform.name);
		unlockableAvatar.RemoveAt(random);
		
		PlayerPrefsX.SetStringArray("unlockedAvatarString",unlockedAvatarString.ToArray());
		
		
		tressureBox.transform.FindChild("box_01").gameObject.SetActive(false);
		tressureBox.transform.FindChild("box_explo").gameObject.SetActive(true);
		
		
		// Before the purchase the box sits at slot unlockedAvatar.Count, so after Add that index
		// holds the bought avatar; for example, with 3 unlocked and the box at slot 3, the new
		// avatar lands at index 3.
		GameObject instantiatedAvatar = Instantiate(unlockedAvatar[currentAvatarSlot]) as GameObject;
		instantiatedAvatar.transform.position = allAvatarPosition[currentAvatarSlot].position;
		instantiatedAvatar.transform.rotation = allAvatarPosition[currentAvatarSlot].rotation;
		instantiatedAvatar.transform.parent = allAvatarPosition[currentAvatarSlot];
		
		currentAvatar = instantiatedAvatar;
		
		PlayerBehaviour.instance.ChangeAvatarAnimation(currentAvatar);
		currentCoin-=500;
		PlayerPrefs.SetInt("ingame_coin",currentCoin);
		
		topRight_IngameCoin_Text.text = PlayerPrefs.GetInt("ingame_coin").ToString();
		
		audio.PlayOneShot(tressureBox_Explode);
		
		if(currentCoin >= 500)
		{
			button_Buy_Normal.SetActive(true);
			button_Buy_Grey.SetActive(false);
		}else{
			button_Buy_Normal.SetActive(false);
			button_Buy_Grey.SetActive(true);
		}
		
		button_Buy.SetActive(false);
		button_Done.SetActive(true);
		if(false == button_Right.activeSelf && unlockableAvatar.Count>0)
		{
			button_Right.SetActive(true);
			button_Right.animation.Play();
		}
	}
	
	/// <summary>
	/// Returns the live list rather than a copy, so changes made by callers affect this controller.
	/// </summary>
	public List<GameObject> GetUnlockedAvatar()
	{
		return unlockedAvatar;
	}
	
	private void ArrowButtonGrey()
	{
		// Setting mainTexture on a shared Material asset changes every renderer that uses it.
		button_Left_Material.mainTexture = left_Texture_Grey;
		button_Right_Material.mainTexture = right_Texture_Grey;

	}
	
	private void ArrowButtonUngrey()
	{
		button_Left_Material.mainTexture = left_Texture_Normal;
		button_Right_Material.mainTexture = right_Texture_Normal;
	}
	
	void OnGUI(){
	}
}
