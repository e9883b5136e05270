using UnityEngine;

/// <summary>
/// Broadcasts the local bus and tracks up to 8 remote players, storing id, name and XP in players
/// and the bus in vehicles under the same index.
/// </summary>
public class MultiplayerMain : MonoBehaviour 
{
	// SPAWN POSITIONS
	public Transform[] SpawnPoints;
	public MainGameplay main;
	
	
	int players_index;

    UnitySerializer srlzr;
	
	float last_update_send;

	/// <summary>
	/// Columns: 0 participant id, 1 name, 2 XP as text.
	/// </summary>
	string[,] players = new string[8, 3];
	
	GameObject[] vehicles = new GameObject[8];

    void OnEnable () {
        GoogleGPGSAgent.OnMessageReceived += OnMessageReceived;
    }

    void OnDisable () {
        GoogleGPGSAgent.OnMessageReceived -= OnMessageReceived;
    }

    void LateUpdate () 
	{
		if(main.vehicle != null)
		{
			// For bandwidth reasons, only send updates a maximum of ten times per second.
	        if(Time.time - last_update_send > 0.1f) 
			{ 
				// SEND THE VEHICLE ID and SPAWN ID !!!!!!!!!!!!
				byte[] bytes = new byte[3];
				// Resent every tick because the messages are unreliable; receivers ignore repeats
				// through AlreadyAdded.
				bytes[0] = 3;
				bytes[1] = (byte)Level.GetVehicle();
				bytes[2] = (byte)main.spawn_id;

				GoogleGPGS.Instance().BroadcastUnreliableMessage(main.mp_room_id, bytes); 
				
				// NAME
				byte[] name_bytes = SetIdentifier(7, System.Text.Encoding.UTF8.GetBytes(Level.GetMultiplayerUsername()));
				GoogleGPGS.Instance().BroadcastUnreliableMessage(main.mp_room_id, name_bytes); 
				
				// XPS
				byte[] xp_bytes = SetIdentifier(8, System.BitConverter.GetBytes(main.xp_points));
				// BitConverter uses the device byte order, and the receiver reads it back with the
				// same order.
				GoogleGPGS.Instance().BroadcastUnreliableMessage(main.mp_room_id, xp_bytes); 
				
				// -------------------------- VEHICLE POSITION ----------------------------	
				srlzr = new UnitySerializer();	
				srlzr.Serialize(main.vehicle.rigidbody.position);
				byte[] bytes2 = SetIdentifier(0, srlzr.ByteArray);
				GoogleGPGS.Instance().BroadcastUnreliableMessage(main.mp_room_id, bytes2); 
				
				
				// -------------------------- VEHICLE EULER ANGLES ROTATION ----------------------------
				srlzr = new UnitySerializer();
				// Rotation goes out as Euler angles and the receiver rebuilds it with
				// Quaternion.Euler.
				srlzr.Serialize(main.vehicle.rigidbody.rotation.eulerAngles);
				
				byte[] bytes3 = SetIdentifier(1, srlzr.ByteArray);       
				
				GoogleGPGS.Instance().BroadcastUnreliableMessage(main.mp_room_id, bytes3);


				// -------------------------- VEHICLE VELOCITY ----------------------------	
				srlzr = new UnitySerializer();
				
				srlzr.Serialize(main.vehicle.rigidbody.velocity);
				
				byte[] bytes4 = SetIdentifier(2, srlzr.ByteArray);       
				
				GoogleGPGS.Instance().BroadcastUnreliableMessage(main.mp_room_id, bytes4);
				
				// ----------------------- LAST SEND UPDATE -----------------------
	            last_update_send = Time.time;
			}
		}
    }
	
	// FUNCTION TO SET BYTES IDENTIFIER			
	private byte[] SetIdentifier(int id, byte[] bytes)
	{
		byte[] new_bytes = new byte[bytes.Length+1];
		
		new_bytes[0] = (byte)id;
		
		for(int i=1; i<new_bytes.Length; i++)
		{
			new_bytes[i] = bytes[i-1];
		}
		
		return new_bytes;
	}
	
	// FUNCTION TO REMOVE BYTES IDENTIFIER (first byte)					
	private byte[] RemoveIdentifier(byte[] bytes)
	{
		byte[] new_bytes = new byte[bytes.Length-1];
		
		for(int i=0; i<new_bytes.Length; i++)
		{
			new_bytes[i] = bytes[1+i];
		}
		
		return new_bytes;
	}
	
    void OnMessageReceived (string senderParticipantId, byte[] byteArray) 
	{
		if(byteArray == null || byteArray.Length == 0)
		{
			return;
		}
		
		if(byteArray[0] == 3) // VEHICLE ID
		{			
			// Registration stops once 8 players are added; later joiners get no bus.
			if(byteArray.Length < 3 || players_index >= players.GetLength(0))
			{
				return;
			}
			
			if(AlreadyAdded(senderParticipantId) == false) // daca nu e deja adaugat in lista
			{
				int vehicle_id = byteArray[1];
				int spawn_id = byteArray[2];
				
				// The spawn index comes from the sender, so it is bounds-checked before use.
				if(SpawnPoints == null || spawn_id >= SpawnPoints.Length)
				{
					return;
				}
				
				Object vehicle_prefab = Resources.Load("VehiclesMultiplayer/bus" + vehicle_id.ToString());
				
				if(vehicle_prefab == null)
				{
					return;
				}
				
				players[players_index, 0] = senderParticipantId; // idul participantului

				GameObject vehicle_obj = (GameObject)Instantiate(vehicle_prefab, SpawnPoints[spawn_id].position, SpawnPoints[spawn_id].rotation);
				vehicles[players_index] = vehicle_obj;
				
				vehicle_obj.GetComponent<MultiplayerController>().participant_id = senderParticipantId; // id

				players_index++;
			}
		}
		else if(byteArray[0] == 7) // ESTE IDUL NUMMMEEEEE !!! (al doilea jucator)
		{			
			// Names and XP are taken only from registered senders, so any that arrive before the
			// type-3 message are dropped.
			if(AlreadyAdded(senderParticipantId) == true) // daca e deja adaugat in lista
			{
				int i = GetPlayerIndex(senderParticipantId);
				
				byte[] new_array = RemoveIdentifier(byteArray);
				
				string new_name = System.Text.Encoding.UTF8.GetString(new_array);

				// The label is changed only when the name differs, so the repeated broadcasts do
				// not rewrite the text every tick.
				if(players[i, 1] != new_name)
				{
					players[i, 1] = new_name;
					
					// SEND IT TO VEHICLE MULTI PLAYER CONTROLLER
					vehicles[i].GetComponent<MultiplayerController>().player_name.text = new_name;
				}
			}
		}
		else if(byteArray[0] == 8) 
		{			
			if(AlreadyAdded(senderParticipantId) == true) // daca e deja adaugat in lista
			{
				byte[] new_array = RemoveIdentifier(byteArray);
				
				// ToInt32 needs 4 bytes after the type byte.
				if(new_array.Length < 4)
				{
					return;
				}
				
				int xps = System.BitConverter.ToInt32(new_array, 0);
				
				players[GetPlayerIndex(senderParticipantId), 2] = xps.ToString();

			}
		}
	}
	
	// FUNCTION IF PART ALREADY ADDED -> BOOL
	bool AlreadyAdded(string s)
	{
		bool rez = false;
		
		for(int i=0; i<8; i++)
		{
			if(players[i, 0] == s)
			{
				rez = true;
			}
		}
		
		return rez;
	}
	
	// FUNCTION TO GET PLAYER INDEX FROM ID
	int GetPlayerIndex(string s)
	{
		// Returns 0 when the id is not found, so callers check AlreadyAdded first.
		int index = 0;
		for(int i=0; i<8; i++)
		{
			if(players[i, 0] == s)
			{
				index = i;
			}
		}
		
		return index;
	}
	
	// REFRESH SCORE LEADERBOARD (whats in array, on map scoreboard)
	public void RefreshStats() 
	{ 
		// Assumes main.mp_players has at least 8 entries.
		for(int i=0; i<8; i++)
		{
			if(players[i, 0] != null) // e ceva in array
			{
				main.mp_players[i].gameObject.SetActive(true);
				
				main.mp_players[i].name.text = players[i, 1]; // NAME
				
				main.mp_players[i].xps.text  = players[i, 2]; // XPS
			}
			else
			{
				main.mp_players[i].gameObject.SetActive(false);
			}
		}
	}
	
}
