using UnityEngine;

public class RandomTreeAnimationTime : MonoBehaviour {

	// Use this for initialization
	void Start () {
		// A random start within the clip length keeps the trees out of step.
		animation["Take 001"].time = Random.Range(0,animation["Take 001"].length);
	}
	
	// Update is called once per frame
	void Update () {
		
	}
}
