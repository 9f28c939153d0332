using System.Collections.Generic;
using System.Linq;
using Godot;

/// <summary>
/// Helpers shared by the scripts: searches of the node tree, random numbers, small math and
/// one-shot sounds.
/// </summary>
public static class Util
{
	/// <summary>
	/// Every descendant of that type, searched through the whole subtree, viewports included.
	/// </summary>
	public static IEnumerable<T> FindChildrenByType<T>(this Node node) where T : Node
	{
		for (int i = 0; i < node.GetChildCount(); i++)
		{
			var child = node.GetChild(i);
			if (child is T found)
				yield return found;
			foreach (var grandChild in FindChildrenByType<T>(child))
				yield return grandChild;
		}
	}

	public static T FindChildByType<T>(this Node node) where T : Node
	{
		return FindChildrenByType<T>(node).FirstOrDefault();
	}

	public static T FindChildByName<T>(this Node node, string name) where T : Node
	{
		return FindChildrenByType<T>(node).FirstOrDefault(child => child.Name == name);
	}

	public static T FindParentByType<T>(this Node node) where T : Node
	{
		for (var parent = node.GetParent(); parent != null; parent = parent.GetParent())
		{
			if (parent is T found)
				return found;
		}
		return null;
	}

	public static float RandF(float min, float max)
	{
		return min + GD.Randf() * (max - min);
	}

	/// <summary>
	/// A whole number from min up to, but not including, max.
	/// </summary>
	public static int RandInt(int min, int max)
	{
		return min + (int)(GD.Randi() % (uint)(max - min));
	}

	public static Vector3 Vec(float x, float y, float z)
	{
		return new Vector3(x, y, z);
	}

	public static float Clamp(float value, float min, float max)
	{
		return Mathf.Clamp(value, min, max);
	}

	/// <summary>
	/// Plays the sound at a position in the node's world; the player frees itself when it has
	/// finished. A missing file plays nothing.
	/// </summary>
	public static void SpawnOneShotSound(string path, Node node, Vector3 position, float volume, float pitch)
	{
		if (!ResourceLoader.Exists(path))
			return;
		var player = new AudioStreamPlayer3D { Stream = GD.Load<AudioStream>(path), VolumeDb = volume, PitchScale = pitch };
		node.GetViewport().AddChild(player);
		player.GlobalPosition = position;
		player.Finished += player.QueueFree;
		player.Play();
	}

	public static void SpawnOneShotSound(string path, Node node, float volume = 0f)
	{
		if (!ResourceLoader.Exists(path))
			return;
		var player = new AudioStreamPlayer { Stream = GD.Load<AudioStream>(path), VolumeDb = volume };
		node.GetViewport().AddChild(player);
		player.Finished += player.QueueFree;
		player.Play();
	}
}
