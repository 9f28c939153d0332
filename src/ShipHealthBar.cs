/*
 * Sizes a bar to the ship's current health and hides it while the game is in station mode.
 */
using Godot;

public partial class ShipHealthBar : TextureRect
{
    private float PlayerMaxHP;

    public override void _Process(double delta)
    {
        base._Process(delta);
        Visible = !Util.FindParentByType<Default>(this).IsInStationMode;
        // Zero means the maximum hasn't been read yet, so the first frame's health becomes the
        // full-bar value. At 50 of 100 health, the width is 42.5.
        if (PlayerMaxHP == 0)
            PlayerMaxHP = Util.FindChildByType<ShipPC>(GetTree().CurrentScene).Health;
        Size = new Vector2(Mathf.Max(Util.FindChildByType<ShipPC>(GetTree().CurrentScene).Health / PlayerMaxHP * 85, 0), Size.Y);
    }
}
