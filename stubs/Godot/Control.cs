// Stand-in of the Godot engine (not Godot's code): the 2D user interface nodes; nothing is drawn.
namespace Godot;

public class CanvasItem : Node
{
	public bool Visible { get; set; } = true;
}

public class Control : CanvasItem
{
	public Vector2 Size { get; set; }
}

public class Label : Control
{
	public string Text { get; set; } = "";
}

public class TextureRect : Control
{
}

public class SubViewportContainer : Control
{
	public int StretchShrink { get; set; } = 1;
}
