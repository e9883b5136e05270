/*
 * Loads, in Awake, the prefab list for the current level from a comma-separated text resource,
 * then the bus stop prefabs, and a second list from a separate resource when
 * Level.GetDeviceRange() returns 2. Route objects read the bus stop prefabs from this component,
 * and done turns true only after every load in Awake has run.
 */
using UnityEngine;
using System.Collections.Generic;

public class MainLoader : MonoBehaviour
{
	public List<GameObject> prefabs;
	public List<GameObject> prefabs2;
	public bool done = false;
	
	[HideInInspector]
	public GameObject bus_stop;
	
	[HideInInspector]
	public GameObject bus_stop_finish;
	
	[HideInInspector]
	public GameObject bus_stop_mp; // MULTIPLAYER

	void Awake () 
	{
		string path_to_map = "MapsTXT/map" + Level.map;
		
		if(Level.map == 0 && Level.route == 0 && Level.free_ride == 0) // VOM ANTRENARE
		{
			path_to_map = "MapsTXT/tutorial";
		}
		
		// This check runs after the tutorial check, so multiplayer wins when both hold.
		if(Level.multiplayer == 1) // MULTIPLAYER
		{
			path_to_map = "MapsTXT/multiplayer";
		}
		
		TextAsset map_textAsset = (TextAsset)Resources.Load(path_to_map);
		string[] mapTxt = map_textAsset.text.Split(',');
		
		// The last piece of the split is skipped; text "a,b," splits into a, b and an empty piece,
		// and only a and b are loaded.
		for (int i = 0; i < mapTxt.Length - 1; i++) 
		{
			prefabs.Add((GameObject)Resources.Load("Prefabs/" + mapTxt[i]));
		}
		
		bus_stop = (GameObject)Resources.Load("Bus_Stop");
		bus_stop_finish = (GameObject)Resources.Load("Bus_Stop_Finish");
		
		// MULTIPLAYER
		if(Level.multiplayer == 1)
		{
			bus_stop_mp = (GameObject)Resources.Load("Bus_Stop_MP");
		}
		
		if(Level.GetDeviceRange() == 2) // Verific range device
		{
			// S-a decis sa se faca doar un singur mesh pt table/telefoane (nu doua(ca inainte)). Se pastreaza si numele c folder(2)
			string path_to_map2 = "MapsTXT_B/map" + Level.map + "b";
			TextAsset map2_textAsset = (TextAsset)Resources.Load(path_to_map2);
			string[] mapTxt2 = map2_textAsset.text.Split(',');
			
			for (int j = 0; j < mapTxt2.Length - 1; j++) 
			{
				prefabs2.Add((GameObject)Resources.Load("Prefabs/" + mapTxt2[j]));
			}
		}
		
		done = true;
	}
}
