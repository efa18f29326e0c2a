/*
 * Plays one of three random box animations on request, with a sound on the third, and removes the
 * box's parent object when its explosion ends.
 */
using UnityEngine;

public class BoxAnimationController : MonoBehaviour {
	
	public AudioClip boxanimation04_Sound;
	
	// Use this for initialization
	void Start () {
	
	}
	
	// Update is called once per frame
	void Update () {
	
	}
	
	public void RandomIdleAnimation()
	{
		int random = Random.Range(0,3);
		if(random == 0)
		{
			animation.Play("my_box_animation_01");	
		}else if(random == 1){
			animation.Play("my_box_animation_02");	
		}else if(random == 2){
			animation.Play("my_box_animation_03");	
			audio.PlayOneShot(boxanimation04_Sound);
		}
	}
	
	void BoxExplodeFinished()
	{
		// Destroys the parent, so the whole box hierarchy goes with it.
		Destroy(transform.parent.gameObject);		
	}
}
