/*
 * Relays each ExploAnimationTrigger call to the assigned character's DieAnimationFinished.
 */
using UnityEngine;

public class ExploAnimation : MonoBehaviour
{

	public PlayerBehaviour Character;


	public void ExploAnimationTrigger ()
	{

		Character.DieAnimationFinished ();
	}
}
