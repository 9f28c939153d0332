// Stand-in of the Godot engine (not Godot's code): resources loaded from the files under the
// project's root (res://), scenes from the builders that the host registers, and the clock.
using System;
using System.Collections.Generic;
using System.IO;

namespace Godot;

public class Resource : GodotObject
{
	public string ResourcePath { get; internal set; } = "";

	public virtual Resource Duplicate(bool subresources = false) => (Resource)MemberwiseClone();
}

public class Texture2D : Resource
{
}

public class AudioStream : Resource
{
}

public class Material : Resource
{
}

public class ShaderMaterial : Material
{
	Dictionary<string, object> parameters = new();

	public void SetShaderParameter(string param, object value) => parameters[param] = value;

	public object GetShaderParameter(string param) => parameters.GetValueOrDefault(param);

	public override Resource Duplicate(bool subresources = false)
	{
		var copy = (ShaderMaterial)base.Duplicate(subresources);
		copy.parameters = new(parameters);
		return copy;
	}
}

/// <summary>Instantiates from the builder that the host registered for its path.</summary>
public class PackedScene : Resource
{
	internal static readonly Dictionary<string, Func<Node>> Builders = new();

	public Node Instantiate() => Builders[ResourcePath]();

	public T Instantiate<T>() where T : class => (T)(object)Instantiate();
}

public static class ResourceLoader
{
	/// <summary>The folder that holds project.godot, found upward from the program's own.</summary>
	internal static readonly string Root = FindRoot(AppContext.BaseDirectory);

	static string FindRoot(string dir) =>
		File.Exists(Path.Combine(dir, "project.godot")) ? dir : FindRoot(Path.GetDirectoryName(dir.TrimEnd('/')));

	internal static string Globalize(string path) => Path.Combine(Root, path.Replace("res://", ""));

	public static bool Exists(string path, string typeHint = "") => File.Exists(Globalize(path));
}

public static class GD
{
	internal static Random Random = new();

	public static void Print(string what) => Console.WriteLine(what);

	public static float Randf() => Random.NextSingle();

	public static uint Randi() => (uint)Random.NextInt64(uint.MaxValue + 1L);

	/// <summary>Missing files give null, as in Godot.</summary>
	public static T Load<T>(string path) where T : class
	{
		if (!PackedScene.Builders.ContainsKey(path) && !ResourceLoader.Exists(path))
			return null;
		var resource = (Resource)Activator.CreateInstance(PackedScene.Builders.ContainsKey(path) ? typeof(PackedScene) : typeof(T));
		resource.ResourcePath = path;
		return resource as T;
	}
}

/// <summary>The clock advances 1/60 s a frame.</summary>
public static class Time
{
	internal static SceneTree Tree;

	public static ulong GetTicksMsec() => Tree.Frames * 1000 / 60;
}
