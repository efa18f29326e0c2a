/*
 * Keeps the first instance alive and playing across scene loads; later copies destroy themselves.
 */
using UnityEngine;

public class DontDestroyMusic1 : MonoBehaviour {

	private static DontDestroyMusic1 instance; 

	// Use this for initialization
	void Start () {

		if (instance == null)
		{
			instance = this;
			DontDestroyOnLoad(instance);
			audio.Play();
		}
		else{
			Destroy (gameObject);
		}

	}
	

}
