using UnityEngine;

public class LeaderboardSetScore : MonoBehaviour 
{
    public TextMesh score;
	// Use this for initialization
	void Start () 
    {
        // GetInt returns 0 when no score has been saved yet.
        score.text = PlayerPrefs.GetInt("player_score").ToString();
	}
	
	// Update is called once per frame
	void Update () 
    {
	
	}
}
