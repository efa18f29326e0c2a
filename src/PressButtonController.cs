using UnityEngine;

public class PressButtonController : MonoBehaviour {
	public GameObject button_Normal;
	public GameObject button_Pressed;

	// Use this for initialization
	void Start () {
	}
	
	// Update is called once per frame
	void Update ()
	{
	}

	/// <summary>
	/// Only renderers toggle; both objects stay active, so ButtonUnpressed restores the normal
	/// look.
	/// </summary>
	public void ButtonPressed()
	{
		button_Normal.renderer.enabled = false;
		button_Pressed.renderer.enabled = true;
	}

	public void ButtonUnpressed()
	{
		button_Normal.renderer.enabled = true;
		button_Pressed.renderer.enabled = false;
	}
}
