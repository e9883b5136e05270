// One test a job the game does, then the rules the jobs rest on. Each builds the example's
// scene in an empty engine scene and runs the scripts with Engine.Frame, as the game runs them.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using PathologicalGames;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

public class JobTests
{
	const float dt = Program.dt;
	MainGameplay main;

	/// <summary>
	/// xUnit builds a new instance for each test, so this runs before every test. Engine.Clear
	/// empties the scene and resets the clock. The static Level and Input fields outlive a test, so
	/// they are reset before the scene is rebuilt. These shared statics are why the assembly turns
	/// off parallel runs.
	/// </summary>
	public JobTests()
	{
		Engine.Clear();
		Input.touches = new Touch[0];
		Level.map = 1;
		Level.route = 0;
		Level.free_ride = 0;
		Level.multiplayer = 1;
		Level.device_range = 2;
		Level.vehicle = 1;
		Level.multiplayer_username = "Andrei";
		main = Program.BuildScene();
	}

	static void Frames(int count)
	{
		for (int i = 0; i < count; i++)
		{
			Engine.Frame(dt);
		}
	}

	// A message from another device in the room
	static void Send(string sender, params byte[] bytes)
	{
		GoogleGPGS.Instance().other_participant_id = sender;
		GoogleGPGS.Instance().BroadcastUnreliableMessage("room", bytes);
		// Restores the default sender, so the scene's own broadcasts in later frames still arrive
		// as participant_2.
		GoogleGPGS.Instance().other_participant_id = "participant_2";
	}

	static byte[] Vector(byte type, float x, float y, float z)
	{
		var serializer = new UnitySerializer();
		serializer.Serialize(new Vector3(x, y, z));
		// The layout is one type byte followed by three 4-byte floats, 13 bytes in all.
		return new[] { type }.Concat(serializer.ByteArray).ToArray();
	}

	static Vector3 Decode(byte[] message)
	{
		return new UnitySerializer(message.Skip(1).ToArray()).DeserializeVector3();
	}

	static MultiplayerController Join(string sender)
	{
		Program.BuildRemoteBus();
		// One frame first, so every script has run Awake and Start. Then comes a type-3 message
		// from the sender, and a further frame spawns its bus.
		Engine.Frame(dt);
		Send(sender, 3, 1, 2);
		Engine.Frame(dt);
		return GameObject.Find("bus1(Clone)").GetComponent<MultiplayerController>();
	}

	static bool Lit(VehicleLight[] lights)
	{
		return lights[0].gameObject.activeSelf;
	}

	/// <summary>
	/// Bus_Stop_MP is destroyed before the first frame, while no script has woken, so the scene
	/// loads as single-player without it.
	/// </summary>
	[Fact]
	public void MapLoadingFillsPrefabListsFromTheMapFiles()
	{
		Level.multiplayer = 0;
		// A single-player route has no multiplayer stop
		Object.DestroyImmediate(GameObject.Find("Bus_Stop_MP"));
		Engine.Frame(dt);
		var loader = GameObject.Find("MainLoader").GetComponent<MainLoader>();
		Assert.Equal(new[] { "Road_City", "Road_Highway", "Buildings_City", "Terrain_City" }, loader.prefabs.Select(p => p.name));
		Assert.Equal(new[] { "Road_City_B", "Terrain_City_B" }, loader.prefabs2.Select(p => p.name));
		Assert.Equal(("Bus_Stop", "Bus_Stop_Finish"), (loader.bus_stop.name, loader.bus_stop_finish.name));
		Assert.Null(loader.bus_stop_mp);
		Assert.True(loader.done);
	}

	[Theory]
	[InlineData(0, "Road_Tutorial,Terrain_Tutorial")]
	[InlineData(1, "Road_City,Road_Bridge,Terrain_City")]
	public void MainLoaderTakesTheTutorialUnlessMultiplayerAndTheSecondListOnlyOnRange2(int multiplayer, string names)
	{
		Level.map = 0;
		Level.multiplayer = multiplayer;
		// Range 1 leaves the second list empty in both cases.
		Level.device_range = 1;
		Object.DestroyImmediate(GameObject.Find("Route"));
		Engine.Frame(dt);
		var loader = GameObject.Find("MainLoader").GetComponent<MainLoader>();
		Assert.Equal(names, string.Join(",", loader.prefabs.Select(p => p.name)));
		Assert.Empty(loader.prefabs2);
		Assert.Equal(multiplayer == 1, loader.bus_stop_mp != null);
	}

	[Fact]
	public void RouteSwapsItsBusStopMarkersForTheLoadedPrefabs()
	{
		var route = GameObject.Find("Route").transform;
		Program.Make("Bus_Stop_Finish", route).transform.position = new Vector3(1, 2, 3);
		var markers = route.gameObject.GetComponentsInChildren<Transform>().Skip(1).ToArray();
		foreach (var marker in markers)
		{
			// Each marker gets a distinct pose. Bus_Stop at x 5 turns 50 degrees with scale (2, 1,
			// 2). Bus_Stop_MP at x -5 turns -50 degrees. Bus_Stop_Finish at (1, 2, 3) turns 10
			// degrees with scale (2, 3, 2).
			marker.rotation = Quaternion.Euler(new Vector3(0, marker.position.x * 10, 0));
			marker.localScale = new Vector3(2, marker.position.y + 1, 2);
		}
		Engine.Frame(dt);
		var stops = route.gameObject.GetComponentsInChildren<Transform>().Skip(1).ToArray();
		Assert.All(markers, m => Assert.True(m == null));
		Assert.Equal(new[] { "Bus_Stop", "Bus_Stop_MP", "Bus_Stop_Finish" }, stops.Select(t => t.gameObject.name));
		// Destroyed markers compare equal to null but keep their fields, so their poses can still
		// be read and matched one by one to the new stops.
		Assert.Equal(markers.Select(m => (m.position, m.rotation, m.localScale)), stops.Select(t => (t.position, t.rotation, t.localScale)));
		Assert.All(stops, t => Assert.Same(route, t.parent));
	}

	[Fact]
	public void MirrorShowsTheInteriorOrTheExterior()
	{
		var mirror = main.vehicle.GetComponentsInChildren<Mirror>()[0];
		mirror.SwitchMirrors(true);
		Assert.Same(mirror.interior, mirror.renderer.material.mainTexture);
		mirror.SwitchMirrors(false);
		Assert.Same(mirror.exterior, mirror.renderer.material.mainTexture);
	}

	[Theory]
	[InlineData(1, true)]
	[InlineData(2, true)]
	[InlineData(3, false)]
	public void RoadTexturesTakeTheSecondSetOnMaps1And2(int map, bool second)
	{
		Level.map = map;
		Level.device_range = 1;
		Engine.Frame(dt);
		var changer = main.GetComponent<TextureChanger>();
		Assert.All(changer.asphalt_mats, m => Assert.Same(second ? changer.asphalt1 : changer.asphalt0, m.mainTexture));
		Assert.Same(second ? changer.grass1 : changer.grass0, changer.grass_mat.mainTexture);
	}

	[Fact]
	public void PopupGrowsLiftsHidesAndThenShowsTheMessageThatWaited()
	{
		var popup = main.GetComponent<Popup>();
		var label = popup.popup;
		Engine.Frame(dt);
		popup.Go("Bus stop reached", 1);
		// The second message waits behind the first, yet its mistake is counted at once:
		// tot_mistakes is 1 and bad_action true before the red popup shows.
		popup.Go("Red light!", 0);
		Assert.Equal(("Bus stop reached", popup.green, true), (label.text, label.color, label.gameObject.activeSelf));
		Assert.Equal((1, true), (main.tot_mistakes, main.bad_action));
		Engine.Frame(dt);
		Assert.True(label.transform.localScale.x > 1.2f);
		float highest = 0;
		// Runs up to 150 frames, five seconds, until the second message replaces the first,
		// tracking how high the label rises.
		for (int i = 0; i < 150 && label.text == "Bus stop reached"; i++)
		{
			highest = System.Math.Max(highest, label.transform.position.y);
			Engine.Frame(dt);
		}
		Assert.InRange(highest, 1f, 1.3f);
		Assert.Equal(("Red light!", popup.red, true), (label.text, label.color, label.gameObject.activeSelf));
		Assert.Equal(new Vector3(1.2f, 1.2f, 0), label.transform.localScale);
		popup.Go("Next stop", 2);
		Frames(150);
		Assert.Equal(("Next stop", popup.blue), (label.text, label.color));
		Assert.Equal(1, main.tot_mistakes);
	}

	[Fact]
	public void SteeringWheelTurnsWhileHeldAndReturnsWhenReleased()
	{
		var wheel = main.GetComponent<TouchSteeringWheel>();
		// The touch begins on the wheel at (138, 250) and drags to (250, 200), while Drive keeps
		// the bus at 36 km/h.
		Input.touches = Program.Touch(TouchPhase.Began, 138, 250);
		Program.Drive(main);
		Input.touches = Program.Touch(TouchPhase.Moved, 250, 200);
		Program.Drive(main);
		Assert.True(InputController.sWheelPressed);
		Assert.InRange(wheel.GetAngle(), -70f, -50f);
		// At 36 km/h the factor is 0.5, as the theory below expects at 30 km/h. For example, an
		// angle of -60 gives 60 / 250 x 0.5 = 0.12.
		Assert.Equal(-wheel.GetAngle() / 250f * 0.5f, main.vController.steer, 4);
		Input.touches = Program.Touch(TouchPhase.Ended, 250, 200);
		Program.Drive(main);
		Input.touches = new Touch[0];
		Program.Drive(main);
		Assert.False(InputController.sWheelPressed);
		Assert.InRange(wheel.GetAngle(), -60f, -1f);
		// Thirty more frames, one second, bring both the angle and steer back to exactly zero.
		Program.Drive(main, 30);
		Assert.Equal((0f, 0f), (wheel.GetAngle(), main.vController.steer));
	}

	[Theory]
	[InlineData(10f, 0.7f)]
	[InlineData(30f, 0.5f)]
	[InlineData(60f, 0.3f)]
	[InlineData(90f, 0.1f)]
	public void SteerShrinksAsTheBusGoesFaster(float kmh, float factor)
	{
		var wheel = main.GetComponent<TouchSteeringWheel>();
		// Only the velocity is set. Vehicle.Update multiplies its magnitude by 3.6, so 30 / 3.6,
		// about 8.33 m/s, reads back as 30 km/h.
		main.vehicle.rigidbody.velocity = new Vector3(0, 0, kmh / 3.6f);
		Input.touches = Program.Touch(TouchPhase.Began, 138, 250);
		Engine.Frame(dt);
		Input.touches = Program.Touch(TouchPhase.Moved, 250, 200);
		Engine.Frame(dt);
		Assert.Equal(-wheel.GetAngle() / 250f * factor, main.vController.steer, 4);
		Assert.NotEqual(0f, main.vController.steer);
	}

	[Fact]
	public void SteeringWheelIgnoresTouchesOffItAndStopsAtItsMaximumAngle()
	{
		var wheel = main.GetComponent<TouchSteeringWheel>();
		wheel.maximumAngle = 30;
		// A touch beginning at (600, 600) is off the wheel, so the later drag neither turns the
		// wheel nor holds it.
		Input.touches = Program.Touch(TouchPhase.Began, 600, 600);
		Engine.Frame(dt);
		Input.touches = Program.Touch(TouchPhase.Moved, 250, 200);
		Engine.Frame(dt);
		Assert.Equal((0f, false), (wheel.GetAngle(), InputController.sWheelPressed));
		Input.touches = Program.Touch(TouchPhase.Began, 138, 250);
		Engine.Frame(dt);
		Input.touches = Program.Touch(TouchPhase.Moved, 250, 200);
		Engine.Frame(dt);
		// The same drag that turns the wheel past -50 degrees by default stops at the -30 limit.
		Assert.Equal(-30f, wheel.GetAngle());
	}

	[Fact]
	public void PassengerBoardsAndOneWhoGetsOffGoesBackToThePool()
	{
		var boarding = GameObject.Find("Passenger").GetComponent<Pasager>();
		var leaving = GameObject.Find("PassengerExit").GetComponent<Pasager>();
		Engine.Frame(dt);
		boarding.GoToBus(main.vController);
		leaving.ExitBus();
		// After 10 frames the boarding passenger is not yet seated. By 40 it has been counted as
		// type 2 and hidden, and the leaving one has gone back to the exitpass pool.
		Frames(10);
		Assert.Empty(main.vController.passengers);
		Frames(30);
		Assert.Equal(new[] { 2 }, main.vController.passengers);
		Assert.False(boarding.gameObject.activeSelf);
		Assert.Equal(new[] { leaving.transform }, PoolManager.Pools["exitpass"].despawned);
		Assert.False(leaving.gameObject.activeSelf);
	}

	[Fact]
	public void MultiplayerBroadcastsThePlayersBusAtMostTenTimesASecond()
	{
		var sent = new List<byte[]>();
		System.Action<string, byte[]> listen = (sender, bytes) => sent.Add(bytes);
		// The listener is on a static event, so it is removed before the asserts; otherwise it
		// would keep collecting in later tests.
		GoogleGPGSAgent.OnMessageReceived += listen;
		var bus = main.vehicle;
		main.vehicle = null;
		Frames(10);
		Assert.Empty(sent);
		main.vehicle = bus;
		main.xp_points = 1250;
		bus.transform.rotation = Quaternion.Euler(new Vector3(0, 30, 0));
		// One second of driving with the bus turned 30 degrees about y, then four frames more.
		Program.Drive(main, 30);
		Frames(4);
		GoogleGPGSAgent.OnMessageReceived -= listen;
		Assert.InRange(sent.Count, 6, 60);
		// The last six messages, by first byte: 3 is the join with spawn_id 1, and 7 is the
		// username in UTF-8. 8 is the XP as a 32-bit integer. 0, 1 and 2 are the position, the
		// turn in degrees and the velocity as serialized vectors.
		Assert.Equal(new byte[] { 3, 7, 8, 0, 1, 2 }, sent.TakeLast(6).Select(m => m[0]));
		Assert.Equal(new byte[] { 3, 1, 1 }, sent[^6]);
		Assert.Equal("Andrei", System.Text.Encoding.UTF8.GetString(sent[^5], 1, sent[^5].Length - 1));
		Assert.Equal(1250, System.BitConverter.ToInt32(sent[^4], 1));
		Assert.Equal(bus.transform.position, Decode(sent[^3]));
		Assert.InRange(Decode(sent[^2]).y, 29.9f, 30.1f);
		Assert.Equal(new Vector3(0, 0, 10), Decode(sent[^1]));
	}

	[Fact]
	public void MultiplayerJoinSpawnsTheSendersBusAtItsSpawnPoint()
	{
		// The template's CenterOfMass child sets the copy's rigidbody.centerOfMass. spawn_id 2
		// places the copy at the third spawn point, (8, 0, 0).
		Program.BuildRemoteBus().CenterOfMass.position = new Vector3(0, -1, 2);
		main.spawn_id = 2;
		for (int i = 0; i < 5 && GameObject.Find("bus1(Clone)") == null; i++)
		{
			Engine.Frame(dt);
		}
		var remote = GameObject.Find("bus1(Clone)").GetComponent<MultiplayerController>();
		Assert.Equal(("participant_2", "Andrei"), (remote.participant_id, remote.player_name.text));
		Assert.Equal(new Vector3(8, 0, 0), remote.transform.position);
		Assert.Equal(new Vector3(0, -1, 2), remote.rigidbody.centerOfMass);
		Assert.Same(main, remote.main);
	}

	[Fact]
	public void MultiplayerIgnoresRepeatsBadSpawnsUnknownSendersShortMessagesAndANinthPlayer()
	{
		Program.BuildRemoteBus();
		Engine.Frame(dt);
		// Ignored in turn: a repeated join from a, a join with spawn 9 beyond the four spawn
		// points, and a two-byte join and an empty message from b. Also ignored are messages from
		// c, which never joined, and a short type-8 message from a.
		Send("a", 3, 1, 0);
		Send("a", 3, 1, 0);
		Send("b", 3, 1, 9);
		Send("b", 3, 1);
		Send("b");
		Send("c", 7, 88);
		Send("c", 8, 1, 0, 0, 0);
		Send("a", 8, 5, 0);
		var multiplayer = main.GetComponent<MultiplayerMain>();
		multiplayer.RefreshStats();
		Assert.Equal(1, main.mp_players.Count(r => r.gameObject.activeSelf));
		// A single row shows, and its texts stay null because no accepted name or XP message has
		// arrived.
		Assert.Equal(((string)null, (string)null), (main.mp_players[0].name.text, main.mp_players[0].xps.text));
		for (int i = 0; i < 8; i++)
		{
			// Eight more joins fill every one of the eight rows.
			Send("p" + i, 3, 1, 1);
		}
		multiplayer.RefreshStats();
		Assert.All(main.mp_players, r => Assert.True(r.gameObject.activeSelf));
	}

	[Fact]
	public void ScoreboardShowsARowForEachKnownPlayerAndHidesTheRest()
	{
		Program.BuildRemoteBus();
		main.xp_points = 1250;
		// Four frames let the scene broadcast its own player, whose messages come back as
		// participant_2 and fill the first row.
		Frames(4);
		main.GetComponent<MultiplayerMain>().RefreshStats();
		Assert.Equal(("Andrei", "1250", true), (main.mp_players[0].name.text, main.mp_players[0].xps.text, main.mp_players[0].gameObject.activeSelf));
		Assert.All(main.mp_players.Skip(1), r => Assert.False(r.gameObject.activeSelf));
	}

	[Fact]
	public void RemoteBusFollowsItsOwnersBus()
	{
		Program.BuildRemoteBus();
		main.spawn_id = 3;
		main.vehicle.transform.rotation = Quaternion.Euler(new Vector3(0, 30, 0));
		// spawn_id 3 starts the remote bus at (12, 0, 0). Two seconds of driving take the player's
		// bus 20 m along z while the remote one follows.
		Program.Drive(main, 60);
		var remote = GameObject.Find("bus1(Clone)").GetComponent<MultiplayerController>();
		Assert.True(remote.rigidbody.isKinematic);
		Assert.InRange(Vector3.Distance(remote.transform.position, main.vehicle.transform.position), 1f, 6f);
		Assert.InRange(remote.transform.eulerAngles.y, 29f, 31f);
		Assert.Equal(0f, remote.Wheel_FL.eulerAngles.x);
		// The player's bus stops: the remote one closes in and turns its wheels
		Frames(40);
		Assert.False(remote.rigidbody.isKinematic);
		Assert.InRange(remote.rigidbody.velocity.z, 9f, 10f);
		Assert.NotEqual(0f, remote.Wheel_FL.eulerAngles.x);
	}

	[Fact]
	public void RemoteBusLightsAndHornFollowItsOwner()
	{
		var remote = Join("p");
		// Type 4 is the turn signals, 5 the headlights, 6 the stop lights and 9 the horn. One
		// frame then lets the bus act on them.
		Send("p", 4, 1, 0);
		Send("p", 5, 0);
		Send("p", 6, 1);
		Send("p", 9, 1);
		Engine.Frame(dt);
		Assert.Equal((true, false, 1), (remote.leftBlinkers, remote.rightBlinkers, remote.headlight_phase));
		Assert.Equal((true, false, true, true), (Lit(remote.low_beam), Lit(remote.high_beam), Lit(remote.stops), remote.sound_horn.isPlaying));
		Assert.Equal(15, remote.projection_light.GetComponent<Projector>().farClipPlane);
		remote.TurnSignals(1);
		remote.Blinkers(1, true);
		remote.StopLights(false);
		remote.RearLights(true);
		remote.Horn(false);
		Assert.Equal((false, true, true), (remote.leftBlinkers, remote.rightBlinkers, Lit(remote.blinkers_right)));
		Assert.Equal((false, true, false), (Lit(remote.stops), Lit(remote.rear_lights), remote.sound_horn.isPlaying));
		Assert.Equal(2, remote.HeadlightSwitch());
	}

	[Fact]
	public void RemoteBusIgnoresOtherSendersAndShortMessagesFlashesSignalsAndCyclesHeadlights()
	{
		var remote = Join("p");
		// q never joined, so its stop-light message and its type-0 vector change nothing. The
		// single-byte messages from p are too short to act on.
		Send("q", 6, 1);
		Send("q", Vector(0, 50, 0, 50));
		Send("p", 4);
		Send("p", 5);
		Send("p", 6);
		Send("p", 9);
		Assert.Equal((false, false, 0, false), (Lit(remote.stops), remote.leftBlinkers, remote.headlight_phase, remote.sound_horn.isPlaying));
		Assert.Equal(new Vector3(8, 0, 0), remote.syncPosition);
		var phases = new List<(int, bool, bool, bool)>();
		for (int i = 0; i < 3; i++)
		{
			phases.Add((remote.HeadlightSwitch(), Lit(remote.low_beam), Lit(remote.high_beam), remote.projection_light.activeSelf));
		}
		// Each HeadlightSwitch call advances the phase 1, 2, 0: low beam, then high beam added,
		// then all off together with the projector.
		Assert.Equal(new[] { (1, true, false, true), (2, true, true, true), (0, false, false, false) }, phases);
		remote.TurnSignals(-1);
		int lit = 0, flashes = 0;
		// Two seconds of left signal: it is lit for 19 to 23 of the 60 frames and turns on twice,
		// counted as changes from off to on.
		for (int i = 0; i < 60; i++)
		{
			bool was = Lit(remote.blinkers_left);
			Engine.Frame(dt);
			lit += Lit(remote.blinkers_left) ? 1 : 0;
			flashes += !was && Lit(remote.blinkers_left) ? 1 : 0;
		}
		Assert.InRange(lit, 19, 23);
		Assert.Equal(2, flashes);
	}
}
