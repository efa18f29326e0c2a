using UnityEngine;

public class RandomLeafAnimationTime : MonoBehaviour {

	// Use this for initialization
	void Start () {
		animation["Take 001"].time = Random.Range(0,animation["Take 001"].length);
	}

	void OnEnable()
	{
		// Runs on every enable, so reactivated leaves restart at a random point in the clip.
		animation["Take 001"].time = Random.Range(0,animation["Take 001"].length);
		Debug.Log("Random leaf : "+animation["Take 001"].time);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
