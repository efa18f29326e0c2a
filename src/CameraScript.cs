/*
 * Moves the camera up after the player and tracks the player's x, clamped to -2 to 2. Once
 * following starts, a chasing line rises on its own at a growing speed and jumps up to the player,
 * and the camera eases toward it but never moves down.
 */
using UnityEngine;

public class CameraScript : MonoBehaviour
{

	public Transform player;
	private bool startFollow;
	public float followOffSet;
	public Animator cameraAnimation;
	private float playerOffSet;
	private float CameraOffSet;
	private float chasingLine;
	private Vector3 chasingLineOffSet;
	public Transform currentScore;
	private float chasingSpeed = 1.0f;

	// Use this for initialization
	void Start ()
	{
		startFollow = false;
		chasingLineOffSet = new Vector3 (transform.position.x, 0, transform.position.z);
	}

	// Update is called once per frame
	void Update ()
	{
		float check = player.position.x;
		// A player at x 3.1 gives the camera a target x of 2.
		if (check <= -2) {
			check = -2;
		} else if (check >= 2) {
			check = 2;
		}

		if (startFollow == true) {
			chasingLine += chasingSpeed * Time.deltaTime;
			// Speed starts at 1.0 and grows 0.2 per second, so it reaches the 7.5 cap after about
			// 32.5 seconds.
			if (chasingSpeed < 7.5f) {
				chasingSpeed += 0.2f * Time.deltaTime;
			}
			if (chasingSpeed > 7.5f)
				chasingSpeed = 7.5f;
		}


		if ((player.position.y - playerOffSet + CameraOffSet) > chasingLine) {
			chasingLine = (player.position.y - playerOffSet + CameraOffSet);
		}

		Vector3 newPos;
		float newPos2;

		if ((player.position.y - playerOffSet) > chasingLine) {
			newPos2 = player.position.y - playerOffSet;
			chasingLine = player.position.y - playerOffSet;
		} else {
			newPos2 = chasingLine;
		}
		if (startFollow && newPos2 > transform.position.y - CameraOffSet + followOffSet) {

			newPos = new Vector3 (check, newPos2 + CameraOffSet - (followOffSet), transform.position.z);
		} else {
			newPos = new Vector3 (check, transform.position.y, transform.position.z);
		}
		
		// Closes 3% of the remaining gap each frame.
		transform.position = Vector3.Lerp (transform.position, newPos, 0.03f);


	
	
	}

	public void GameOver ()
	{
		chasingSpeed = 0;
		startFollow = false;
	}

	public void CameraStartFollow ()
	{
		startFollow = true;
		// The line is kept at least 13.5 above the player, plus the camera y captured here.
		playerOffSet = -13.5f;
		CameraOffSet = transform.position.y;
	}

	public void SetAnimator ()
	{
		cameraAnimation.enabled = false;
		currentScore.renderer.enabled = true;

	}

}
