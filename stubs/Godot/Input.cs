// Stand-in of the Godot engine (not Godot's code): input events, held keys, and the input map
// read from the [input] section of project.godot.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using System.Text.RegularExpressions;
using Godot.Collections;

namespace Godot;

public enum Key : long
{
	None = 0, Space = 32,
	Key0 = 48, Key1, Key2, Key3, Key4, Key5, Key6, Key7, Key8, Key9,
	A = 65, B, C, D, E, F, G, H, I, J, K, L, M, N, O, P, Q, R, S, T, U, V, W, X, Y, Z,
}

public enum MouseButton : long { None, Left, Right, Middle }

public class InputEvent : Resource
{
	internal virtual bool Matches(InputEvent bound) => false;

	public virtual bool IsPressed() => false;

	/// <summary>
	/// This ignores allowEcho and exactMatch and only checks the event against the action's
	/// bindings. Godot honours both arguments.
	/// </summary>
	public bool IsActionPressed(string action, bool allowEcho = false, bool exactMatch = false) =>
		IsPressed() && InputMap.ActionGetEvents(action).Any(Matches);
}

public class InputEventWithModifiers : InputEvent
{
	public bool Pressed { get; set; }

	public override bool IsPressed() => Pressed;
}

public class InputEventKey : InputEventWithModifiers
{
	public Key PhysicalKeycode { get; set; }

	internal override bool Matches(InputEvent bound) => bound is InputEventKey key && key.PhysicalKeycode == PhysicalKeycode;
}

public class InputEventMouseButton : InputEventWithModifiers
{
	public MouseButton ButtonIndex { get; set; }
	public Vector2 Position { get; set; }

	internal override bool Matches(InputEvent bound) => bound is InputEventMouseButton button && button.ButtonIndex == ButtonIndex;
}

public static class InputMap
{
	static readonly Dictionary<string, Array<InputEvent>> actions = Read();

	/// <summary>Each line of [input] binds an action to physical keycodes and mouse buttons.</summary>
	static Dictionary<string, Array<InputEvent>> Read()
	{
		var text = File.ReadAllText(ResourceLoader.Globalize("res://project.godot"));
		var input = text[(text.IndexOf("[input]") + 7)..].Split("\n[")[0];
		var map = new Dictionary<string, Array<InputEvent>>();
		foreach (Match action in Regex.Matches(input, @"^(\w+)=(.*)$", RegexOptions.Multiline))
		{
			var events = map[action.Groups[1].Value] = new();
			foreach (Match key in Regex.Matches(action.Groups[2].Value, @"""physical_keycode"":(\d+)"))
				events.Add(new InputEventKey { PhysicalKeycode = (Key)long.Parse(key.Groups[1].Value) });
			foreach (Match button in Regex.Matches(action.Groups[2].Value, @"""button_index"":(\d+)"))
				events.Add(new InputEventMouseButton { ButtonIndex = (MouseButton)long.Parse(button.Groups[1].Value) });
		}
		return map;
	}

	public static Array<InputEvent> ActionGetEvents(string action) => actions.GetValueOrDefault(action) ?? new();
}

public static class Input
{
	internal static readonly HashSet<Key> Held = new();

	/// <summary>
	/// Only held keys are checked here, so a mouse-button binding never counts. In Godot, a held
	/// mouse button also makes its action pressed.
	/// </summary>
	public static bool IsActionPressed(string action, bool exactMatch = false) =>
		Held.Any(key => new InputEventKey { PhysicalKeycode = key, Pressed = true }.IsActionPressed(action));

	/// <summary>Feeds an event to the game: keys are held or let go, and the next frame delivers it.</summary>
	public static void ParseInputEvent(InputEvent @event)
	{
		if (@event is InputEventKey key && key.Pressed)
			Held.Add(key.PhysicalKeycode);
		else if (@event is InputEventKey released)
			Held.Remove(released.PhysicalKeycode);
		Time.Tree.Events.Add(@event);
	}
}

/// <summary>A debug build, as a run from the editor is.</summary>
public static class OS
{
	/// <summary>
	/// Always true here, whereas Godot returns false in an exported release build.
	/// </summary>
	public static bool IsDebugBuild() => true;

	public static string GetKeycodeString(Key code) => code.ToString().Replace("Key", "");

	public static Key FindKeycodeFromString(string @string) =>
		Enum.TryParse("Key" + @string, out Key key) || Enum.TryParse(@string, out key) ? key : Key.None;
}
