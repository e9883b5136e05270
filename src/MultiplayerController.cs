/*
 * Drives the local copy of another player's bus from messages raised by GoogleGPGSAgent.
 * OnMessageReceived acts only on messages whose sender equals participant_id. It switches on the
 * first byte and either stores position, rotation and velocity targets or sets blinker, headlight,
 * brake and horn state; other type bytes are ignored. LateUpdate then eases the bus toward the
 * stored targets each frame, spins the wheels and flashes the blinkers. The handler is attached
 * only between OnEnable and OnDisable, and Awake needs a GameObject named Main that carries
 * MainGameplay.
 */
using UnityEngine;

public class MultiplayerController : MonoBehaviour 
{
	public MainGameplay main;
	
	// AUTOBUZUL CELUILALT JUCATOR
	public Transform CenterOfMass;
	public TextMesh player_name;
	

    /// <summary>
    /// Recreated for each vector message; the field holds only the latest one.
    /// </summary>
    private UnitySerializer dsrlzr; // DESERIALIZER
	
	/// <summary>
	/// Set by the spawning code; messages from any other sender are ignored here.
	/// </summary>
	[HideInInspector]
	public string participant_id;
	


    /// <summary>
    /// The three targets start as the current pose and zero velocity, so the first LateUpdate eases
    /// toward where the bus already is, not toward default zero values.
    /// </summary>
    [HideInInspector]
    public Vector3 syncPosition;
	[HideInInspector]
    public Quaternion syncRotation;
	[HideInInspector]
    public Vector3 syncVelocity;
	
	public AudioSource sound_horn;
	
	/// <summary>
	/// Start time of the current one-second blink cycle, renewed in LateUpdate.
	/// </summary>
	float last_update_blinkers;
	[HideInInspector]
	public bool 
	leftBlinkers,
	rightBlinkers;
	public GameObject projection_light;
	/// <summary>
	/// 0 off, 1 low beam, 2 high beam, as applied by Headlights.
	/// </summary>
	[HideInInspector]
	public int headlight_phase;
	
	public VehicleLight[] stops;
	
	public VehicleLight[] blinkers_left;
	public VehicleLight[] blinkers_right;
	
	public VehicleLight[] low_beam, high_beam;
	
	public VehicleLight[] rear_lights;
	
	public Transform Wheel_FL, Wheel_FR, Wheel_RL, Wheel_RR;
	
    void Awake () 
	{
		main = GameObject.Find("Main").GetComponent("MainGameplay") as MainGameplay;
		
        // Rigidbody.centerOfMass is in local space, so the world position of CenterOfMass is taken
        // into the bus's space.
        rigidbody.centerOfMass = transform.InverseTransformPoint(CenterOfMass.position);
		
		syncPosition 	= rigidbody.position;
		syncRotation 	= rigidbody.rotation;
		syncVelocity	= Vector3.zero;
    }
    
    void Start() 
	{
        // Everything starts dark when the bus spawns.
        Blinkers(0, false);
        Headlights(0);
        RearLights(false);
		StopLights(false);
    }
    
    void OnEnable () 
	{
        GoogleGPGSAgent.OnMessageReceived += OnMessageReceived;
    }
    void OnDisable () 
	{
        GoogleGPGSAgent.OnMessageReceived -= OnMessageReceived;
    }

// THE MOST IMPORTANT DELEGATE IN THIS PROJECT, where all these values are synced (most important or fast synced)
    void OnMessageReceived (string senderParticipantId, byte[] byteArray) 
	{
        // Empty or missing payloads are dropped before the type byte is read.
        if(byteArray == null || byteArray.Length == 0)
		{
			return;
		}
		
        if(senderParticipantId == participant_id)
		{
			// RECEIVE FROM OWNER POSITION INFORMATION (EVERY 0.1 seconds)
			if(byteArray[0] == 0)
			{
				// The first byte is the message type; RemoveIdentifier strips it before the
				// vector is deserialized.
				dsrlzr = new UnitySerializer(RemoveIdentifier(byteArray));
				syncPosition = dsrlzr.DeserializeVector3();
			}
			
			// RECEIVE FROM OWNER EULER ANGLES INFORMATION ROTATION (EVERY 0.1 seconds)
			else if(byteArray[0] == 1)
			{
				dsrlzr = new UnitySerializer(RemoveIdentifier(byteArray));
				// Rotation travels as Euler angles and is rebuilt into a quaternion here.
				syncRotation = Quaternion.Euler(dsrlzr.DeserializeVector3());
			}
			
			// RECEIVE FROM OWNER VELOCITY INFORMATION (EVERY 0.1 seconds)
			else if(byteArray[0] == 2)
			{
				dsrlzr = new UnitySerializer(RemoveIdentifier(byteArray));
				syncVelocity = dsrlzr.DeserializeVector3();
			}
			
			// RECEIVE TURN SIGNALS INFORMATION
			else if(byteArray[0] == 4)
			{
				// Bytes 1 and 2 carry left and right; any nonzero value means on, and shorter
				// messages are dropped.
				if(byteArray.Length < 3)
				{
					return;
				}
				
				if(byteArray[1] == 0)
				{
					leftBlinkers = false;
				}
				else
				{
					leftBlinkers = true;
				}
				
				if(byteArray[2] == 0)
				{
					rightBlinkers = false;
				}
				else
				{
					rightBlinkers = true;
				}
			}
			
			// RECEIVE HEADLIGHTS INFORMATION
			else if(byteArray[0] == 5)
			{
				if(byteArray.Length < 2)
				{
					return;
				}
				
				// The received byte is stored and then advanced one step by HeadlightSwitch, so a
				// received 1 ends in Headlights(2), high beam. Values above 2 leave the lamps
				// unchanged.
				headlight_phase = byteArray[1];
				
				HeadlightSwitch();
			}

			// RECEIVE STOP LIGHTS INFORMATION
			else if(byteArray[0] == 6)
			{
				if(byteArray.Length < 2)
				{
					return;
				}
				
				if(byteArray[1] == 0)
				{
					StopLights(false);
				}
				else
				{
					StopLights(true);
				}
			}
			
			// RECEIVE HORN
			else if(byteArray[0] == 9)
			{
				if(byteArray.Length < 2)
				{
					return;
				}
				
				if(byteArray[1] == 0)
				{
					Horn(false);
				}
				else
				{
					Horn(true);
				}
			}
		}
    }
	
	private byte[] RemoveIdentifier(byte[] bytes)
	{
		// Copies everything after the type byte; a 13-byte message yields 12 bytes. Callers have
		// already rejected empty arrays.
		byte[] new_bytes = new byte[bytes.Length-1];
		
		for(int i=0; i<new_bytes.Length; i++)
		{
			new_bytes[i] = bytes[1+i];
		}
		
		return new_bytes;
	}
	
	
	
	
	// ---------------------------------------- FUNCTIONS (BLINKERS, HEADLIGHTS AND OTHER */ FOR ALL LIGHTS !!!
	
	public void StopLights(bool on)
	{
		for(int i=0; i<stops.Length; i++)
		{
			stops[i].TurnLight(on);
		}
	}
	
	void LateUpdate()
	{
		// FIRST A DISTANCE CHECK (distance from my local vehicle to this one)
		float distance = Vector3.Distance(transform.position, main.vehicle.transform.position);
		
		// Farther than 1 unit from the local bus, physics is switched off and the transform moves
		// 10% of the remaining gap per frame; 10 units away becomes 9 after one frame. Nearer, the
		// rigidbody stays dynamic and its velocity is eased as well.
		if (distance > 1) // APPLY EXTRAPOLATION
		{ 
			rigidbody.isKinematic = true;
			
			transform.position = Vector3.Lerp(transform.position, syncPosition, 0.1f);
			
			transform.rotation = Quaternion.Lerp(transform.rotation, syncRotation, 0.1f);
		}
		else // INTERPOLATION
		{
			rigidbody.isKinematic = false;
			
			rigidbody.position = Vector3.Lerp(rigidbody.position, syncPosition, 0.1f);
			
			rigidbody.rotation = Quaternion.Lerp(rigidbody.rotation, syncRotation, 0.1f);
			
			rigidbody.velocity = Vector3.Lerp(rigidbody.velocity, syncVelocity, 0.1f);
		}
		
        // Visual effects, rotate wheels around
        // along their rolling axis.
		if(distance < 50)
		{
	        // Wheels spin only within 50 units; each frame they turn speed × 4.5 degrees about
	        // local x, with the sign flipped on the right-side wheels. At speed 10 that is 45
	        // degrees per frame.
	        Wheel_FL.Rotate(
	            new Vector3(
	                (rigidbody.velocity.magnitude) * 4.5f, 
	                0.0f, 
	                0.0f));
	
	        Wheel_FR.Rotate(
	            new Vector3(
	                (-rigidbody.velocity.magnitude) * 4.5f, 
	                0.0f,
	                0.0f));
	
	        Wheel_RL.Rotate(
	            new Vector3(
	                (rigidbody.velocity.magnitude) * 4.5f, 
	                0.0f,
	                0.0f));
	
	        Wheel_RR.Rotate(
	            new Vector3(
	                (-rigidbody.velocity.magnitude) * 4.5f, 
	                0.0f,
	                0.0f));
		}
		
		
		// Within each cycle the lamps stay off for the first 0.65 s and on until the reset; a
		// cycle starting at t=5 is dark until 5.65 and lit until 6.0. Left takes priority when
		// both flags are set.
		if(leftBlinkers) // A amplasat semnalul de blinkers!!!
		{
			if(Time.time - last_update_blinkers >= 0.65f)
			{
				Blinkers(-1, true);
			}
			else
			{
				Blinkers(-1, false);
			}
		}
		else if(rightBlinkers)
		{
			if(Time.time - last_update_blinkers >= 0.65f)
			{
				Blinkers(1, true);
			}
			else
			{
				Blinkers(1, false);
			}
		}
		
		// Starts a new cycle once a full second has passed.
		if(Time.time - last_update_blinkers >= 1.00f)
		{
			last_update_blinkers = Time.time;
		}
	}
	



	
	public void Horn(bool on)
	{
		if(on)
		{
			sound_horn.Play();
		}
		else
		{
			sound_horn.Stop();
		}
	}

	
	// -----------   BLINKERS ------------
	
	// LEFT = -1 * DIR (dir = 1)
	// RIGHT = 1 * DIR (dir = 1)
	public void TurnSignals(int dir)
	{
		// The opposite side's lamps are turned off first; LateUpdate then flashes the chosen side.
		// Values other than -1, 0 and 1 change nothing.
		if(dir == -1) // LEFT
		{
			Blinkers(1, false);
			leftBlinkers = true;
			rightBlinkers = false;
		}
		else if(dir == 0)
		{
			Blinkers(0, false); // STOP SIGNALS
			leftBlinkers = false;
			rightBlinkers = false;
		}
		else if(dir == 1) // RIGHT
		{
			Blinkers(-1, false);
			rightBlinkers = true;
			leftBlinkers = false;
		}
		
	}
	
	// dir = -1 LEFT, dir = 1 RIGHT, dir = 0 ALL OFF
	public void Blinkers(int dir, bool b)
	{
		// Each call touches only the side named; dir 0 also clears both flags, so LateUpdate stops
		// flashing.
		if(dir == -1) // LEFT
		{
			for(int i=0; i<blinkers_left.Length; i++)
			{
				blinkers_left[i].TurnLight(b);
			}
		}
		else if(dir == 1)
		{
			for(int i=0; i<blinkers_right.Length; i++)
			{
				blinkers_right[i].TurnLight(b);
			}
		}
		else if(dir == 0)
		{
			for(int i=0; i<blinkers_right.Length; i++)
			{
				blinkers_right[i].TurnLight(false);
			}
			
			for(int i=0; i<blinkers_left.Length; i++)
			{
				blinkers_left[i].TurnLight(false);
			}

			leftBlinkers = false;
			rightBlinkers = false;
		}
	}

	
	
	// ------------------ HEADLIGHTS --------------
	
	public int HeadlightSwitch ()
	{
		// OFF -> LB -> HB -> OFF
		if (headlight_phase == 0)
		{ // Low beam!!!!!!
			Headlights(1);
		}
		else if (headlight_phase == 1) 
		{
			Headlights(2);
		}
		else if (headlight_phase == 2)
		{ // OFF
			Headlights(0);
		}
		
		// Headlights has already stored the new phase, so this returns the phase just applied.
		return headlight_phase;
	}
	
	
	private void Headlights(int phase)
	{
		if(phase == 0)
		{
			projection_light.SetActive(false);
			
			for(int i=0; i<low_beam.Length; i++)
			{
				low_beam[i].TurnLight(false);
			}
			for(int i=0; i<high_beam.Length; i++)
			{
				high_beam[i].TurnLight(false);
			}
		}
		else if(phase == 1) // LOW BEAM
		{
			// Low beam pitches the projector to 10 degrees about x with a 15-unit far clip; high
			// beam uses 5 degrees and 50 units.
			projection_light.SetActive(true);
			projection_light.transform.eulerAngles = new Vector3 (10, projection_light.transform.eulerAngles.y, projection_light.transform.eulerAngles.z);
			projection_light.gameObject.GetComponent<Projector>().farClipPlane = 15;
			
			
			for(int i=0; i<low_beam.Length; i++)
			{
				low_beam[i].TurnLight(true);
			}
		}
		else if(phase == 2)
		{
			projection_light.SetActive(true);
			projection_light.transform.eulerAngles = new Vector3 (5, projection_light.transform.eulerAngles.y, projection_light.transform.eulerAngles.z);
			projection_light.gameObject.GetComponent<Projector>().farClipPlane = 50;
			
			for(int i=0; i<high_beam.Length; i++)
			{
				high_beam[i].TurnLight(true);
			}
		}
		
		// Recorded last, after the lamps match the phase.
		headlight_phase = phase;
	}
	
	
	// ------------------ REAR LIGHTS ----------------	
	public void RearLights(bool on)
	{
		for(int i=0; i<rear_lights.Length; i++)
		{
			rear_lights[i].TurnLight(on);
		}
	}
	
	
	
}
