using UnityEngine;

public class TouchSteeringWheel : MonoBehaviour
{
	public MainGameplay main;
	
	public bool visible = true;
	
    public Texture2D wheelTexture;
    public float maximumAngle = 500f;
	private float wheelSize = 256;

    public Vector2 deltaPivot = Vector2.zero;
    public float wheelFreeSpeed = 200f;

    const int InvalidTouchId = -1;

    float wheelAngle;
    int touchId = InvalidTouchId;
    bool wheelBeingHeld;
    Rect wheelPosition;
    Vector2 wheelCenter;
    float wheelTempAngle;
	
	void Start () 
	{
		// Screen widths from 801 to 1279 keep the default size of 256.
		if(Screen.width <= 800)
		{
			wheelSize = 190;
		}
		else if(Screen.width >= 1280 && Screen.width < 1750)
		{
			wheelSize = 270;
		}
		else if(Screen.width >= 1750)
		{
			wheelSize = 450;
		}
		
		
        wheelBeingHeld = false;
        wheelPosition = new Rect(10, Screen.height - wheelSize - 10, wheelSize, wheelSize);
        // GUI rects use a top-left origin while touches use bottom-left, so the center's y is
        // flipped into touch space.
        wheelCenter = new Vector2(wheelPosition.x + wheelPosition.width * 0.5f, Screen.height - wheelPosition.y - wheelPosition.height * 0.5f);
        wheelAngle = 0.0f;
	}
	
	
    public float GetAngle()
    {
        return wheelAngle;
    }
	
	void Update () 
	{
		if (wheelBeingHeld) 
		{
            InputController.sWheelPressed = true;
			
            Vector2 touchPoint;
            
            touchPoint = new Vector2();
			
            foreach(Touch touch in Input.touches)
            {
                if (touch.fingerId == touchId) 
				{
                    touchPoint = touch.position;
                    
                    if (touch.phase == TouchPhase.Ended || touch.phase == TouchPhase.Canceled) 
					{
                        wheelBeingHeld = false;
                    }
                }
            }
			
            // Vector2.Angle is unsigned (0 to 180), so the side of the center decides the sign of
            // the change.
            float touchAngle = Vector2.Angle(Vector2.up, touchPoint - wheelCenter);
			
			// Touches within 20 pixels of the center are ignored, because the angle swings wildly
			// there.
			if(Vector2.Distance(touchPoint, wheelCenter) > 20.0f) // Marim raza de rotire (ex. la degete de sus / jos in loc de doar pe exterior sa mearga rotirea asa mai multa sensibilitate)
			{
	            if (touchPoint.x > wheelCenter.x) 
				{
	                wheelAngle -= (touchAngle - wheelTempAngle);
	            } 
				else 
				{
	                wheelAngle += (touchAngle - wheelTempAngle);
	            }
			}
            
			
			// Set wheel limit
			if (wheelAngle > maximumAngle) 
			{
				wheelAngle = maximumAngle;
			} 
			else if (wheelAngle < -maximumAngle)
			{
				wheelAngle = -maximumAngle;
			}
			wheelTempAngle = touchAngle;
		} 
		else 
		{
            InputController.sWheelPressed = false;
			// The wheel isn't being held, so we must check to see if we should begin
			// interacting with it.
			foreach (Touch touch in Input.touches) 
			{
				if (touch.phase == TouchPhase.Began) 
				{
					// The touch y is flipped into GUI space to test against the wheel rect.
					if (wheelPosition.Contains(new Vector2(touch.position.x, Screen.height - touch.position.y)))
					{
						wheelBeingHeld = true;
						wheelTempAngle = Vector2.Angle(Vector2.up, touch.position - wheelCenter);
						touchId = touch.fingerId;
					}
				}
			}
			
			// Make the wheel turn back to the center, applying a "smoothing" since the velocity will be slower
			// the closer the wheel is to the center.
			if (!Mathf.Approximately(0.0f, wheelAngle)) 
			{
				float speed = wheelFreeSpeed * Time.deltaTime;
				if (Mathf.Abs(speed) > Mathf.Abs(wheelAngle))	
				{
					wheelAngle = 0.0f;
					// Returning here skips the steering update for one frame.
					return;
				}
				
				if (wheelAngle > 0.0f) 
				{
					wheelAngle -= speed;
				} 
				else 
				{
					wheelAngle += speed;
				}
			}
		}
		
		
		// DEVICE SETUP FOR SENSITIFITY ON STEERING
		if(main.vController.vehicleSpeed >= 0 && main.vController.vehicleSpeed < 25) // 0 100, 25 16, 50 8, 80+ 5 (duci masina in fata voltangi stanga (rotirea ei)
		{ // 25 = 16 
			main.vController.steer = -(wheelAngle * 1 / ((maximumAngle / 2f))) * 0.7f;
		}
		else if(main.vController.vehicleSpeed >= 25 && main.vController.vehicleSpeed < 50)
		{ 
			main.vController.steer = -(wheelAngle * 1 / ((maximumAngle / 2f))) * 0.5f;
		}
		else if(main.vController.vehicleSpeed >= 50 && main.vController.vehicleSpeed < 80)
		{ // 50 = 8
			main.vController.steer = -(wheelAngle * 1 / ((maximumAngle / 2f))) * 0.3f;
		}
		else if(main.vController.vehicleSpeed >= 80)
		{ // 80 = 5
			main.vController.steer = -(wheelAngle * 1 / ((maximumAngle / 2f))) * 0.1f;
		}
		
		
	}
	

	
	void OnGUI () 
	{
		if (visible) 
		{
			Matrix4x4 savedMatrix = GUI.matrix;
			
			// The wheel is drawn rotated by the negative of the angle; the GUI matrix is saved and
			// restored so other GUI is not rotated.
			GUIUtility.RotateAroundPivot(-wheelAngle, wheelPosition.center + deltaPivot);
			GUI.DrawTexture(wheelPosition, wheelTexture);
			
			// Reset the GUIMatrix
			GUI.matrix = savedMatrix;
		}
	}

}
