using System;
using System.Linq;
using Godot;
using Xunit;

// The engine's stand-in keeps one clock and one keyboard.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

/// <summary>Starts the game on the host and types commands into it, as a player would.</summary>
public static class Play
{
	public static Game Start(params string[] commands)
	{
		var game = new Game();
		game.Do(commands);
		return game;
	}

	public static Game Do(this Game game, params string[] commands)
	{
		foreach (var command in commands)
			game.Run(command);
		return game;
	}

	/// <summary>Runs frames until the game is done, ten seconds at most.</summary>
	public static Game Until(this Game game, Func<Game, bool> done)
	{
		for (int frame = 0; frame < 600 && !done(game); frame++)
			game.Wait(1);
		return game;
	}

	/// <summary>Leaves station 1 after the 500 ms that a switch waits for.</summary>
	public static Game InShip() => Start("wait 30", "press S 20");

	public static int Count<T>(this Game game) where T : Node => game.Tree.CurrentScene.FindChildrenByType<T>().Count();

	public static bool InStation(this Game game) => ((Default)game.Tree.CurrentScene).IsInStationMode;

	public static void Near(Vector3 expected, Vector3 actual) =>
		Assert.True(actual.DistanceTo(expected) < 0.1f, $"{actual} is not {expected}");
}
