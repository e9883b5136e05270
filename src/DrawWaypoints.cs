using UnityEngine;

/// <summary>
/// Holds one traffic lane's waypoints.
/// </summary>
public class DrawWaypoints : MonoBehaviour 
{
}
