/*
 * Forwards an animation-finished call to the end-game UI controller.
 */
using UnityEngine;

public class Animation_UI : MonoBehaviour {
	
	public EndGameUIController endGameUIController;
	
	void AnimationFinished(){
		endGameUIController.AnimationFinished();
	}
	
}
