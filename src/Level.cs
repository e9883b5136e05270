/// <summary>
/// The player's choices, carried from the menu in static fields.
/// </summary>
public class Level 
{
	public static int map;
	public static int route;
	public static int free_ride;
	public static int multiplayer;
	
	public static int device_range;
	public static int vehicle;
	public static string multiplayer_username;
	
	public static int GetDeviceRange()
	{
		return device_range;
	}
	
	public static int GetVehicle()
	{
		return vehicle;
	}
	
	public static string GetMultiplayerUsername()
	{
		return multiplayer_username;
	}
}
