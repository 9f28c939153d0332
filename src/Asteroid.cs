/*
 * Gives an asteroid a one-time random placement on its first physics frame, then spins it slowly
 * on every later frame about a random axis chosen in _Ready.
 */
using Godot;

[ScriptPath("res://actors/Asteroid.cs")]
public partial class Asteroid : AnimatableBody3D
{
	private Vector3 RotationAxis;
	private bool HasBeenPlaced = false;

	public override void _Ready()
	{
		base._Ready();

		// Normalized because Rotate expects a unit-length axis.
		RotationAxis = new Vector3(Util.RandF(-1f, 1f), Util.RandF(-1f, 1f), Util.RandF(-1f, 1f)).Normalized();
	}

	public override void _PhysicsProcess(double delta)
	{
		base._PhysicsProcess(delta);

		if(!HasBeenPlaced)
		{
			this.SyncToPhysics = false;
			GlobalRotation = new Vector3(Util.RandF(-1000f, 1000f), Util.RandF(-1000f, 1000f), Util.RandF(-1000f, 1000f));
			GD.Print($"Asteroid starting at {GlobalPosition}");
			// Only the height changes, by up to 10 units either way.
			var new_pos = new Vector3(GlobalPosition.X, GlobalPosition.Y + Util.RandF(-10f, 10f), GlobalPosition.Z);
			GlobalPosition = new_pos;
			GD.Print($"Asteroid placed at {GlobalPosition} by placing it at {new_pos}");
			HasBeenPlaced = true;
		}
		else
		{
			this.SyncToPhysics = true;

			Rotate(RotationAxis, (float)delta * 0.1f);
		}
	}
}
