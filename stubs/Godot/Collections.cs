// Stand-in of the Godot engine (not Godot's code): Godot's typed array, as a list.
namespace Godot.Collections;

public class Array<T> : System.Collections.Generic.List<T>
{
}
