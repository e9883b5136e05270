// The engine's part: builds the scene that Unity's scene and prefab files would hold, sets what
// the menu would set, and runs frames with Engine.Frame. The tests build their scenes with it too.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PathologicalGames;

public static class Program
{
	/// <summary>
	/// Frame length in seconds: 30 frames make one second, and at Drive's 10 m/s each frame moves
	/// the bus 10/30, about 0.33 m.
	/// </summary>
	public const float dt = 1 / 30f;

	/// <summary>
	/// The GameObject adds itself to Engine.scene with its Transform as the first component. The
	/// parent setter also lists it among the parent's children, so Tree, GetComponentsInChildren
	/// and DestroyImmediate reach it through the parent. A null parent leaves it at the root.
	/// </summary>
	public static GameObject Make(string name, Transform parent = null)
	{
		var go = new GameObject(name);
		go.transform.parent = parent;
		return go;
	}

	/// <summary>
	/// Map loader, a route with bus stop markers, "Main" with its scripts, the player's bus at spawn
	/// point 1, the scoreboard rows, the "exitpass" pool and two passengers.
	/// </summary>
	public static MainGameplay BuildScene()
	{
		// Components are only attached here. No Awake or Start runs until the first Engine.Frame,
		// so every field set below is already in place when the scripts wake.
		Make("MainLoader").AddComponent<MainLoader>();
		var route = Make("Route").AddComponent<Route>();
		// Route's children are its markers. They are read with GetComponentsInChildren, skipping
		// the first entry, which is Route's own Transform.
		Make("Bus_Stop", route.transform).transform.position = new Vector3(5, 0, 40);
		Make("Bus_Stop_MP", route.transform).transform.position = new Vector3(-5, 0, 80);

		var main_go = Make("Main");
		var main = main_go.AddComponent<MainGameplay>();
		var popup = main_go.AddComponent<Popup>();
		popup.main = main;
		popup.popup = Make("PopupLabel").AddComponent<UILabel>();
		// The label's resting scale. A test checks that the label is back at exactly this scale
		// once a popup has run its course.
		popup.popup.transform.localScale = new Vector3(1.2f, 1.2f, 0);
		// Hidden at the start. Main records a popup text only while this label is active.
		popup.popup.gameObject.SetActive(false);
		popup.green = new Color(0, 1, 0);
		popup.red = new Color(1, 0, 0);
		popup.blue = new Color(0, 0, 1);

		var textures = main_go.AddComponent<TextureChanger>();
		textures.asphalt0 = new Texture { name = "asphalt0" };
		textures.asphalt1 = new Texture { name = "asphalt1" };
		textures.grass0 = new Texture { name = "grass0" };
		textures.grass1 = new Texture { name = "grass1" };
		textures.asphalt_mats = new[] { new Material(), new Material() };
		textures.grass_mat = new Material();

		var wheel = main_go.AddComponent<TouchSteeringWheel>();
		wheel.main = main;
		wheel.wheelTexture = new Texture2D();

		var multiplayer = main_go.AddComponent<MultiplayerMain>();
		multiplayer.main = main;
		// Four spawn points along x at 0, 4, 8 and 12. Spawn index 2 therefore sits at (8, 0, 0),
		// the position a test expects for a remote bus spawned with spawn_id 2.
		multiplayer.SpawnPoints = Enumerable.Range(0, 4).Select(i => Make("SpawnPoint" + i).transform).ToArray();
		for (int i = 0; i < multiplayer.SpawnPoints.Length; i++)
		{
			multiplayer.SpawnPoints[i].position = new Vector3(i * 4, 0, 0);
		}

		main.vehicle = Make("Bus");
		// Vehicle.Update reads rigidbody.velocity, and rigidbody is a GetComponent lookup, so the
		// bus needs this Rigidbody. Drive also moves the bus through it.
		main.vehicle.AddComponent<Rigidbody>();
		main.vController = main.vehicle.AddComponent<Vehicle>();
		main.spawn_id = 1;
		// spawn_id 1 puts the bus on the second spawn point, (4, 0, 0).
		main.vehicle.transform.position = multiplayer.SpawnPoints[1].position;
		var mirror = Make("Mirror", main.vehicle.transform).AddComponent<Mirror>();
		// Component.renderer looks only on the component's own GameObject, so the Renderer must
		// sit on the Mirror's object, not on the bus.
		mirror.gameObject.AddComponent<Renderer>().material = new Material();
		mirror.exterior = new Texture { name = "exterior" };
		mirror.interior = new Texture { name = "interior" };

		main.mp_room_id = "room";
		// Eight scoreboard rows, each with Name and XP labels as children. A test joins eight more
		// players and expects every row shown.
		main.mp_players = Enumerable.Range(0, 8).Select(i => Make("PlayerRow" + i).AddComponent<PlayerGUI>()).ToArray();
		foreach (var row in main.mp_players)
		{
			row.name = Make("Name", row.transform).AddComponent<UILabel>();
			row.xps = Make("XP", row.transform).AddComponent<UILabel>();
		}

		// SpawnPool registers itself under poolName in Awake, so the name is set here, before the
		// first frame wakes it. Its despawned list starts empty because AddComponent fills null
		// public lists.
		Make("exitpass").AddComponent<SpawnPool>().poolName = "exitpass";
		Passenger("Passenger", false);
		Passenger("PassengerExit", true);
		return main;
	}

	static void Passenger(string name, bool exit_bus)
	{
		var passenger = Make(name).AddComponent<Pasager>();
		passenger.tip_pasager = 2;
		passenger.exit_bus = exit_bus;
		passenger.anim = passenger.gameObject.AddComponent<Animation>();
		passenger.path_follow = passenger.gameObject.AddComponent<SWS.splineMove>();
		passenger.path_points = Enumerable.Range(0, 5).Select(i => Make(name + "Point" + i).transform).ToArray();
		passenger.path_follow.waypoints = passenger.path_points;
		for (int i = 0; i < passenger.path_points.Length; i++)
		{
			// Five points one metre apart along z at x = 8. This is a 4 m walk, which splineMove
			// at its default 5 m/s covers in about 24 frames of 1/30 s.
			passenger.path_points[i].position = new Vector3(8, 0, i);
		}
		passenger.transform.position = passenger.path_points[0].position;
	}

	/// <summary>
	/// The remote players' bus as its prefab holds it, given as VehiclesMultiplayer/bus(vehicle).
	/// </summary>
	public static MultiplayerController BuildRemoteBus()
	{
		// The name comes from Level.vehicle, which must be set first. With vehicle 1 the object is
		// "bus1", its asset path is VehiclesMultiplayer/bus1, and the Instantiate copy is found as
		// "bus1(Clone)".
		var bus = Make("bus" + Level.GetVehicle());
		bus.AddComponent<Rigidbody>();
		var controller = bus.AddComponent<MultiplayerController>();
		controller.CenterOfMass = Make("CenterOfMass", bus.transform).transform;
		controller.player_name = Make("Name", bus.transform).AddComponent<TextMesh>();
		controller.sound_horn = Make("Horn", bus.transform).AddComponent<AudioSource>();
		controller.projection_light = Make("ProjectionLight", bus.transform);
		controller.projection_light.AddComponent<Projector>();
		controller.stops = Light("StopLight", bus);
		controller.blinkers_left = Light("BlinkerLeft", bus);
		controller.blinkers_right = Light("BlinkerRight", bus);
		controller.low_beam = Light("LowBeam", bus);
		controller.high_beam = Light("HighBeam", bus);
		controller.rear_lights = Light("RearLight", bus);
		controller.Wheel_FL = Make("Wheel_FL", bus.transform).transform;
		controller.Wheel_FR = Make("Wheel_FR", bus.transform).transform;
		controller.Wheel_RL = Make("Wheel_RL", bus.transform).transform;
		controller.Wheel_RR = Make("Wheel_RR", bus.transform).transform;
		// Resources.Add takes the bus and its children out of the scene, so this template never
		// wakes or updates. Only copies made from it take part in frames.
		Resources.Add("VehiclesMultiplayer/" + bus.name, bus);
		return controller;
	}

	static VehicleLight[] Light(string name, GameObject bus)
	{
		// Each light group is a one-element array holding a child VehicleLight; element 0 is the
		// one read.
		return new[] { Make(name, bus.transform).AddComponent<VehicleLight>() };
	}

	public static Touch[] Touch(TouchPhase phase, float x, float y)
	{
		return new[] { new Touch { fingerId = 0, phase = phase, position = new Vector2(x, y) } };
	}

	/// <summary>
	/// Frames with the player's bus driven forward at 10 m/s.
	/// </summary>
	public static void Drive(MainGameplay main, int frames = 1)
	{
		// Velocity is set again before every frame. The position is then advanced by hand along
		// world z, whatever the bus's rotation, because nothing in this engine moves a Rigidbody
		// by its velocity. Vehicle.Update then reads 10 m/s as 36 km/h.
		var bus = main.vehicle.rigidbody;
		for (int i = 0; i < frames; i++)
		{
			bus.velocity = new Vector3(0, 0, 10);
			bus.position = new Vector3(bus.position.x, bus.position.y, bus.position.z + bus.velocity.z * dt);
			Engine.Frame(dt);
		}
	}

	public static void Main()
	{
		// A multiplayer game on map 1, as the menu leaves it
		Level.map = 1;
		Level.multiplayer = 1;
		Level.vehicle = 1;
		Level.multiplayer_username = "Andrei";
		Level.device_range = 2;

		var main = BuildScene();
		main.xp_points = 1250;
		// Comes after Level.vehicle is set, so the template is registered as
		// VehiclesMultiplayer/bus1.
		BuildRemoteBus();
		var loader = GameObject.Find("MainLoader").GetComponent<MainLoader>();
		var route = GameObject.Find("Route");
		var popup = main.GetComponent<Popup>();
		var textures = main.GetComponent<TextureChanger>();
		var wheel = main.GetComponent<TouchSteeringWheel>();
		var mirror = main.vehicle.GetComponentsInChildren<Mirror>()[0];
		var boarding = GameObject.Find("Passenger").GetComponent<Pasager>();
		var leaving = GameObject.Find("PassengerExit").GetComponent<Pasager>();
		// Captured before any frame. After the loop each destroyed marker compares equal to null,
		// which the route printout reports.
		var markers = route.GetComponentsInChildren<Transform>().Skip(1).ToArray();
		var shown = new List<string>();

		// Sixty frames of 1/30 s make two seconds of play, in which the bus moves 20 m.
		for (int frame = 0; frame < 60; frame++)
		{
			// A touch that begins on the wheel and drags to the right
			Input.touches = Touch(frame == 0 ? TouchPhase.Began : TouchPhase.Moved, frame == 0 ? 138 : 250, frame == 0 ? 250 : 200);
			// These calls come on frame 1, after every script has woken and started in frame 0.
			if (frame == 1)
			{
				popup.Go("Bus stop reached", 1);
				mirror.SwitchMirrors(true);
				boarding.GoToBus(main.vController);
				leaving.ExitBus();
			}
			if (frame == 10)
			{
				popup.Go("Red light!", 0);
			}
			Drive(main);
			if (popup.popup.gameObject.activeSelf && !shown.Contains(popup.popup.text))
			{
				shown.Add(popup.popup.text);
			}
		}

		System.Console.WriteLine($"map: {loader.prefabs.Count} prefabs ({string.Join(", ", loader.prefabs.Select(p => p.name))}), {loader.prefabs2.Count} in the second list, done {loader.done}");
		System.Console.WriteLine("route stops: " + string.Join(", ", route.GetComponentsInChildren<Transform>().Skip(1).Select(t => $"{t.gameObject.name} at {t.position}")) + $" (markers replaced: {markers.All(m => m == null)})");
		System.Console.WriteLine($"road textures: {string.Join(", ", textures.asphalt_mats.Select(m => m.mainTexture.name))}, grass {textures.grass_mat.mainTexture.name}");
		System.Console.WriteLine($"mirror: {mirror.renderer.material.mainTexture.name}");
		System.Console.WriteLine($"popups shown: {string.Join(" | ", shown)}; mistakes {main.tot_mistakes}");
		System.Console.WriteLine($"wheel: angle {wheel.GetAngle():0.0}, held {InputController.sWheelPressed}, steer {main.vController.steer:0.000} at {main.vController.vehicleSpeed:0} km/h");
		System.Console.WriteLine($"passengers on board: {main.vController.passengers.Count} (types {string.Join(", ", main.vController.passengers)}); back in the exitpass pool: {PoolManager.Pools["exitpass"].despawned.Count}");

		// Instantiate appends "(Clone)", and Find returns only live objects, so this finds the
		// copy spawned during the frames.
		var remote = GameObject.Find("bus1(Clone)").GetComponent<MultiplayerController>();
		System.Console.WriteLine($"remote player {remote.participant_id}: bus at {remote.transform.position}, player's bus at {main.vehicle.transform.position}, label \"{remote.player_name.text}\"");
		main.GetComponent<MultiplayerMain>().RefreshStats();
		System.Console.WriteLine("scoreboard: " + string.Join(", ", main.mp_players.Where(r => r.gameObject.activeSelf).Select(r => r.name.text + " " + r.xps.text)) + $" ({main.mp_players.Count(r => !r.gameObject.activeSelf)} rows hidden)");

		// The game's light and horn sync: left signal, headlights from off, stop lights, horn
		foreach (var message in new[] { new byte[] { 4, 1, 0 }, new byte[] { 5, 0 }, new byte[] { 6, 1 }, new byte[] { 9, 1 } })
		{
			// The stub room delivers each message straight back to this device's listeners, as
			// sent by participant_2.
			GoogleGPGS.Instance().BroadcastUnreliableMessage(main.mp_room_id, message);
		}
		// Five more frames let the remote bus act on the messages before its lights are read.
		Drive(main, 5);
		System.Console.WriteLine($"remote lights: left signal {remote.leftBlinkers} (lit now {remote.blinkers_left[0].gameObject.activeSelf}), headlight phase {remote.headlight_phase} (low beam {remote.low_beam[0].gameObject.activeSelf}), stop lights {remote.stops[0].gameObject.activeSelf}, horn {remote.sound_horn.isPlaying}");
	}
}
