/*
 * Moves a bolt along its local forward axis each physics frame until its lifetime runs out. On
 * contact it damages a pirate fighter, pirate station or player ship, depending on the two
 * exported flags, and then frees itself.
 */
using Godot;

[ScriptPath("res://actors/EnergyBolt.cs")]
public partial class EnergyBolt : Node3D
{
	[Export] private bool CanHitPlayer;
	[Export] private bool CanHitEnemy;
	
	[Export] private float TimeToLive = 3f;
	[Export] private float Speed;

	private bool PlayedAudio = false;

	public override void _Ready()
	{
		base._Ready();

		var area = Util.FindChildByType<Area3D>(this);
		area.BodyEntered += HitSomething;
	}

	private void HitSomething(Node3D thing)
	{
		GD.Print($"We've hit {thing}");

		// Contacts do nothing while the ancestor Default reports station mode.
		if(Util.FindParentByType<Default>(this).IsInStationMode)
			return;

		if(CanHitEnemy && thing is PirateFighter fighter)
		{
			fighter.TakeDamage(1f);
			QueueFree();
		}

		if(CanHitEnemy && thing is PirateStation station)
		{
			station.TakeDamage(1f);
			QueueFree();
		}

		if(CanHitPlayer && thing is ShipPC ship)
		{
			ship.TakeDamage(1f);
			QueueFree();
		}

		// The hit sound plays on every contact, including bodies that take no damage.
		Util.SpawnOneShotSound("res://sounds/hit_space.wav", this, GlobalPosition, 15f, 1f);
	}

	public override void _PhysicsProcess(double delta)
	{
		base._PhysicsProcess(delta);

		if(!PlayedAudio)
		{
			Util.SpawnOneShotSound("res://sounds/fire_space_bolt.wav", this, GlobalPosition, 15f, 1f);

			PlayedAudio = true;
		}

		GlobalPosition += -GlobalTransform.Basis.Z * Speed * (float)delta;

		TimeToLive -= (float)delta;

		if(TimeToLive <= 0f)
		{
			QueueFree();
		}
	}
}
