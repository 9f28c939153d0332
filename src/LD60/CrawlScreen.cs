/*
 * Shows a text screen inside the InGameViewport that pauses the scene tree. PutUpCrawlScreen
 * builds and attaches it and sets its label and callback. A key press after the cooldown frees it
 * and runs that callback, and leaving the tree unpauses the game.
 */
using Godot;
using Godot.Collections;

namespace LD60;

public partial class CrawlScreen : Control
{
	/// <summary>
	/// This is so that the key press that brought up this screen won't immediately
	/// dismiss it again
	/// </summary>
	private ulong Cooldown = 0;

	private System.Action Next;

     public override void _Ready()
    {
        base._Ready();
        // Always lets this node keep receiving input while the tree it pauses is stopped.
        ProcessMode = ProcessModeEnum.Always;
        GetTree().Paused = true;

		// At 1000 ms uptime, keys are ignored until after 1500 ms.
		Cooldown = Time.GetTicksMsec() + 500;

    }

	public override void _ExitTree()
	{
		base._ExitTree();
		GetTree().Paused = false;
	}
	
	public static void PutUpCrawlScreen(Node ctx, string text, System.Action next)
	{
		var crawlscreen = GD.Load<PackedScene>("res://ui/CrawlScreen.tscn").Instantiate<CrawlScreen>();
		ctx
			.GetTree()
			.CurrentScene
			.FindChildByName<Godot.Node>("InGameViewport")
			.AddChild(crawlscreen);

		crawlscreen.FindChildByType<Godot.Label>().Text = text;

		crawlscreen.Next = next;

		ctx.GetTree().CurrentScene.FindChildByName<SubViewport>("InGameViewport").RenderTargetUpdateMode = SubViewport.UpdateMode.Always;
	}

    public override void _Input(InputEvent @event)
    {
        base._Input(@event);
		if (@event is InputEventKey && Time.GetTicksMsec() > Cooldown)
		{
			QueueFree();
			Next();
		}
    }
}
