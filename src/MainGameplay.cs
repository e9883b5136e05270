using UnityEngine;

/// <summary>
/// On the scene object "Main": the player's bus and what the scene and gameplay set.
/// </summary>
public class MainGameplay : MonoBehaviour 
{
	// AUTOBUZUL JUCATORULUI
	public GameObject vehicle;
	public Vehicle vController;
	
	// MULTIPLAYER
	public int spawn_id;
	public string mp_room_id;
	public int xp_points;
	public PlayerGUI[] mp_players;
	
	public int tot_mistakes;
	public bool bad_action;
}
