using UnityEngine;

public class Route : MonoBehaviour 
{
	/// <summary>
	/// Enum names are kept as written, since serialized scenes store these values.
	/// </summary>
	public enum Weather
	{
		day_sunny,
		day_rainy,
		day_snow,
		day_foggy,
		
		nigh_starry,
		night_rainy,
		night_snow,
		night_fog
	};
	
	[HideInInspector]
	public MainLoader mainLoader;
	
    public bool last_route_on_map;

    public bool AI_Traffic_Lights_On;

    public Weather weather;

    public int[] stations_time;

    void Awake()
    {
        mainLoader = GameObject.Find("MainLoader").GetComponent("MainLoader") as MainLoader;
    }
	
    /// <summary>
    /// Placeholder stops placed in the editor are swapped for the loaded prefabs, keeping parent,
    /// pose, scale and name.
    /// </summary>
    void Start() 
	{
		// CHANGE THE PREFAB WITH THE 3d model prefab that i use to see in Editor (civilian and others prefabs i use in editor, but change in game with map's real 3d, and destroy old ones)
		Transform[] transforms = gameObject.GetComponentsInChildren<Transform>();
		
		// THE MODEL OF BUS STOP BEFORE STATION (BUS STATION IS ANOTHER ONE)
		foreach(Transform current in transforms) 
		{
			// The array was collected before any destruction, so destroyed entries compare equal
			// to null and are skipped.
			if(current != null) 
			{
				if(current.gameObject.name == "Bus_Stop")
				{
					GameObject go = (GameObject)Instantiate(mainLoader.bus_stop, current.position, current.rotation);
					go.transform.parent = current.parent;
					go.transform.localScale = current.localScale;
					go.name = current.gameObject.name;
					
					DestroyImmediate(current.gameObject);
				}
				else if(current.gameObject.name == "Bus_Stop_Finish")
				{
					GameObject go = (GameObject)Instantiate(mainLoader.bus_stop_finish, current.position, current.rotation);
					go.transform.parent = current.parent;
					go.transform.localScale = current.localScale;
					go.name = current.gameObject.name;
					
					DestroyImmediate(current.gameObject);
				}
				else if(current.gameObject.name == "Bus_Stop_MP")
				{
					// bus_stop_mp is loaded only in multiplayer, so a Bus_Stop_MP marker in single
					// player would instantiate null.
					GameObject go = (GameObject)Instantiate(mainLoader.bus_stop_mp, current.position, current.rotation);
					go.transform.parent = current.parent;
					go.transform.localScale = current.localScale;
					go.name = current.gameObject.name;
					
					DestroyImmediate(current.gameObject);
				}
			}
		}

	}
}
