/*
 * Flies a player ship from input while its child camera is current: it fires paired bolts on a
 * 0.35 second charge, turns and strafes along its local axes, and eases velocity toward the
 * pressed direction. Bumping a node named Station or Station2 switches the ancestor Default's
 * mode; TakeDamage reloads the default map once Health reaches zero.
 */
using Godot;

public partial class ShipPC : CharacterBody3D
{
  [Export]
  float SpinRate = 1.0f;

  [Export]
  float MoveSpeed = 0.0f;
  
  [Export]
  float Acceleration = 1.0f;

  [Export]
  public float Health = 15.0f;

  /// <summary>
  /// Seconds since the last volley; firing needs at least 0.35.
  /// </summary>
  float FireCharge = 0.0f;

  public void TakeDamage(float amt) {
    // Ignoring hits once dead keeps the crawl screen from being shown twice.
    if (Health <= 0) return;
    Health -= amt;
    if (Health <= 0) {
      var tree = this.GetTree();
      CrawlScreen.PutUpCrawlScreen(this, "You have been\ndestroyed!", () => { tree.ChangeSceneToFile("res://maps/Default.tscn"); });
    }
  }
  
  public override void _PhysicsProcess(double delta)
  {
    if (!Util.FindChildByType<Camera3D>(this).Current) {
      // Don't handle input
      return;
    }
  
    var velocity = Vector3.Zero;


    if (Input.IsActionPressed("fire") && FireCharge >= 0.35f) {
      
      // Bolts spawn 1.5 units either side of the ship along its local X axis.
      var gun_offsets = new float[]{-1.5f, 1.5f};
      foreach (var gun_offset in gun_offsets)
      {
        var bolt = GD.Load<PackedScene>("res://actors/EnergyBoltPlayer.tscn").Instantiate<Node3D>();
        // Add the bolt to the parent, so that it is in 3d space instead of viewport space
        Util.FindParentByType<SubViewport>(this).AddChild(bolt);
        bolt.GlobalPosition = GlobalPosition + GlobalTransform.Basis.Column0 * gun_offset;
        bolt.GlobalRotation = GlobalRotation;
      }
      
      // Reset before the increment below, so the next volley comes about 0.35 seconds later.
      FireCharge = 0.0f;
    }

    FireCharge += (float)delta;

    if (Input.IsActionPressed("left")) {
      Rotate(GlobalTransform.Basis.Column1, (float)(SpinRate * delta));
    }

    if (Input.IsActionPressed("right")) {
      Rotate(GlobalTransform.Basis.Column1, -(float)(SpinRate * delta));
    }

    if (Input.IsActionPressed("spin_left")) {
      velocity -= GlobalTransform.Basis.Column0 * MoveSpeed;
    }

    if (Input.IsActionPressed("spin_right")) {
      velocity += GlobalTransform.Basis.Column0 * MoveSpeed;
    }

    if (Input.IsActionPressed("forward")) {
      velocity -= GlobalTransform.Basis.Column2 * MoveSpeed;
    }

    if (Input.IsActionPressed("backward")) {
      velocity += GlobalTransform.Basis.Column2 * MoveSpeed;
    }

    if (Input.IsActionPressed("up")) {
      velocity += GlobalTransform.Basis.Column1 * MoveSpeed;
    }

    if (Input.IsActionPressed("down")) {
      velocity -= GlobalTransform.Basis.Column1 * MoveSpeed;
    }

    Position = Util.Vec(this.Position.X, Util.Clamp(this.Position.Y, -10.0f, 10.0f), this.Position.Z);

    var acc_this_time = Acceleration * (float)delta;

    // Velocity changes by at most Acceleration*delta per step; e.g. 1 and 0.5 give a 0.5 step, and
    // a smaller gap snaps straight to the target to avoid overshoot.
    if (this.Velocity.DistanceTo(velocity) < acc_this_time) {
      // We are close enough to our desired velocity, so just set it directly
      this.Velocity = velocity;
    } else {
      // Do our acceleration vector
      this.Velocity = this.Velocity + ((velocity - this.Velocity).Normalized() * acc_this_time);
    }
    
    MoveAndSlide();

    // Only the first collision of the last slide is checked.
    if (GetLastSlideCollision() != null && GetLastSlideCollision().GetCollisionCount() > 0) {
      if (GetLastSlideCollision().GetCollider(0) is Node3D node) {
        if (node.Name == "Station") {
          Util.FindParentByType<Default>(this).Station1Mode();
        }
        if (node.Name == "Station2") {
          Util.FindParentByType<Default>(this).Station2Mode();
        }
      }
    }
  }
}
