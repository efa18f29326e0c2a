using UnityEngine;

public class AvatarButtonController : MonoBehaviour {
	float timer;
	float nextTime = 2f;
	
	bool startCountDown;
	
	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update () {
	
		if(startCountDown)
		{
		timer+=Time.deltaTime;
		if(timer > nextTime){	
			animation.Play();
			startCountDown=false;
			}
		}
		// When idle, waits a random 0 to 3 s before playing the default animation again.
		if(!animation.isPlaying && !startCountDown)
		{
			nextTime = Random.Range(0f,3f);
			timer=0f;
			startCountDown = true;
		}
	}
}
