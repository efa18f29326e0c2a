/*
 * Recycles a fixed set of leaderboard row objects as the view scrolls, so a long player list needs
 * no more rows than the pool holds. Each row registers itself in the shared waiting list on Awake,
 * and the fourteenth registration loads the player list from GameFacebook, pads it, and moves rows
 * into the active list, filling in their text, rank, highlight and picture. During FixedUpdate,
 * the first or last active row returns to the waiting list once it passes its distance checker and
 * is respawned at the opposite end. A row also shows a play icon for three seconds after GetVoice
 * hands out its clip.
 */
using UnityEngine;
using System.Collections.Generic;

public class LeaderboardController : MonoBehaviour
{
    /// <summary>
    /// Rows not currently placed; AddNewRank always takes index 0 from here.
    /// </summary>
    static private List<LeaderboardController> waitingPlayerRank;
    /// <summary>
    /// Placed rows ordered top to bottom: top spawns insert at 0 and bottom spawns append.
    /// </summary>
    static private List<LeaderboardController> activePlayerRank;
    static private List<GameFacebook.PlayerDetail> playerDetailList;
    /// <summary>
    /// topNumber is the list index the next top spawn will use, and btmNumber is the one the next
    /// bottom spawn will use; -1 means nothing has scrolled off the top yet, which also keeps
    /// bottom rows from being recycled.
    /// </summary>
    static int topNumber = -1;
    static int btmNumber = 0;
    /// <summary>
    /// Vertical gap per list index; it is negative so that higher ranks sit higher on screen.
    /// </summary>
    static float _SpawnDistance = -4;
    public static LeaderboardController instance;

    public Transform distanceChecker_Top;
    public Transform distanceChecker_Btm;
    public Material playerPictureMat;

    public int startingPosInList = 0;

    private bool isActive = false;

    public Texture2D emptyTexture;
    private bool pictureIsSet = false;

    private int currentPosInList = 0;

    public Transform play_Icon;
    public Transform speaker_Icon;

    public Transform baseBar;
    public Material base_Normal;
    public Material base_HighLight;

    public class PlayerRankObjects
    {
        public TextMesh name_Textmesh;
        public TextMesh score_Textmesh;
        public TextMesh rank_Textmesh;
    }

    private bool soundisPlaying = false;
    private float soundPlayingTimer = 0;

    private PlayerRankObjects playerRankObjects = new PlayerRankObjects();

    static bool maximunBtmPosFound = false;
    protected void Awake()
    {
        Application.targetFrameRate = 60;
        if (waitingPlayerRank == null)
        {
            waitingPlayerRank = new List<LeaderboardController>();
            activePlayerRank = new List<LeaderboardController>();
        }

        playerRankObjects.name_Textmesh = transform.FindChild("Name_Text").GetComponent<TextMesh>();
        playerRankObjects.score_Textmesh = transform.FindChild("Score_Text").GetComponent<TextMesh>();
        playerRankObjects.rank_Textmesh = transform.FindChild("Rank_Text").GetComponent<TextMesh>();

        // Inserts in ascending startingPosInList order: the index is the count of leading entries
        // with a smaller value, so an equal value goes before its match.
        int tempInt = 0;
        for (int i = 0; i < waitingPlayerRank.Count; i++)
        {
            if (startingPosInList > waitingPlayerRank[i].startingPosInList)
            {
                tempInt++;
            }
            else
            {
                break;
            }
        }
        waitingPlayerRank.Insert(tempInt ,this);

        // The row whose registration brings the pool to 14 starts the layout.
        if (waitingPlayerRank.Count >= 14)
        {
            GetLeaderBoardCompleted();
        }
    }

    private void Start() 
    {
        Handheld.StopActivityIndicator();
    }

    void GetLeaderBoardCompleted()
    {
        playerDetailList = GameFacebook.instance.GetPlayerDetailList();
        Debug.Log("playerDetailList : " + playerDetailList.Count);

        for (int i = 0; i < waitingPlayerRank.Count; i++)
        {
            Debug.Log("sort : " + i + " " + waitingPlayerRank[i].transform.name);
        }

        // Pads the list with placeholder entries to at least 20 so scrolling always has rows to
        // fill; a longer list is left as it is.
        while (playerDetailList.Count < 20)
        {
            GameFacebook.PlayerDetail pl = new GameFacebook.PlayerDetail();
            pl.player_Name = "No Name";
            pl.player_ID = "0000";
            pl.player_Score = 0;
            pl.player_Img = emptyTexture;

            playerDetailList.Add(pl);
        }

        // Lowest camera position: with 20 entries it is 20 * -4 + 7 = -73.
        ScrollCameraScript.instance.SetMaximunBtmPos((playerDetailList.Count * _SpawnDistance) + 7);


        // Places the first 14 list entries, indices 0 to 13, from the top down.
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
        AddNewRank(false);
    }

    /// <summary>
    /// Moves the first waiting row to the top or bottom of the active list, positions it by its
    /// list index, and fills it from playerDetailList when that index exists.
    /// </summary>
    public static void AddNewRank(bool onTop)
    {
        int listNo = 0;
        bool disableBtmSet = false;
        if (onTop)
        {
            listNo = topNumber;
            topNumber--;
        }
        else
        {
            listNo = btmNumber;
            btmNumber++;
            // Once the bottom index runs past the list, the row is pushed ten slots (40 units)
            // lower and left unfilled, keeping it out of view.
            if (btmNumber > playerDetailList.Count)
            {
                listNo += 10;
                disableBtmSet = true;
            }
        }

        LeaderboardController newRank = waitingPlayerRank[0];
        // Index 0 lands at y -9.5, and index 3 lands at -9.5 + 3 * -4 = -21.5.
        newRank.gameObject.transform.position = new Vector3(0, -9.5f + (listNo * _SpawnDistance), 0);
        newRank.isActive = true;
        newRank.currentPosInList = listNo;
        if (onTop)
        {
            activePlayerRank.Insert(0, newRank);
        }
        else
        {
            activePlayerRank.Add(newRank);
        }

        waitingPlayerRank.Remove(newRank);

        if (listNo < playerDetailList.Count && !disableBtmSet)
        {
            Debug.Log("set player detail : " + listNo + "   count : " + playerDetailList.Count);
            newRank.playerRankObjects.name_Textmesh.text = playerDetailList[listNo].player_Name;
            newRank.playerRankObjects.score_Textmesh.text = playerDetailList[listNo].player_Score.ToString();
            newRank.playerRankObjects.rank_Textmesh.text = (listNo + 1).ToString();

            // Highlights the row whose name equals the name stored under player_name.
            if (playerDetailList[listNo].player_Name == PlayerPrefs.GetString("player_name"))
            {
                newRank.baseBar.renderer.material = newRank.base_HighLight;
            }
            else
            {
                newRank.baseBar.renderer.material = newRank.base_Normal;
            }

            // A row left without a picture here is retried each FixedUpdate until the image
            // arrives.
            newRank.pictureIsSet = false;
            if (playerDetailList[listNo].player_Img != null)
            {
                newRank.playerPictureMat.mainTexture = playerDetailList[listNo].player_Img;
                newRank.pictureIsSet = true;
            }
        }
        else
        {

        }
    }

    private void FixedUpdate()
    {

        // Returns the icons to the speaker state three seconds after GetVoice started the clip.
        if (soundisPlaying)
        {
            soundPlayingTimer += Time.deltaTime;
            if (soundPlayingTimer >= 3f)
            {
                play_Icon.renderer.enabled = false;
                speaker_Icon.renderer.enabled = true;
                soundisPlaying = false;
            }
        }

        if (isActive)
        {
            // Only the bottom row can scroll out below, and only after a top row has been
            // recycled; it then takes the index just above the current top.
            if (topNumber >= 0 && this == activePlayerRank[activePlayerRank.Count - 1])
            {

                if (transform.position.y < distanceChecker_Btm.position.y)
                {
                    waitingPlayerRank.Add(activePlayerRank[activePlayerRank.Count - 1]);
                    activePlayerRank.Remove(activePlayerRank[activePlayerRank.Count - 1]);
                    btmNumber--;
                    isActive = false;
                    AddNewRank(true);
                    return;
                }
            }

            // The top row scrolling above its checker advances topNumber and reappears at the next
            // bottom index.
            if (this == activePlayerRank[0])
            {

                if (transform.position.y > distanceChecker_Top.position.y)
                {
                    topNumber++;
                    waitingPlayerRank.Add(activePlayerRank[0]);
                    activePlayerRank.Remove(activePlayerRank[0]);
                    isActive = false;
                    AddNewRank(false);
                }
            }
        }

        if (!pictureIsSet && currentPosInList < playerDetailList.Count && playerDetailList[currentPosInList].player_Img != null)
        {
            playerPictureMat.mainTexture = playerDetailList[currentPosInList].player_Img;
        }
    }

    /// <summary>
    /// Resets all shared state, so destroying any one row empties both lists and a reloaded scene
    /// starts over.
    /// </summary>
    private void OnDestroy()
    {
        Debug.Log("**OnDestroy");
        waitingPlayerRank.Clear();
        activePlayerRank.Clear();
        topNumber = -1;
        btmNumber = 0;
        maximunBtmPosFound = false;
    }

    /// <summary>
    /// Returns this row's clip, or null when the index is past the list, the ID is null or no clip
    /// exists; before a clip is returned, every active row's indicator is reset so only one row
    /// shows the play icon.
    /// </summary>
    public AudioClip GetVoice()
    {
        if (currentPosInList < playerDetailList.Count)
        {
            if (playerDetailList[currentPosInList].player_ID == null)
            {
                return null;
            }

            Debug.Log("NAME : " + playerRankObjects.name_Textmesh.text);
            for (int i = 0; i < activePlayerRank.Count; i++)
            {
                activePlayerRank[i].StopPlayingVoice();
            }
            if (playerDetailList[currentPosInList].player_AudioClip != null)
            {
                play_Icon.renderer.enabled = true;
                speaker_Icon.renderer.enabled = false;

                soundisPlaying = true;
                soundPlayingTimer = 0;
                return playerDetailList[currentPosInList].player_AudioClip;
            }
        }
        return null;
    }

    /// <summary>
    /// Calling this while idle does nothing, so GetVoice can call it on every active row.
    /// </summary>
    public void StopPlayingVoice()
    {
        if (!soundisPlaying)
        {
            return;
        }

        play_Icon.renderer.enabled = false;
        speaker_Icon.renderer.enabled = true;
        soundisPlaying = false;
    }
}
