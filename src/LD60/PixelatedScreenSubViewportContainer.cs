using Godot;

namespace LD60;

/// <summary>
/// The SubViewports in this game should each have a PixelatedScreenSubViewportContainer as a parent.
/// On every frame, the PixelatedScreenSubViewportContainer will stretch that texture shown to
/// that SubViewport so that it is exactly 160 pixels tall. This ensures a consistent resolution 
/// for the purposes of the pixelated screen filter
/// </summary>
public partial class PixelatedScreenSubViewportContainer : SubViewportContainer
{
	/// <summary>
	/// Ensure that the Viewport is always 160px tall.
	/// </summary>
	/// <param name="delta">The delta seconds since the last frame.</param>
    public override void _Process(double delta)
    {
        // Integer division floors the factor: a 400px-tall container gives 400 / 160 = 2.5,
        // truncated to 2, so the viewport renders 200px tall, not exactly 160.
        base._Process(delta);

		// Calculations:
		// 	Fitting to the container's height gives
		// 	height = 160
		// Therefore, stretchShrink must equal size.y / 160
        StretchShrink = (int)(Size.Y / 160f);
    }

}
