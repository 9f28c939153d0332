using Godot;

public static class UIUtil
{
	/// <summary>
	/// The name of the first key bound to the action in the input map, e.g. "M".
	/// </summary>
	public static string GetActionKey(string action)
	{
		foreach (var inputEvent in InputMap.ActionGetEvents(action))
		{
			if (inputEvent is InputEventKey key)
				return OS.GetKeycodeString(key.PhysicalKeycode);
		}
		return "";
	}
}
