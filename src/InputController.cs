using UnityEngine;

public class InputController : MonoBehaviour 
{
	// True while the touch steering wheel is held.
	public static bool sWheelPressed;
}
