/*
 * Drives an enemy ship inside a SubViewport. On each physics step, unless the Default ancestor is
 * in station mode, it turns toward a ShipPC within 80 units, moves forward once aimed, and fires
 * on a charge timer. TakeDamage removes the ship when its health reaches zero.
 */
using Godot;

public partial class PirateFighter : AnimatableBody3D
{
	[Export()]
	float Health;

	float FireCharge = 0f;

	public override void _PhysicsProcess(double delta)
	{
		base._PhysicsProcess(delta);

		if (Util.FindParentByType<Default>(this).IsInStationMode)
		{
			return;
		}

		var player = Util.FindChildByType<ShipPC>(Util.FindParentByType<SubViewport>(this));
		if (player != null)
		{
			var distance = player.GlobalPosition - GlobalPosition;
			if (distance.Length() < 80)
			{

				var normalPlayer = distance.Normalized();

				var normalDir = -GlobalTransform.Basis.Z.Normalized();
				// The signed angle about Up sets the turn direction, since angle/|angle| is ±1. At
				// a delta of 1/60 each step turns about 0.067 rad, and LookAt closes any smaller
				// gap exactly.
				var angle = normalDir.SignedAngleTo(normalPlayer, Vector3.Up);
				var turnStep = 4f * (float)delta;
				if (Mathf.Abs(angle) < turnStep)
				{
					LookAt(player.GlobalPosition);
				}
				else
				{
					RotateY((angle / Mathf.Abs(angle) * turnStep));
				}

				if (Mathf.Abs(angle) < 0.05f)
				{
					Position = Position + -Transform.Basis.Z * (float)delta * 4;
				}

				// weapons fire check
				if (FireCharge >= 1.2 && Mathf.Abs(angle) < 0.2f)
				{
					// Each entry is a sideways offset along local X for one bolt; the single 0
					// fires one bolt from the centre.
					foreach (float x in new float[] { 0f })
					{
						var shot = GD.Load<PackedScene>("res://actors/EnergyBoltEnemy.tscn").Instantiate<Node3D>();
						Util.FindParentByType<SubViewport>(this).AddChild(shot);
						shot.GlobalPosition = GlobalPosition + GlobalTransform.Basis.X * x;
						shot.LookAt(player.GlobalPosition);
					}
					FireCharge = 0;
				}
				// Charge builds only while a target is within 80 units, and it starts again from
				// zero after each volley.
				FireCharge += (float)delta;

				return;
			}
		}
		else
		{
			GD.Print("No target!");
		}
	}

	public void TakeDamage(float damage)
	{
		Health -= damage;
		if (Health <= 0)
		{
			QueueFree();
		}
	}
}
