// Stand-in of the Godot engine (not Godot's code): contacts, not a physics engine. Two objects
// touch where the spheres of their first CollisionShape3D children overlap.
using System;
using System.Collections.Generic;
using System.Linq;

namespace Godot;

public class Shape3D : Resource
{
}

public class SphereShape3D : Shape3D
{
	public float Radius { get; set; } = 0.5f;
}

public class CollisionShape3D : Node3D
{
	public Shape3D Shape { get; set; }
}

public class CollisionObject3D : Node3D
{
	internal bool Touches(CollisionObject3D other, Vector3 move = default) => Gap(other, move) < 0;

	/// <summary>The distance between the two spheres' surfaces, after this one moves; none is far.</summary>
	internal float Gap(CollisionObject3D other, Vector3 move = default)
	{
		var mine = Shape();
		var theirs = other.Shape();
		if (mine?.Shape is not SphereShape3D a || theirs?.Shape is not SphereShape3D b || other == this)
			return float.MaxValue;
		return (mine.GlobalPosition + move).DistanceTo(theirs.GlobalPosition) - a.Radius - b.Radius;
	}

	CollisionShape3D Shape() =>
		Enumerable.Range(0, GetChildCount()).Select(i => GetChild(i)).OfType<CollisionShape3D>().FirstOrDefault();
}

public class Area3D : CollisionObject3D
{
	readonly HashSet<Node3D> inside = new();

	public event Action<Node3D> BodyEntered;

	/// <summary>Raises BodyEntered on each area for each body that has started to touch it.</summary>
	internal static void Contacts(List<Node> nodes)
	{
		foreach (var area in nodes.OfType<Area3D>())
		{
			foreach (var body in nodes.OfType<PhysicsBody3D>())
			{
				if (!area.Touches(body))
					area.inside.Remove(body);
				else if (area.inside.Add(body))
					area.BodyEntered?.Invoke(body);
			}
		}
	}
}

public class PhysicsBody3D : CollisionObject3D
{
}

public class StaticBody3D : PhysicsBody3D
{
}

public class AnimatableBody3D : StaticBody3D
{
	public bool SyncToPhysics { get; set; } = true;
}

public class KinematicCollision3D
{
	readonly GodotObject collider;

	internal KinematicCollision3D(GodotObject collider) { this.collider = collider; }

	public int GetCollisionCount() => 1;
	public GodotObject GetCollider(int collisionIndex = 0) => collider;
}

public class CharacterBody3D : PhysicsBody3D
{
	KinematicCollision3D lastCollision;

	public Vector3 Velocity { get; set; }

	/// <summary>Moves by Velocity over the step, unless that brings it into a static or animatable body.</summary>
	public bool MoveAndSlide()
	{
		var move = Velocity * (float)SceneTree.Step;
		var obstacle = GetTree().Nodes().OfType<StaticBody3D>()
			.FirstOrDefault(body => Touches(body, move) && Gap(body, move) < Gap(body));
		lastCollision = obstacle == null ? null : new KinematicCollision3D(obstacle);
		if (obstacle == null)
			GlobalPosition += move;
		else
			Velocity = Vector3.Zero;
		return obstacle != null;
	}

	public KinematicCollision3D GetLastSlideCollision() => lastCollision;
}
