/*
 * Shows the run's score draining into a saved coin total capped at 9999. Animation events drive
 * it: DropDownAnimationStarted shows the coin and reloads the saved total, and
 * DropDownAnimationFinished reads the score from its text, saves the capped sum at once and starts
 * counting. Update then moves one point per frame from score to coins until the score reaches
 * zero, then plays Idle.
 */
using UnityEngine;
using Prime31;
using UnityEngine.SocialPlatforms;


public class IngameCoinController : MonoBehaviour 
{
	public Transform ingame_coin_Renderer;

	public TextMesh currentScore_TextMesh;
	public TextMesh ingameCoin_TextMesh;

	public GameObject currentScore_Object;


	private int currentScore;
	private int ingame_Coin;
	private bool startCounting;

	// Use this for initialization
	void Start () {
		// check playerpref
		if(!PlayerPrefs.HasKey("ingame_coin"))
		{
			PlayerPrefs.SetInt("ingame_coin", 0);
			ingame_Coin = 0;
		}else{
			ingame_Coin = PlayerPrefs.GetInt("ingame_coin");
		}
		ingameCoin_TextMesh.text = ingame_Coin.ToString();
	}
	
	// Update is called once per frame
	void Update () {
	
		if(startCounting)
		{
			if(currentScore > 0)
			{
				currentScore--;
				ingame_Coin++;
				if(ingame_Coin > 9999)
				{
					ingame_Coin=9999;
				}
				currentScore_TextMesh.text = currentScore.ToString();
				ingameCoin_TextMesh.text = ingame_Coin.ToString();
				if(currentScore <= 0)
				{
					currentScore_Object.SetActive(false);
				}
			}else{
				startCounting = false;
				animation.Play("Idle");
			}
		}
	}

	/// <summary>
	/// Parses the on-screen score, so that text must hold a plain integer; for example, 9990 coins
	/// and a score of 25 save 9999 right away while the display counts up and stops at 9999.
	/// </summary>
	void DropDownAnimationFinished()	// gameobject animate object
	{
		currentScore = int.Parse(currentScore_TextMesh.text);

		if(currentScore > 0)
		{
			// update ingame coin and playerpref
			int newIngameCoin = ingame_Coin + currentScore;
			if(newIngameCoin > 9999)
			{
				newIngameCoin = 9999;
			}

			PlayerPrefs.SetInt("ingame_coin", newIngameCoin);

			startCounting = true;

			// play loop animation
			animation.Play("loop");
		}else{
			currentScore_Object.SetActive(false);

		}
	}

	void DropDownAnimationStarted()		// particle
	{
		ingame_coin_Renderer.renderer.enabled = true;
		ingame_Coin = PlayerPrefs.GetInt("ingame_coin");
		ingameCoin_TextMesh.text = ingame_Coin.ToString();
	}

}
