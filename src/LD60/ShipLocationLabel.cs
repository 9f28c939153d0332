/*
 * Each frame shows the ship's sector code, visible only while the active camera's parent is the
 * ship.
 */
using Godot;

namespace LD60;

public partial class ShipLocationLabel : Label
{
    public override void _Process(double delta)
    {
        base._Process(delta);

	    var ship = Util.FindParentByType<SubViewport>(this).FindChildByType<ShipPC>();
		if (ship is not null) {
			Text = LocToSector(ship.Position);
		}

		Visible = GetViewport().GetCamera3D().GetParent() is ShipPC;
    }

	public static string LocToSector(Vector3 loc) {
		// Offsets by 100 and divides by 10, with Z negated; X 42, Z -20 gives 014012.
		var x = Mathf.RoundToInt((loc.X + 100) / 10);
		var y = Mathf.RoundToInt((-loc.Z + 100) / 10);
		return $"{x:000}{y:000}";
	}
}
