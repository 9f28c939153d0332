/*
 * Moves the player inside a station: left and right turn about Y, forward and backward slide along
 * the facing axis, and input is ignored unless the child camera is current and Frozen is false.
 */
using Godot;

[ScriptPath("res://actors/InStationPC.cs")]
public partial class InStationPC : CharacterBody3D
{
	[Export] private float SpinRate = 1f;
	[Export] private float MoveSpeed;

	public bool Frozen = false;

	public override void _PhysicsProcess(double delta)
	{
		base._PhysicsProcess(delta);

		if(!Util.FindChildByType<Camera3D>(this).Current || Frozen)
			return;

		// Handle player input.
		if(Input.IsActionPressed("left"))
		{
			RotateY((float)(SpinRate * delta));
		}

		if(Input.IsActionPressed("right"))
		{
			RotateY(-(float)(SpinRate * delta));
		}


		if(Input.IsActionPressed("forward"))
		{
			Velocity = -GlobalTransform.Basis.Z * MoveSpeed;
		}
		else if(Input.IsActionPressed("backward"))
		{
			Velocity = GlobalTransform.Basis.Z * MoveSpeed;
		}
		else
		{
			// No momentum is kept once the keys are released.
			Velocity = Vector3.Zero;
		}

		MoveAndSlide();
	}
}
