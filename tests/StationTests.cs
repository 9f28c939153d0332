/*
 * Plays the station side of the game: the robot's walking, the fight that gives the coordinates,
 * the crawl screen after a loss, leaving for the ship, and the cheat keys. Each test starts a
 * fresh game through Play and reads node state after the given frames.
 */
using Godot;
using LD60;
using Xunit;

public class StationTests
{
	[Fact]
	public void StartsInStationModeWithTheFightHidden()
	{
		var game = Play.Start("wait 1");

		Assert.True(game.Find<InStationPC>("InStationPC").FindChildByType<Camera3D>().Current);
		Assert.False(game.Find<ShipPC>("ShipPC").FindChildByType<Camera3D>().Current);
		Assert.False(game.Find<RobotFightUi>("RobotFightUi").Visible);
		// In station mode the game viewport renders once, and the pixelated container shrinks by
		// 4.
		Assert.Equal(SubViewport.UpdateMode.Once, game.Find<SubViewport>("InGameViewport").RenderTargetUpdateMode);
		Assert.Equal(4, game.Find<PixelatedScreenSubViewportContainer>("PixelatedScreenSubViewportContainer").StretchShrink);
	}

	[Fact]
	public void RobotWalksAlongItsFacingAndTurns()
	{
		var game = Play.Start("press W 60");
		var robot = game.Find<InStationPC>("InStationPC");
		// Sixty frames of W move the robot 5 along -Z from its start at (0, -100, 0), while the
		// ship stays at Z 12.
		Play.Near(new Vector3(0, -100, -5), robot.GlobalPosition);

		game.Do("press A 60", "press W 60");

		Assert.True(robot.GlobalPosition.X < -4, $"turned left by a radian, then walked: {robot.GlobalPosition}");
		Play.Near(new Vector3(0, 0, 12), game.Find<ShipPC>("ShipPC").GlobalPosition);
	}

	[Fact]
	public void FrozenRobotIgnoresTheKeys()
	{
		var game = Play.Start();
		game.Find<InStationPC>("InStationPC").Frozen = true;

		game.Do("press W 60", "press A 30");

		// While the robot is Frozen, neither walking nor turning changes its position.
		Assert.Equal(new Vector3(0, -100, 0).ToString(), game.Find<InStationPC>("InStationPC").GlobalPosition.ToString());
	}

	[Fact]
	public void TwoLasersWinTheFightForTheCoordinates()
	{
		// Eighty frames of W reach the fight, which freezes the robot and shows the fight UI.
		var game = Play.Start("press W 80");
		var robot = game.Find<InStationPC>("InStationPC");
		Assert.True(robot.Frozen);
		Assert.True(game.Find<RobotFightUi>("RobotFightUi").Visible);

		game.Do("press 4");

		Assert.Null(game.Find<RobotFightStart>("RobotFightStart"));
		Assert.Equal("You=6 Robot=3", game.Find<Label>("HealthLabel").Text);
		Assert.EndsWith("Nobody wins", game.Find<Label>("OutcomeLabel").Text);

		// A second 4 ends the fight: the fight labels hide, the coordinates show and the robot can
		// move again.
		game.Do("press 4");

		Assert.All(game.Find<RobotFightUi>("RobotFightUi").FindChildrenByType<Label>(), label => Assert.False(label.Visible));
		var coordinates = game.Find<Label>("EncryptedCoordinates");
		Assert.True(coordinates.Visible);
		// The pirate station's sector 010025 in pirate code.
		Assert.Equal("You get encrypted\ncoordinates!\nJBJJXA", coordinates.Text);
		Assert.False(robot.Frozen);
	}

	[Fact]
	public void LosingTheFightShowsTheCrawlScreenUntilAKeyReloads()
	{
		var game = Play.Start("press W 80");
		// Eighteen presses of 1 lose the fight. While the game is paused, another 1 keeps the same
		// scene, and only Space after 30 frames loads a new one with the healths reset.
		for (int i = 0; i < 18; i++)
			game.Run("press 1");
		var scene = game.Tree.CurrentScene;

		Assert.Equal("KO! Better luck\nnext time!", game.Find<CrawlScreen>("CrawlScreen").FindChildByType<Label>().Text);
		Assert.True(game.Tree.Paused);
		Assert.Equal(SubViewport.UpdateMode.Always, game.Find<SubViewport>("InGameViewport").RenderTargetUpdateMode);
		game.Do("press 1");
		Assert.Same(scene, game.Tree.CurrentScene);

		game.Do("wait 30", "press Space");

		Assert.NotSame(scene, game.Tree.CurrentScene);
		Assert.False(game.Tree.Paused);
		Assert.Equal("You=6 Robot=9", game.Find<Label>("HealthLabel").Text);
	}

	[Fact]
	public void LeavingStationOnePutsTheShipAtItsExitPoint()
	{
		var game = Play.InShip();

		Assert.False(game.InStation());
		Assert.True(game.Find<ShipPC>("ShipPC").FindChildByType<Camera3D>().Current);
		Assert.False(game.Find<Label>("EncryptedCoordinates").Visible);
		Play.Near(new Vector3(0, 0, 20), game.Find<ShipPC>("ShipPC").GlobalPosition);
	}

	[Fact]
	public void LeavingWithin500MsIsRefused()
	{
		// Without the 30-frame wait (500 ms by GetTicksMsec, 30 * 1000 / 60), S is refused and the
		// ship stays at Z 12.
		var game = Play.Start("press S 20");

		Assert.True(game.InStation());
		Play.Near(new Vector3(0, 0, 12), game.Find<ShipPC>("ShipPC").GlobalPosition);
	}

	[Fact]
	public void StationCheatsTeleportTheRobotAndWinTheFight()
	{
		// Thirty frames of A turn the robot half a radian, so its facing's X is near sin 0.5,
		// about 0.48. Key 8 then moves the robot to station 2 and keeps that facing.
		var game = Play.Start("press A 30", "wait 30", "press 8");
		var robot = game.Find<InStationPC>("InStationPC");
		Play.Near(new Vector3(0, -200, -3), robot.GlobalPosition);
		Assert.True(robot.GlobalTransform.Basis.Z.X > 0.4f, "the facing is kept");

		game.Do("wait 30", "press 7");

		// Key 7 puts the robot back at (0, -100, 0) facing +Z, and key 0 pressed during the fight
		// wins it.
		Play.Near(new Vector3(0, -100, 0), robot.GlobalPosition);
		Play.Near(new Vector3(0, 0, 1), robot.GlobalTransform.Basis.Z);

		game.Do("press W 80", "press 0");

		Assert.True(game.Find<Label>("EncryptedCoordinates").Visible);
	}
}
