using Godot;

namespace LD60;

/// <summary>
/// This node exists for the sole purpose of starting a robot battle when the player
/// collides with the area defined by this node and its CollisionShape3D
/// </summary>
public partial class RobotFightStart : Area3D
{

	public override void _Ready()
	{
		base._Ready();
		GD.Print("Robot area ready");

		// Subscribed once here; the handler runs for every physics body entering, not just the
		// player.
		BodyEntered += BodyEnteredHandler;

	}

	private void BodyEnteredHandler(Node3D other)
	{
		GD.Print($"{other} has entered the area");

		// Only trigger a robot battle if this area has hit an InStationPC. That is, the player
		// must be in their robot
		if (other is InStationPC inStationPC)
		{
			GD.Print($"FIGHT START!");

			inStationPC.Frozen = true;

			// Looks upward for the nearest Viewport, so the fight UI must sit under the same
			// viewport as this area.
			Util.FindParentByType<Viewport>(this).FindChildByType<RobotFightUi>().Visible = true;
		}
	}


}
