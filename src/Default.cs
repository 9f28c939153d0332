/*
 * Drives the main scene: it switches the active camera between the on-foot station character and
 * the ship, and moves them to named points on station exits and debug cheats. Clicks open the
 * manual overlay and turn its pages, and the in-game SubViewport can be limited to roughly 30
 * renders a second. Nodes are looked up by name or type under this control each time they are
 * used. ShipMode and StationMode share one timestamp, so a switch within 500 ms of the previous
 * accepted one is refused and the caller stops there.
 */
using Godot;

public partial class Default : Control
{
    /// <summary>
    /// When true, InGameViewport renders only when _Process asks for a single update, instead of
    /// every frame.
    /// </summary>
    [Export] private bool ThirtyFPSMode = true;
    /// <summary>
    /// Tick time of the last accepted mode switch. It starts at 0, so a switch within 500 ms of
    /// engine start is also refused.
    /// </summary>
    private ulong LastModeSwitchTime;
    /// <summary>
    /// Tick time when _Process last asked the viewport to render.
    /// </summary>
    private ulong LastFrameRenderTime;
    public override void _Ready()
    {
        base._Ready();
        StationMode();

        // When the station character enters this exit area, the game switches to ship mode. Only
        // if that switch is accepted is the ship placed at the ExitPoint under Station2.
        Util.FindChildByName<Area3D>(this, "ExitStation2").BodyEntered += body =>
        {
            if (body is InStationPC inStationPC)
            {
                if (ShipMode())
                {
                    Util.FindChildByType<ShipPC>(this).GlobalPosition =
                        Util.FindChildByName<Node3D>(Util.FindChildByName<Node3D>(this, "Station2"), "ExitPoint")
                            .GlobalPosition;
                }
            }
        };

        // Same as the handler above, but for the first station, whose node is named Station.
        Util.FindChildByName<Area3D>(this, "ExitStation1").BodyEntered += body =>
        {
            if (body is InStationPC inStationPC)
            {
                if (ShipMode())
                {
                    Util.FindChildByType<ShipPC>(this).GlobalPosition =
                        Util.FindChildByName<Node3D>(Util.FindChildByName<Node3D>(this, "Station"), "ExitPoint")
                            .GlobalPosition;
                }
            }
        };
        foreach (var staticBody3D in new[]
                     { Util.FindChildByName<StaticBody3D>(this, "Station"), Util.FindChildByName<StaticBody3D>(this, "Station2") })
        {
        }

        // Asks for one render right away instead of waiting for the first interval in _Process.
        if (ThirtyFPSMode)
        {
            Util.FindChildByName<SubViewport>(this, "InGameViewport")
                .RenderTargetUpdateMode = SubViewport.UpdateMode.Once;
        }
    }

    public override void _Process(double delta)
    {
        base._Process(delta);
        if (ThirtyFPSMode)
        {
            // 1000 / 30 is integer division, giving 33 ms. A render is requested once more than 33
            // ms have passed, which gives roughly 30 renders a second.
            if (Time.GetTicksMsec() - LastFrameRenderTime > 1000 / 30)
            {
                Util.FindChildByName<SubViewport>(this, "InGameViewport")
                    .RenderTargetUpdateMode = SubViewport.UpdateMode.Once;
                LastFrameRenderTime = Time.GetTicksMsec();
            }
        }
    }

    public override void _Input(InputEvent @event)
    {
        base._Input(@event);
        // Cheat actions are handled only in debug builds.
        if (OS.IsDebugBuild() && @event.IsActionPressed("cheat_go_station_1"))
        {
            Station1Mode();
        }
        if (OS.IsDebugBuild() && @event.IsActionPressed("cheat_go_station_2"))
        {
            Station2CheatMode();
        }
        if (OS.IsDebugBuild() && @event.IsActionPressed("cheat_go_final"))
        {
            CheatToPirateStation();
        }

        if (@event.IsActionPressed("toggle_manual_visibility"))
        {
            ToggleManualVis();
        }

        if (@event.IsActionPressed("mouse_click"))
        {
            // A click while the manual is hidden only opens it; turning a page needs another
            // click.
            if (!Util.FindChildByType<ManualViewport>(this).Visible)
            {
                ToggleManualVis();
                return;
            }
            if (@event is InputEventMouseButton mouseButton) {
                var manual = Util.FindChildByType<Manual>(this);
                // Dividing by the end of the visible rect turns the click into a 0..1 fraction of
                // the view. For example, x=960 on a view 1280 wide gives 0.75, which advances a
                // page.
                var pos = mouseButton.Position / GetViewport().GetVisibleRect().End;
                GD.Print($"pos={pos}");
                    // A click from 0.3 to 0.6 inclusive goes back a page, and exactly 0.6 matches
                    // this branch first. Clicks left of 0.3 do nothing.
                    if (pos.X >= .3 && pos.X <= .6)
                    {
                        manual.RetreatPages();
                    }
                    else
                    if (pos is { X: >= .6f and <= 1.0f })
                    {
                        manual.AdvancePages();
                    }
            }
        }
    }

    /// <summary>
    /// Flips visibility and plays a paper sound on every toggle, whether the manual opens or
    /// closes.
    /// </summary>
    private void ToggleManualVis()
    {
        var manualViewport = Util.FindChildByType<ManualViewport>(this);
        manualViewport.Visible = !manualViewport.Visible;
        GD.Print($"Changed manual visibility to {manualViewport.Visible}");
        Util.FindChildByType<Manual>(this).PlayRandomPaperSound();
    }

    /// <summary>
    /// Returns false and changes nothing if less than 500 ms have passed since the last accepted
    /// switch. Otherwise it makes the ship camera current, hides the EncryptedCoordinates label and
    /// records the time.
    /// </summary>
    public bool ShipMode()
    {
        if (Time.GetTicksMsec() - LastModeSwitchTime < 500)
        {
            GD.Print("Too soon!");
            return false;
        }
        GD.Print("Ship mode!");
        Util.FindChildByType<Camera3D>(Util.FindChildByName<Node3D>(this, "InStationPC")).Current = false;
        Util.FindChildByType<Camera3D>(Util.FindChildByName<Node3D>(this, "ShipPC")).Current = true;
        Util.FindChildByName<Label>(this, "EncryptedCoordinates").Visible = false;
        LastModeSwitchTime = Time.GetTicksMsec();
        return true;
    }

    /// <summary>
    /// Uses the same cooldown as ShipMode and makes the station character's camera current. It
    /// leaves the EncryptedCoordinates label as it is.
    /// </summary>
    public bool StationMode()
    {
        if (Time.GetTicksMsec() - LastModeSwitchTime < 500)
        {
            GD.Print("Too soon!");
            return false;
        }
        LastModeSwitchTime = Time.GetTicksMsec();
        GD.Print("Station mode!");
        Util.FindChildByType<Camera3D>(Util.FindChildByName<Node3D>(this, "InStationPC")).Current = true;
        Util.FindChildByType<Camera3D>(Util.FindChildByName<Node3D>(this, "ShipPC")).Current = false;
        return true;
    }

    /// <summary>
    /// Copies the whole transform, so the character takes the entry point's rotation as well as its
    /// position.
    /// </summary>
    public void Station1Mode()
    {
        if (!StationMode())
        {
            return;
        }
        var inStationPc = Util.FindChildByType<InStationPC>(this);
        var toPosition = Util.FindChildByName<Node3D>(this, "Station1EntryExitPoint");
        inStationPc.GlobalTransform = toPosition.GlobalTransform;
    }
    public void Station2Mode()
    {
        if (!StationMode())
        {
            return;
        }
        var inStationPc = Util.FindChildByType<InStationPC>(this);
        var toPosition = Util.FindChildByName<Node3D>(this, "Station2EntryExitPoint");
        inStationPc.GlobalTransform = toPosition.GlobalTransform;
    }

    /// <summary>
    /// Moves to a different point than Station2Mode does and copies only the position, so the
    /// character keeps its current rotation.
    /// </summary>
    public void Station2CheatMode()
    {
        if (!StationMode())
        {
            return;
        }
        var inStationPc = Util.FindChildByType<InStationPC>(this);
        var toPosition = Util.FindChildByName<Node3D>(this, "Station2EntryExitPoint2");
        inStationPc.GlobalPosition= toPosition.GlobalPosition;
    }

    /// <summary>
    /// True when the camera under the InStationPC is current; StationMode sets this and ShipMode
    /// clears it.
    /// </summary>
    public bool IsInStationMode => Util.FindChildByType<Camera3D>(Util.FindChildByType<InStationPC>(this)).Current;

    /// <summary>
    /// Switches to ship mode and then moves the ship to CheatPirateStationLoc. It does nothing
    /// during the switch cooldown.
    /// </summary>
    public void CheatToPirateStation()
    {
        if (!ShipMode())
        {
            return;
        }
        var shipPc = Util.FindChildByType<ShipPC>(this);
        var toPosition = Util.FindChildByName<Node3D>(this, "CheatPirateStationLoc");
        shipPc.GlobalPosition = toPosition.GlobalPosition;
    }
}
