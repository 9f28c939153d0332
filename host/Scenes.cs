using Godot;

/// <summary>
/// Builds in code the scenes that the game loads, with every node that its scripts look up.
/// Space is the plane y = 0 (-Z is ahead); the station interiors lie below it.
/// </summary>
public static class Scenes
{
	public const string Main = "res://maps/Default.tscn";
	/// <summary>
	/// A window that is not in any tree, used only for its size. In this stub that size is 1152 by
	/// 648.
	/// </summary>
	static readonly Vector2 WindowSize = new Window().GetVisibleRect().Size;

	public static void Register()
	{
		PackedScene.Builders[Main] = Default;
		PackedScene.Builders["res://ui/CrawlScreen.tscn"] = CrawlScreen;
		// Both bolt scenes share one builder. Player bolts can hit enemies and move at 40, while
		// enemy bolts can hit the player and move at 20.
		PackedScene.Builders["res://actors/EnergyBoltPlayer.tscn"] = () => Bolt("EnergyBoltPlayer", "CanHitEnemy", 40f);
		PackedScene.Builders["res://actors/EnergyBoltEnemy.tscn"] = () => Bolt("EnergyBoltEnemy", "CanHitPlayer", 20f);
	}

	/// <summary>
	/// The child is attached before its position is set. Here every parent is outside the tree
	/// while a scene is built, so _Ready runs later, after positions are set. A radius above zero
	/// adds a sphere CollisionShape3D, which is the shape that contacts use.
	/// </summary>
	static T Add<T>(Node parent, string name, float x = 0, float y = 0, float z = 0, float radius = 0) where T : Node, new()
	{
		var node = new T { Name = name };
		parent.AddChild(node);
		if (node is Node3D node3D)
			node3D.Position = new Vector3(x, y, z);
		if (radius > 0)
			node.AddChild(new CollisionShape3D { Shape = new SphereShape3D { Radius = radius } });
		return node;
	}

	static Node Default()
	{
		var root = new Default { Name = "Default", Size = WindowSize };
		var container = Add<PixelatedScreenSubViewportContainer>(root, "PixelatedScreenSubViewportContainer");
		container.Size = WindowSize;
		var world = Add<SubViewport>(container, "InGameViewport");

		// Set writes the named field by reflection, so each name must match a field of the script.
		var ship = Add<ShipPC>(world, "ShipPC", 0, 0, 12, 1);
		ship.Set("MoveSpeed", 10f);
		ship.Set("Acceleration", 20f);
		Add<Camera3D>(ship, "Camera3D");
		var robot = Add<InStationPC>(world, "InStationPC", 0, -100, 0, 0.5f);
		robot.Set("MoveSpeed", 5f);
		// The Current flag is kept until the camera enters the tree. When the scene is added, the
		// robot's camera becomes the one shown in this viewport, not the ship's.
		Add<Camera3D>(robot, "Camera3D").Current = true;

		// The exit point sits 10 units ahead (-Z) of its station, so in world space the two exit
		// points are at (0, 0, 20) and (60, 0, 20).
		Add<Node3D>(Add<StaticBody3D>(world, "Station", 0, 0, 30, 5), "ExitPoint", 0, 0, -10);
		Add<Node3D>(Add<StaticBody3D>(world, "Station2", 60, 0, 30, 5), "ExitPoint", 0, 0, -10);
		// Station 1's interior: the fight ahead of the entry point, the way out behind it.
		Add<Node3D>(world, "Station1EntryExitPoint", 0, -100, 0);
		// The fight trigger is 8 ahead of the entry point, and the exit area is 3 behind it. The
		// robot starts on the entry point itself.
		Add<RobotFightStart>(world, "RobotFightStart", 0, -100, -8, 1.5f);
		Add<Area3D>(world, "ExitStation1", 0, -100, 3, 1);
		Add<Node3D>(world, "Station2EntryExitPoint", 0, -200, 0).RotateY(1.5f);
		Add<Node3D>(world, "Station2EntryExitPoint2", 0, -200, -3);
		Add<Area3D>(world, "ExitStation2", 0, -200, 3, 1);

		Add<Node3D>(world, "CheatPirateStationLoc", 0, 0, -80);
		Add<PirateStation>(world, "PirateStation", 0, 0, -150, 10);
		// All three fighters share one name, so a lookup by that name finds only the first one, at
		// (0, 0, -100).
		foreach (var (x, z) in new[] { (0f, -100f), (-60f, -170f), (60f, -170f) })
			Add<PirateFighter>(world, "PirateFighter", x, 0, z, 2).Set("Health", 3f);
		Add<Asteroid>(world, "Asteroid", 40, 0, -40, 3);
		Add<Asteroid>(world, "Asteroid2", -40, 0, -60, 3);
		Add<SkySphere>(world, "SkySphere");

		var fightUi = Add<RobotFightUi>(world, "RobotFightUi");
		fightUi.Visible = false;
		foreach (var label in new[] { "OutcomeLabel", "HealthLabel", "KeyLabel" })
			Add<Label>(fightUi, label);
		Add<Label>(world, "EncryptedCoordinates").Visible = false;
		Add<ShipLocationLabel>(world, "ShipLocationLabel");
		Add<ShipHealthBar>(world, "ShipHealthBar").Size = new Vector2(85, 8);

		// The manual renders in its own SubViewport with its own current camera, which is separate
		// from the game world's camera.
		var manualViewport = Add<ManualViewport>(root, "ManualViewport");
		manualViewport.Visible = false;
		var manualWorld = Add<SubViewport>(manualViewport, "SubViewport");
		var manual = Add<Manual>(manualWorld, "Manual");
		foreach (var name in new[] { "Page1", "Page2", "Page3" })
		{
			var page = Add<Node3D>(manual, name);
			Add<MeshInstance3D>(page, "MeshInstance3D");
			Add<AnimationPlayer>(page, "AnimationPlayer");
		}
		Add<Camera3D>(manualWorld, "Camera3D").Current = true;
		Add<MetaManual>(root, "MetaManual");
		return root;
	}

	static Node CrawlScreen()
	{
		var screen = new CrawlScreen { Name = "CrawlScreen", Size = WindowSize };
		Add<Label>(screen, "Label");
		return screen;
	}

	static Node Bolt(string name, string canHit, float speed)
	{
		var bolt = new EnergyBolt { Name = name };
		bolt.Set(canHit, true);
		bolt.Set("Speed", speed);
		Add<Area3D>(bolt, "Area3D", radius: 0.5f);
		return bolt;
	}
}
