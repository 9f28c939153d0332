/*
 * Runs the game headless from text commands on standard input. The constructor registers the
 * scenes built in code, makes a fresh scene tree and loads the main scene before any command is
 * read. Run turns each line into input events or frame steps on that one tree. Queued events reach
 * nodes only when Wait steps a frame, and State prints the current scene, one node per line.
 */
using System;
using System.Linq;
using System.Reflection;
using System.Text;
using Godot;

/// <summary>
/// Does the engine's part: starts the main scene, runs frames and feeds the typed commands.
/// </summary>
public class Game
{
	public readonly SceneTree Tree;

	public Game()
	{
		Scenes.Register();
		Tree = new SceneTree();
		Tree.ChangeSceneToFile(Scenes.Main);
		// ChangeSceneToFile only records the path. Flush builds the scene and adds it under the
		// root, so CurrentScene and its _Ready calls exist before the first command.
		Tree.Flush();
	}

	public static void Main()
	{
		var game = new Game();
		// The loop ends when ReadLine returns null at the end of input.
		for (var line = Console.ReadLine(); line != null; line = Console.ReadLine())
			game.Run(line);
	}

	public T Find<T>(string name) where T : Node => Tree.CurrentScene.FindChildByName<T>(name);

	public void Run(string line)
	{
		var words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries);
		// A blank line splits into no words, so FirstOrDefault gives null and the line is ignored.
		switch (words.FirstOrDefault())
		{
			case null:
				break;
			case "hold":
			case "release":
				// The held-key set changes at once, but the event reaches nodes' _Input only on
				// the next frame that some later wait runs.
				Key(words[1], words[0] == "hold");
				break;
			case "press":
				Key(words[1], true);
				// For example, "press W 3" holds W for three frames and then queues the release,
				// which is delivered on the next frame run. Without a count, the key is held for
				// one frame.
				Wait(words.Length > 2 ? int.Parse(words[2]) : 1);
				Key(words[1], false);
				break;
			case "click":
				// Both the press and the release at (words[1], words[2]) are queued, and the
				// single Wait below delivers them in the same frame.
				foreach (var pressed in new[] { true, false })
					Input.ParseInputEvent(new InputEventMouseButton
					{
						ButtonIndex = MouseButton.Left, Pressed = pressed, Position = new Vector2(float.Parse(words[1]), float.Parse(words[2])),
					});
				Wait(1);
				break;
			case "wait":
				Wait(int.Parse(words[1]));
				break;
			case "state":
				Console.Write(State());
				break;
			default:
				Console.WriteLine($"Unknown command: {line}");
				break;
		}
	}

	/// <summary>
	/// In the stub, "Key" + name is tried first, so "5" becomes Key5 and "A" becomes A. An unknown
	/// name gives Key.None.
	/// </summary>
	void Key(string name, bool pressed) =>
		Input.ParseInputEvent(new InputEventKey { PhysicalKeycode = OS.FindKeycodeFromString(name), Pressed = pressed });

	public void Wait(int frames)
	{
		for (int i = 0; i < frames; i++)
			Tree.Frame();
	}

	/// <summary>One line a node of the current scene.</summary>
	public string State()
	{
		var state = new StringBuilder();
		// Nodes lists the tree depth-first from the root. SkipWhile starts at the current scene,
		// so the root is left out.
		foreach (var node in Tree.Nodes().SkipWhile(node => node != Tree.CurrentScene))
		{
			var path = node.Name;
			// This climbs to the root without including it. For example, the ship gives
			// "Default/PixelatedScreenSubViewportContainer/InGameViewport/ShipPC".
			for (var parent = node.GetParent(); parent != Tree.Root; parent = parent.GetParent())
				path = parent.Name + "/" + path;
			state.Append($"{path} {node.GetType().Name}");
			if (node is CanvasItem { Visible: false } or Node3D { Visible: false })
				state.Append(" hidden");
			if (node is Node3D node3D)
				state.Append($" at {node3D.GlobalPosition}");
			if (node is Control control)
				state.Append($" size={control.Size}");
			if (node is Label label)
				state.Append($" text=\"{label.Text.Replace("\n", "\\n")}\"");
			if (node is SubViewportContainer container)
				state.Append($" shrink={container.StretchShrink}");
			if (node is SubViewport viewport)
				state.Append($" update={viewport.RenderTargetUpdateMode}");
			if (node is MeshInstance3D { MaterialOverride: ShaderMaterial page })
				state.Append($" front={(page.GetShaderParameter("texture_front") as Resource)?.ResourcePath} back={(page.GetShaderParameter("texture_back") as Resource)?.ResourcePath}");
			// GetFields returns private fields only of the node's own class, not those of its base
			// classes.
			foreach (var field in node.GetType().GetFields(BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic))
				if (field.IsDefined(typeof(ExportAttribute)))
					state.Append($" {field.Name}={field.GetValue(node)}");
			if (node is Camera3D { Current: true })
				state.Append(" current");
			state.AppendLine();
		}
		return state.ToString();
	}
}
