/*
 * A SubViewportContainer whose input handling only defers to the base class.
 */
using Godot;

namespace LD60;

public partial class ManualViewport : SubViewportContainer
{

    public override void _Input(InputEvent @event)
    {
        base._Input(@event);
    }

}
