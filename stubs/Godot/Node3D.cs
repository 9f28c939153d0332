// Stand-in of the Godot engine (not Godot's code): 3D nodes, cameras, meshes, animation and audio
// players. Nothing is drawn or heard: a player prints the sound that it plays.
using System;

namespace Godot;

public class Node3D : Node
{
	public Transform3D Transform { get; set; } = Transform3D.Identity;
	public bool Visible { get; set; } = true;

	Transform3D ParentTransform => GetParent() is Node3D parent ? parent.GlobalTransform : Transform3D.Identity;

	public Vector3 Position
	{
		get => Transform.Origin;
		set => Transform = new(Transform.Basis, value);
	}

	public Transform3D GlobalTransform
	{
		get => ParentTransform * Transform;
		set => Transform = ParentTransform.AffineInverse() * value;
	}

	public Vector3 GlobalPosition
	{
		get => GlobalTransform.Origin;
		set => GlobalTransform = new(GlobalTransform.Basis, value);
	}

	public Vector3 GlobalRotation
	{
		get => GlobalTransform.Basis.GetEuler();
		set => GlobalTransform = new(Basis.FromEuler(value), GlobalPosition);
	}

	public void Rotate(Vector3 axis, float angle) => Transform = new(Transform.Basis.Rotated(axis, angle), Position);

	public void RotateY(float angle) => Rotate(Vector3.Up, angle);

	/// <summary>Turns the node so that its -Z axis points at the target.</summary>
	public void LookAt(Vector3 target, Vector3? up = null)
	{
		var z = (GlobalPosition - target).Normalized();
		var x = (up ?? Vector3.Up).Cross(z).Normalized();
		GlobalTransform = new(new Basis { X = x, Y = z.Cross(x), Z = z }, GlobalPosition);
	}
}

/// <summary>One camera is current in each viewport.</summary>
public class Camera3D : Node3D
{
	bool current;

	public bool Current
	{
		get => IsInsideTree() ? GetViewport().Camera == this : current;
		set
		{
			current = value;
			if (!IsInsideTree())
				return;
			if (value)
				GetViewport().Camera = this;
			else if (GetViewport().Camera == this)
				GetViewport().Camera = null;
		}
	}

	internal override void Entered()
	{
		if (current)
			Current = true;
	}
}

public class MeshInstance3D : Node3D
{
	public uint Layers { get; set; } = 1;
	public Material MaterialOverride { get; set; }
}

/// <summary>Setting an animation restarts it at 0; its position grows by delta × SpeedScale.</summary>
public class AnimationPlayer : Node
{
	string animation = "";

	public float SpeedScale { get; set; } = 1;
	public double CurrentAnimationPosition { get; private set; }

	public string CurrentAnimation
	{
		get => animation;
		set
		{
			animation = value;
			CurrentAnimationPosition = 0;
		}
	}

	public override void _Process(double delta)
	{
		if (animation != "")
			CurrentAnimationPosition += delta * SpeedScale;
	}
}

/// <summary>Plays nothing: it prints the sound and raises Finished on the next frame.</summary>
public class AudioStreamPlayer : Node
{
	ulong finishAt;

	public AudioStream Stream { get; set; }
	public float VolumeDb { get; set; }
	public float PitchScale { get; set; } = 1;
	public event Action Finished;

	public void Play(float fromPosition = 0) => finishAt = Start(this, Stream);

	public override void _Process(double delta)
	{
		if (Ends(this, ref finishAt))
			Finished?.Invoke();
	}

	internal static ulong Start(Node player, AudioStream stream)
	{
		GD.Print($"[sound] {stream?.ResourcePath}");
		return player.GetTree().Frames + 1;
	}

	internal static bool Ends(Node player, ref ulong finishAt)
	{
		if (finishAt == 0 || player.GetTree().Frames < finishAt)
			return false;
		finishAt = 0;
		return true;
	}
}

public class AudioStreamPlayer3D : Node3D
{
	ulong finishAt;

	public AudioStream Stream { get; set; }
	public float VolumeDb { get; set; }
	public float PitchScale { get; set; } = 1;
	public event Action Finished;

	public void Play(float fromPosition = 0) => finishAt = AudioStreamPlayer.Start(this, Stream);

	public override void _Process(double delta)
	{
		if (AudioStreamPlayer.Ends(this, ref finishAt))
			Finished?.Invoke();
	}
}
