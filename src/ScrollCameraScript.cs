/*
 * Scrolls the object vertically with the first touch and, once no finger is down, eases it toward
 * a target height. Each drag move translates it by the finger's vertical delta times -scrollSpd
 * and stores a momentum offset in lerpPoint. Lifting or cancelling adds the current height,
 * turning that offset into an absolute target. Height stays at or below the starting y, and at or
 * above the bottom limit only when that limit is below -1.
 */
using UnityEngine;

public class ScrollCameraScript : MonoBehaviour
{
	private float lerpPoint;
	private float previousDeltaPos;
	
	private float scrollSpd = 0.03f;
	
	private float lerpForce = 1.2f;
	private float lerpSpeed = 0.9f;
	
	private float pixelFactor = 1.0f;
	
	public static ScrollCameraScript instance;
	
	private float maximunTopPos;
	private float maximunBtmPos;
	
	private void Awake()
	{
		// Only the first instance is kept; later ones leave it unchanged.
		if(instance == null)
		{
			instance = this;
		}
	}
	
	void Start () 
	{
		lerpPoint = transform.position.y;
		maximunTopPos = transform.position.y;
		
		// These values replace the field initializers.
		scrollSpd = 0.1f;
		
		lerpForce = 5;
		lerpSpeed = 0.9f;
	}

	public void SetMaximunBtmPos(float pos)
	{
		maximunBtmPos = pos;
	}
	
	// Update is called once per frame
	void Update () 
	{	
		if(Input.touchCount > 0)
		{
			switch (Input.GetTouch(0).phase) 
			{
				case TouchPhase.Began:
					lerpPoint = 0; // reset
					break;
				
				case TouchPhase.Moved:
					// With a 10 pixel upward move, lerpPoint becomes 10 * 1 * -5 = -50, while the
					// translate below moves -1 unit.
					lerpPoint = Input.GetTouch(0).deltaPosition.y * pixelFactor * -lerpForce;
					previousDeltaPos = Input.GetTouch(0).deltaPosition.y;
					
					
					transform.Translate(Vector3.up * Input.GetTouch(0).deltaPosition.y * pixelFactor * -scrollSpd);
					
					//Set the max position
					if(transform.position.y > maximunTopPos)
					{
						transform.position = new Vector3(transform.position.x, maximunTopPos, transform.position.z);
						lerpPoint = 0;
					}
					else if(maximunBtmPos >= -1)
					{
					}
					else
					{
						if(transform.position.y < maximunBtmPos)
						{
							transform.position = new Vector3(transform.position.x, maximunBtmPos, transform.position.z);
							lerpPoint = 0;
						}
					}
				
					break;
				
				case TouchPhase.Stationary:
					if(lerpPoint != 0)
					{
						// A held finger halves the offset each frame, from -50 to -25 and then
						// -12.5, until it drops to zero below 1.
						lerpPoint = lerpPoint / 2;
						if(Mathf.Abs(lerpPoint) < 1)
							lerpPoint = 0;
					}
					break;
				
				case TouchPhase.Canceled:
					lerpPoint += transform.position.y;
					break;
				
				case TouchPhase.Ended:
					lerpPoint += transform.position.y;
						
					break;
			}
		}
		else
		{
			// Covers a Time.deltaTime * lerpSpeed fraction of the remaining distance, so motion
			// slows near lerpPoint.
			transform.position = Vector3.Lerp(transform.position, new Vector3(transform.position.x, lerpPoint, transform.position.z), Time.deltaTime * lerpSpeed);
			
			//Set the max position
			if(transform.position.y > maximunTopPos)
			{
				transform.position = new Vector3(transform.position.x, maximunTopPos, transform.position.z);
				lerpPoint = maximunTopPos;
			}
			else if(maximunBtmPos >= -1)
			{
				
			}
			else
			{
				if(transform.position.y < maximunBtmPos)
				{
					transform.position = new Vector3(transform.position.x, maximunBtmPos, transform.position.z);
					lerpPoint = maximunBtmPos;
				}
			}
			
		}
	}
	
	void OnGUI() 
	{
	
	}
}
