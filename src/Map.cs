using UnityEngine;

public class Map : MonoBehaviour {

	/// <summary>
	/// Traffic lanes, one set of waypoints per side.
	/// </summary>
	public DrawWaypoints[] waypoints; // LEFT AND RIGHT WAYPOINTS

    // TRAFFIC SPAWN DIST
	public float min_traffic_spawn_dist = 100.0f;	
	/// <summary>
	/// Traffic spawns between the minimum and maximum distance, in world units.
	/// </summary>
	public float max_traffic_spawn_dist = 250.0f;
	
}
