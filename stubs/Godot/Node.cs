// Stand-in of the Godot engine (not Godot's code): objects, the scene tree and its frame.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Reflection;

namespace Godot;

public enum Error { Ok }

[AttributeUsage(AttributeTargets.Field | AttributeTargets.Property)]
public class ExportAttribute : Attribute
{
}

[AttributeUsage(AttributeTargets.Class)]
public class ScriptPathAttribute : Attribute
{
	public ScriptPathAttribute(string path) { }
}

public class GodotObject
{
	/// <summary>Reaches an [Export] field by name, as a scene file sets it.</summary>
	FieldInfo Field(string name) =>
		GetType().GetField(name, BindingFlags.Instance | BindingFlags.Public | BindingFlags.NonPublic);

	/// <summary>
	/// Only fields are reached, not properties. A name with no matching field throws here, while
	/// Godot's Set leaves the object unchanged.
	/// </summary>
	public void Set(string property, object value) => Field(property).SetValue(this, value);

	public object Get(string property) => Field(property).GetValue(this);
}

public class Node : GodotObject
{
	public enum ProcessModeEnum { Inherit, Pausable, WhenPaused, Always, Disabled }

	public string Name { get; set; } = "";
	public ProcessModeEnum ProcessMode { get; set; }

	Node parent;
	readonly List<Node> children = new();
	SceneTree tree;
	bool ready;

	public virtual void _Ready() { }
	public virtual void _ExitTree() { }
	public virtual void _Input(InputEvent @event) { }
	public virtual void _PhysicsProcess(double delta) { }
	public virtual void _Process(double delta) { }

	public Node GetParent() => parent;
	public int GetChildCount(bool includeInternal = false) => children.Count;
	public Node GetChild(int idx, bool includeInternal = false) => children[idx];
	public SceneTree GetTree() => tree;
	public bool IsInsideTree() => tree != null;
	/// <summary>
	/// A node outside a tree is never freed in this stub. Godot frees a queued node at the end of
	/// the frame whether or not it is in the tree.
	/// </summary>
	public void QueueFree() => tree?.Freeing.Add(this);

	public Viewport GetViewport()
	{
		for (var node = this; node != null; node = node.parent)
			if (node is Viewport viewport)
				return viewport;
		return null;
	}

	public void AddChild(Node node)
	{
		// Sibling names are not made unique here. Godot renames a child whose name a sibling
		// already has, so duplicate names such as the three "PirateFighter" nodes stay equal only
		// in this stub.
		if (node.Name == "")
			node.Name = node.GetType().Name;
		node.parent = this;
		children.Add(node);
		if (tree != null)
			node.Enter(tree);
	}

	public void RemoveChild(Node node)
	{
		children.Remove(node);
		node.parent = null;
		if (tree != null)
			node.Exit();
	}

	internal virtual void Entered() { }

	/// <summary>Enters the subtree top-down; each node is ready once, after its children.</summary>
	internal void Enter(SceneTree sceneTree)
	{
		tree = sceneTree;
		Entered();
		foreach (var child in children.ToArray())
			child.Enter(sceneTree);
		if (!ready)
		{
			ready = true;
			_Ready();
		}
	}

	void Exit()
	{
		foreach (var child in children.AsEnumerable().Reverse().ToArray())
			child.Exit();
		_ExitTree();
		tree = null;
	}

	internal void Collect(List<Node> into)
	{
		into.Add(this);
		foreach (var child in children)
			child.Collect(into);
	}

	internal bool CanProcess()
	{
		var node = this;
		while (node.ProcessMode == ProcessModeEnum.Inherit && node.parent != null)
			node = node.parent;
		return node.ProcessMode switch
		{
			ProcessModeEnum.Always => true,
			ProcessModeEnum.Disabled => false,
			ProcessModeEnum.WhenPaused => tree.Paused,
			_ => !tree.Paused,
		};
	}
}

public class SceneTree
{
	/// <summary>
	/// Each frame runs exactly one physics step and one process step, both with this fixed delta,
	/// unlike Godot's measured frame time.
	/// </summary>
	internal const double Step = 1.0 / 60;

	public Window Root { get; } = new() { Name = "root" };
	public Node CurrentScene { get; set; }
	public bool Paused { get; set; }

	internal ulong Frames;
	internal readonly List<InputEvent> Events = new();
	internal readonly List<Node> Freeing = new();
	string nextScene;

	/// <summary>A new tree restarts the clock, the held keys and the random numbers, so runs repeat.</summary>
	public SceneTree()
	{
		Time.Tree = this;
		Input.Held.Clear();
		GD.Random = new Random(60);
		Root.Enter(this);
	}

	public Error ChangeSceneToFile(string path)
	{
		nextScene = path;
		return Error.Ok;
	}

	internal List<Node> Nodes()
	{
		var nodes = new List<Node>();
		Root.Collect(nodes);
		return nodes;
	}

	IEnumerable<Node> Running(bool reversed = false)
	{
		var nodes = Nodes();
		if (reversed)
			nodes.Reverse();
		return nodes.Where(node => node.IsInsideTree() && node.CanProcess());
	}

	/// <summary>Input, physics, contacts and process calls, then the frees and the scene change.</summary>
	internal void Frame()
	{
		Frames++;
		var events = Events.ToArray();
		Events.Clear();
		foreach (var @event in events)
			foreach (var node in Running(true))
				node._Input(@event);
		foreach (var node in Running())
			node._PhysicsProcess(Step);
		if (!Paused)
			Area3D.Contacts(Nodes());
		foreach (var node in Running())
			node._Process(Step);
		Flush();
	}

	internal void Flush()
	{
		foreach (var node in Freeing.ToArray())
			node.GetParent()?.RemoveChild(node);
		Freeing.Clear();
		if (nextScene == null)
			return;
		if (CurrentScene != null)
			Root.RemoveChild(CurrentScene);
		CurrentScene = GD.Load<PackedScene>(nextScene).Instantiate();
		nextScene = null;
		Root.AddChild(CurrentScene);
	}
}

public class Viewport : Node
{
	internal Camera3D Camera;

	public Camera3D GetCamera3D() => Camera;

	/// <summary>Godot's default window size.</summary>
	public Rect2 GetVisibleRect() => new(Vector2.Zero, new Vector2(1152, 648));
}

public class Window : Viewport
{
}

public class SubViewport : Viewport
{
	public enum UpdateMode { Disabled, Once, WhenVisible, WhenParentVisible, Always }

	public UpdateMode RenderTargetUpdateMode { get; set; } = UpdateMode.WhenVisible;
}
