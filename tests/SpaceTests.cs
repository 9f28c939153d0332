/*
 * Runs the ship, combat and docking scenarios through Play, mostly after Play.InShip has left
 * station 1. Positions are checked with Play.Near or compared as strings, and frame counts stand
 * for time at 1/60 s a frame.
 */
using System.Linq;
using Godot;
using LD60;
using Xunit;

public class SpaceTests
{
	[Fact]
	public void ShipFliesTurnsAndKeepsItsHeightBand()
	{
		var game = Play.InShip();
		var robot = game.Find<InStationPC>("InStationPC").GlobalPosition;
		game.Do("press W 60");
		var ship = game.Find<ShipPC>("ShipPC");
		// The robot keeps its place while the ship flies, and the sky sphere sits on the ship.
		Assert.Equal(robot.ToString(), game.Find<InStationPC>("InStationPC").GlobalPosition.ToString());
		Assert.True(ship.GlobalPosition.Z < 13, $"flew ahead: {ship.GlobalPosition}");
		Assert.Equal(ship.GlobalPosition.ToString(), game.Find<SkySphere>("SkySphere").GlobalPosition.ToString());

		game.Do("press D 60", "press R 300");

		// One radian of turn puts the facing's X near -sin 1, about -0.84, which is below -0.8.
		Assert.True(ship.GlobalTransform.Basis.Z.X < -0.8f, "turned right by a radian");
		// After 300 frames of R, the height stays within 0.2 of 10.
		Assert.InRange(ship.GlobalPosition.Y, 9.8f, 10.2f);
	}

	[Fact]
	public void SectorLabelShowsTheShipsSectorOnlyInShipMode()
	{
		var game = Play.Start("wait 1");
		Assert.False(game.Find<ShipLocationLabel>("ShipLocationLabel").Visible);

		game.Do("wait 30", "press S 20");

		Assert.True(game.Find<ShipLocationLabel>("ShipLocationLabel").Visible);
		Assert.Equal("010008", game.Find<ShipLocationLabel>("ShipLocationLabel").Text);
	}

	[Fact]
	public void FireSpawnsOnePairOfBoltsThatFlyAndExpire()
	{
		var game = Play.InShip().Do("wait 30", "press Space 15");
		var bolts = game.Tree.CurrentScene.FindChildrenByType<EnergyBolt>().ToList();

		Assert.Equal(2, bolts.Count);
		Assert.Equal(new[] { -1.5f, 1.5f }, bolts.Select(bolt => bolt.GlobalPosition.X).Order());
		// From Z 20, 15 frames at 40 a second cover 15 * 40 / 60 = 10, so the bolt must be below Z
		// 11.
		Assert.True(bolts[0].GlobalPosition.Z < 20 - 15 * 40 / 60f + 1, $"flies ahead at Speed: {bolts[0].GlobalPosition}");

		game.Do("wait 180");

		Assert.Equal(0, game.Count<EnergyBolt>());
	}

	[Fact]
	public void BoltsShootDownTheFighterAhead()
	{
		// Ninety frames of fire after key 9 leave two fighters, and the pirate station at Health
		// 25.
		var game = Play.Start("wait 30", "press 9", "press Space 90");

		Assert.Equal(2, game.Count<PirateFighter>());
		Assert.Equal(25f, game.Find<PirateStation>("PirateStation").Get("Health"));
	}

	[Fact]
	public void NoHitCountsInStationMode()
	{
		var game = Play.Start();
		var fighter = game.Find<PirateFighter>("PirateFighter");
		// The bolt comes from the builder registered for its path and is put on the fighter. In
		// station mode it must neither hurt nor move the fighter.
		var bolt = GD.Load<PackedScene>("res://actors/EnergyBoltPlayer.tscn").Instantiate<Node3D>();
		game.Find<SubViewport>("InGameViewport").AddChild(bolt);
		bolt.GlobalPosition = fighter.GlobalPosition;

		game.Do("wait 2");

		Assert.Equal(3f, fighter.Get("Health"));
		Play.Near(new Vector3(0, 0, -100), fighter.GlobalPosition);
	}

	[Fact]
	public void PirateFighterTurnsAdvancesAndFires()
	{
		var game = Play.Start("wait 30", "press 9", "wait 150");

		// The fighter starts from Z -100, closes in within 150 frames, and its fire takes the ship
		// below the full 15.
		Assert.True(game.Find<PirateFighter>("PirateFighter").GlobalPosition.Z > -99, "advanced on the ship");
		Assert.True(game.Find<ShipPC>("ShipPC").Health < 15);
	}

	[Fact]
	public void HealthBarFollowsTheShipsHealth()
	{
		var game = Play.Start("wait 1");
		var bar = game.Find<ShipHealthBar>("ShipHealthBar");
		Assert.False(bar.Visible);

		game.Do("wait 30", "press S 20");
		game.Find<ShipPC>("ShipPC").Health = 6;
		game.Do("wait 1");
		Assert.True(bar.Visible);
		// Health 6 gives a width of 34 to three decimals, and the -2 below gives 0, so negative
		// health shows an empty bar.
		Assert.Equal(34f, bar.Size.X, 3);

		game.Find<ShipPC>("ShipPC").Health = -2;
		game.Do("wait 1");
		Assert.Equal(0f, bar.Size.X);
	}

	[Fact]
	public void DestroyedShipReloadsWithFullHealth()
	{
		var game = Play.Start("wait 30", "press 9");
		game.Find<ShipPC>("ShipPC").Health = 1;
		// Until stops at the pause or after 600 frames, which is ten seconds.
		game.Until(_ => game.Tree.Paused);

		Assert.Equal("You have been\ndestroyed!", game.Find<CrawlScreen>("CrawlScreen").FindChildByType<Label>().Text);
		Assert.True(game.Tree.Paused);

		// Space after a 30-frame wait reloads the scene, with full health and back in the station.
		game.Do("wait 30", "press Space");

		Assert.Null(game.Find<CrawlScreen>("CrawlScreen"));
		Assert.Equal(15f, game.Find<ShipPC>("ShipPC").Health);
		Assert.True(game.InStation());
	}

	[Fact]
	public void TwentyFiveHitsDestroyThePirateStation()
	{
		var game = Play.Start("wait 30", "press 9", "press Space 500");

		Assert.Null(game.Find<PirateStation>("PirateStation"));
		Assert.Equal("You destroyed the\npirate station and\nrecovered the gems!",
			game.Find<CrawlScreen>("CrawlScreen").FindChildByType<Label>().Text);
	}

	[Fact]
	public void LeavingStationTwoAndDockingThereAgain()
	{
		// S stays held through both Until loops: the ship leaves station 2 at (60, 0, 20) and
		// later docks there again.
		var game = Play.Start("wait 30", "press 8", "wait 30", "hold S").Until(game => !game.InStation());
		Play.Near(new Vector3(60, 0, 20), game.Find<ShipPC>("ShipPC").GlobalPosition);

		game.Until(game => game.InStation());

		Assert.True(game.InStation());
		var robot = game.Find<InStationPC>("InStationPC");
		Play.Near(new Vector3(0, -200, 0), robot.GlobalPosition);
		Play.Near(game.Find<Node3D>("Station2EntryExitPoint").GlobalTransform.Basis.Z, robot.GlobalTransform.Basis.Z);
	}

	[Fact]
	public void DockingAtStationOnePutsTheRobotAtItsEntry()
	{
		var game = Play.InShip().Do("hold S").Until(game => game.InStation());

		Assert.True(game.InStation());
		Play.Near(new Vector3(0, -100, 0), game.Find<InStationPC>("InStationPC").GlobalPosition);
	}

	[Fact]
	public void AsteroidIsPlacedOnceThenSpins()
	{
		var game = Play.Start("wait 1");
		var asteroid = game.Find<Asteroid>("Asteroid");
		var placed = asteroid.GlobalPosition;
		Assert.InRange(placed.Y, -10f, 10f);
		// Y is only bounded within ±10, while X and Z are exactly 40 and -40.
		Assert.Equal((40f, -40f), (placed.X, placed.Z));
		var facing = asteroid.GlobalTransform.Basis.Z;

		game.Do("wait 60");

		// Over 60 frames the position holds while the facing moves by 0.001 to 0.2.
		Assert.Equal(placed.ToString(), asteroid.GlobalPosition.ToString());
		Assert.InRange(facing.DistanceTo(asteroid.GlobalTransform.Basis.Z), 0.001f, 0.2f);
	}
}
