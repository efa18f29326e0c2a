/*
 * Pools obstacle objects, each a pair of branches with a randomly chosen avatar and an optional
 * voice clip, and places them upward at fixed spacing. Each instance joins the shared waiting list
 * in Start and builds its avatar in Init; the tenth registration calls PrepareGameStart, which
 * places nine through setNewObstacle and leaves one in reserve. With the default delete argument,
 * each later setNewObstacle call places the reserved one above the rest and then returns the
 * oldest active obstacle to the waiting list. StartGame starts the avatar loop animations, and
 * FixedUpdate awards a score and plays the voice once an obstacle drops below the player.
 */
using UnityEngine;
using System.Collections.Generic;

public class SpawningObstacles : MonoBehaviour 
{
    /// <summary>
    /// Unplaced obstacles; setNewObstacle always takes index 0.
    /// </summary>
    static private List<SpawningObstacles> waitingObstacles;
    static private List<SpawningObstacles> activeObstacles;
    static private List<GameFacebook.PlayerDetail> playerDetailList;
    /// <summary>
    /// Vertical gap: 20 for the first ten branches and 19 after that.
    /// </summary>
    static int spawnDistance = 20;
    /// <summary>
    /// Index of the next obstacle, used for its height; branchNumber counts calls since
    /// PrepareGameStart and, being incremented first, runs one ahead.
    /// </summary>
    static int obstacleNumber = 0;

    static bool gameIsStarted = false;

    static int branchNumber = 0;

    public AudioSource audio_Source;
    public Transform playerPos;

    public Animation chickenAnimation;
    public GameObject chickenObject;
    public Transform playerImage;
    public Animation animation_Image;

    public Transform branchLeftParent;
    public Transform branchRightParent;

    public List<GameObject> branchLeft;
    public List<GameObject> branchRight;

    public List<Transform> chickenPos_Left;
    public List<Transform> chickenPos_Right;
    protected int this_ObstacleNumber;
    private bool isActiveObstacle = false;
    private bool soundPlayed = false;

    public GameObject characterPrefab;
    public Transform pivot;

    /// <summary>
    /// Shared avatar choices, built once by the first Init and dropped in OnDestroy.
    /// </summary>
    static private List<GameObject> unlockedAvatar;

    public GameObject defaultCow;
    public GameObject defaultChicken;

    private void Start()
    {
        if (waitingObstacles == null)
        {
            waitingObstacles = new List<SpawningObstacles>();
            activeObstacles = new List<SpawningObstacles>();
        }

        waitingObstacles.Add(this);

        Init();

        // Each new instance clears the started flag, so animation waits for a later StartGame
        // call.
        gameIsStarted = false;

        if (GameFacebook.instance == null)
        {
            GameFacebook.GetGameFacebook();
        }
        playerDetailList = GameFacebook.instance.GetPlayerDetailList();

        audio_Source.pitch = 1.4f;

        // The tenth registration lays out the course.
        if (waitingObstacles.Count >= 10)
        {
            PrepareGameStart();
        }
    }
    private void Init()
    {
        // Copies the unlocked avatars and adds defaultCow when none of them is named Cow Parent
        // 05.
        if (unlockedAvatar == null)
        {
            unlockedAvatar = new List<GameObject>();
            List<GameObject> loadedUnlockedAvatars = AvatarController.instance.GetUnlockedAvatar();
            bool haveCowAvatar = false;
            for (int i = 0; i < loadedUnlockedAvatars.Count; i++)
            {
                Debug.Log("i : " + loadedUnlockedAvatars[i].name);
                unlockedAvatar.Add(loadedUnlockedAvatars[i]);
                if (loadedUnlockedAvatars[i].name == "Cow Parent 05")
                {
                    haveCowAvatar = true;
                    Debug.Log("Got Cow");
                }
            }

            if (!haveCowAvatar)
            {
                Debug.Log("No Cow");
                unlockedAvatar.Add(defaultCow);
            }
        }

        // Moves the pivot onto this object first, since it may still be a child of the previous
        // avatar that is destroyed below.
        pivot.parent = transform;
        pivot.localScale = new Vector3(0.2f,0.2f,0.2f);
        int characterNumber = Random.Range(0, unlockedAvatar.Count);
        GameObject ch = (GameObject)Instantiate(unlockedAvatar[characterNumber], transform.position, Quaternion.identity);
        if (chickenObject != null)
        {
            Destroy(chickenObject);
        }
        chickenObject = ch;

        pivot.parent = chickenObject.transform;
        pivot.localPosition = new Vector3(0,0,0);

        ch.transform.parent = transform;

        // The avatar prefab needs a child named normal with an Animation.
        chickenAnimation = ch.transform.FindChild("normal").GetComponent<Animation>();
    }
    static public void PrepareGameStart()
    {
        // Resets both counters so the first placement is obstacle 0 at height 18.
        obstacleNumber = 0;
        branchNumber = 0;
        
        setNewObstacle(false);
        setNewObstacle(false);
        setNewObstacle(false);
        setNewObstacle(false);
        setNewObstacle(false);
        setNewObstacle(false);
        setNewObstacle(false);
        setNewObstacle(false);
        setNewObstacle(false);
    }

    protected void Awake()
    {
    }


    static public void setNewObstacle(bool delete = true)
    {
        branchNumber++;

        // Re-runs Init, giving the reused obstacle a fresh random avatar.
        SpawningObstacles newObstacles = waitingObstacles[0];

        newObstacles.Init();

        // Worked heights: call 1 puts obstacle 0 at 18, call 10 puts obstacle 9 at 198, call 11
        // puts obstacle 10 at 200 + 18 = 218, and call 12 puts obstacle 11 at 237 because
        // spawnDistance is 19 by then.
        if (branchNumber <= 10)
        {
            newObstacles.gameObject.transform.position = new Vector3(Random.Range(-8f, 8f), (obstacleNumber * spawnDistance) + 18, 0);
        }
        else
        {
             newObstacles.gameObject.transform.position = new Vector3(Random.Range(-8f, 8f), 200 + ((obstacleNumber - 10) * spawnDistance) + 18, 0);
        } 


        newObstacles.isActiveObstacle = true;
        newObstacles.soundPlayed = false;

        newObstacles.animation_Image.Play("Idle");

        newObstacles.animation_Image.gameObject.SetActive(false);

        // From the eleventh branch on, spacing drops to 19 and the branch parents sit 15.3 from
        // the centre instead of 16; the new spacing takes effect on the next call.
        if (branchNumber <= 10)
        {
            spawnDistance = 20;

            newObstacles.branchLeftParent.localPosition = new Vector3(16f, newObstacles.branchLeftParent.localPosition.y, newObstacles.branchLeftParent.localPosition.z);
            newObstacles.branchRightParent.localPosition = new Vector3(-16f, newObstacles.branchRightParent.localPosition.y, newObstacles.branchRightParent.localPosition.z);
        }
        else
        {
            spawnDistance = 19;

            newObstacles.branchLeftParent.localPosition = new Vector3(15.3f, newObstacles.branchLeftParent.localPosition.y, newObstacles.branchLeftParent.localPosition.z);
            newObstacles.branchRightParent.localPosition = new Vector3(-15.3f, newObstacles.branchRightParent.localPosition.y, newObstacles.branchRightParent.localPosition.z);
        } 

        // Hides every branch, then shows one random branch from indices 0 to 3 on each side; the
        // loop uses branchLeft.Count for both lists.
        for (int i = 0; i < newObstacles.branchLeft.Count; i++)
        {
            newObstacles.branchLeft[i].SetActive(false);
            newObstacles.branchRight[i].SetActive(false);
        }

        int activeBranch = Random.Range(0, 4);
        int activeBranch2 = Random.Range(0, 4);
        newObstacles.branchLeft[activeBranch].SetActive(true);
        newObstacles.branchRight[activeBranch2].SetActive(true);

        // The avatar sits on the right or left side, at the anchor matching that side's shown
        // branch.
        int randomNumber = Random.Range(0, 2);

        if (randomNumber == 0)
        {
            newObstacles.chickenObject.transform.parent = newObstacles.branchRightParent;
            newObstacles.chickenObject.transform.localPosition = newObstacles.chickenPos_Right[activeBranch2].localPosition;
            newObstacles.chickenObject.transform.localScale = new Vector3(-0.19f, 0.19f, 0.19f);
        
            
            Debug.Log("set scale1");
        }
        else
        {
            newObstacles.chickenObject.transform.parent = newObstacles.branchLeftParent;
            newObstacles.chickenObject.transform.localPosition = newObstacles.chickenPos_Left[activeBranch].localPosition;
            newObstacles.chickenObject.transform.localScale = new Vector3(-0.19f, 0.19f, 0.19f);
        
            
            Debug.Log("set scale2");
        }



        activeObstacles.Add(newObstacles);
        waitingObstacles.Remove(newObstacles);

        // The avatar and voice appear only when GameFacebook holds audio; otherwise the avatar is
        // hidden.
        if (GameFacebook.instance.GetAudioListCount() > 0 && (obstacleNumber) % 1 == 0)
        {
            newObstacles.chickenObject.SetActive(true);

            // Integer range from 2 up to count minus 1, so with five entries the index is 2, 3 or
            // 4.
            int audioIndex = Random.Range(2, GameFacebook.instance.GetAudioListCount());
            Texture2D img = GameFacebook.instance.GetImageFromList(audioIndex);
            if (img != null)
            {
                newObstacles.playerImage.renderer.material.mainTexture = GameFacebook.instance.GetImageFromList(audioIndex);
            }


            // With more than two entries, the clip matches the picked index; otherwise it comes
            // from index 0 for ChickenAvatar-tagged avatars and from index 1 for the rest, at a
            // lower pitch.
            if (GameFacebook.instance.GetAudioListCount() > 2)
            {
                newObstacles.audio_Source.clip = GameFacebook.instance.GetAudioFromList(audioIndex);
                newObstacles.audio_Source.pitch = 1.4f;
            }
            else
            {
                if (newObstacles.chickenObject.tag == "ChickenAvatar")
                {
                    newObstacles.audio_Source.clip = GameFacebook.instance.GetAudioFromList(0);
                    newObstacles.audio_Source.pitch = 1.4f;
                }
                else
                {
                    newObstacles.audio_Source.clip = GameFacebook.instance.GetAudioFromList(1);
                    newObstacles.audio_Source.pitch = 1f;
                }
            }



            // Obstacles placed after StartGame start their loop here, since StartGame only reached
            // those already in the lists.
            if (gameIsStarted)
            {

                newObstacles.chickenAnimation.Play("loop 01");
            }
        }
        else
        {
            newObstacles.chickenObject.SetActive(false);
        }

        newObstacles.this_ObstacleNumber = obstacleNumber;
        obstacleNumber++;

        // Recycles the oldest active obstacle, keeping the active count steady; PrepareGameStart
        // passes false to build up the initial nine.
        if (delete)
        {
            waitingObstacles.Add(activeObstacles[0]);
            activeObstacles.Remove(activeObstacles[0]);
        }
    }

    /// <summary>
    /// Sets the started flag and starts the loop on every pooled avatar, whether waiting or active.
    /// </summary>
    static public void StartGame()
    {
        gameIsStarted = true;
        if (waitingObstacles.Count > 0)
        {
            for (int i = 0; i < waitingObstacles.Count; i++)
            {
                if (waitingObstacles[i].chickenAnimation != null)
                {
                    waitingObstacles[i].chickenAnimation.Play("loop 01");
                }
            }
        }

        if (activeObstacles.Count > 0)
        {
            for (int i = 0; i < activeObstacles.Count; i++)
            {
                if (activeObstacles[i].chickenAnimation != null)
                {
                    activeObstacles[i].chickenAnimation.Play("loop 01");
                }
            }
        }
    }

    static public void GameOver()
    {

    }

    /// <summary>
    /// Removes this instance from the pool and drops the shared avatar list so that the next Init
    /// rebuilds it.
    /// </summary>
    protected void OnDestroy()
    {
        if (waitingObstacles != null)
        {
            if (waitingObstacles.Contains(this))
            {
                waitingObstacles.Remove(this);
            }
        }
        if (activeObstacles != null)
        {
            if (activeObstacles.Contains(this))
            {
                activeObstacles.Remove(this);
            }
        }

        if(unlockedAvatar != null)
        {
            unlockedAvatar.Clear();
            unlockedAvatar = null;
        }
    }
    private void FixedUpdate()
    {
        if (gameIsStarted)
        {
            if (!chickenAnimation.isPlaying)
            {
                chickenAnimation.Play("loop 01");
            }
        }

        // After the voice has played, the image animation Take 0010 restarts whenever it finishes.
        if (soundPlayed)
        {
            if (!animation_Image.isPlaying)
            {
                animation_Image.Play("Take 0010");
            }
        }

        // Once the obstacle drops below the player, the score rises; with a clip, the image shows,
        // the voice plays and soundPlayed is set, which closes this branch until setNewObstacle
        // clears it.
        if (isActiveObstacle && !soundPlayed)
        {
            if (transform.position.y < playerPos.position.y)
            {
                PlayerBehaviour.instance.AddScore();
                if (audio_Source.clip != null)
                {
                    animation_Image.gameObject.SetActive(true);

                    animation_Image.Play("Take 001");
                    
                    audio_Source.Play();
                    Debug.Log("audio_Source.Play();");
                    soundPlayed = true;
                }
            }
        }
    }
}
