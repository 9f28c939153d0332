/*
 * Recentres on the viewport's active camera each frame so the sky never seems nearer.
 */
using Godot;

public partial class SkySphere : MeshInstance3D
{
  public override void _Ready()
  {
    this.Visible = true;
  }

  public override void _Process(double delta)
  {
    this.GlobalPosition = this.GetViewport().GetCamera3D().GlobalPosition;
  }
}
