// Stand-in of the Godot engine (not Godot's code): the vector and transform math that the game
// and the host call, with Godot's names. Transforms are rigid: rotation and translation only.
using System;

namespace Godot;

public struct Vector2
{
	public float X, Y;

	public Vector2(float x, float y) { X = x; Y = y; }

	public static Vector2 Zero => default;
	public static Vector2 operator +(Vector2 a, Vector2 b) => new(a.X + b.X, a.Y + b.Y);
	public static Vector2 operator /(Vector2 a, Vector2 b) => new(a.X / b.X, a.Y / b.Y);
	public override readonly string ToString() => $"({X}, {Y})";
}

public struct Vector3
{
	public float X, Y, Z;

	public Vector3(float x, float y, float z) { X = x; Y = y; Z = z; }

	public static Vector3 Zero => default;
	public static Vector3 Up => new(0, 1, 0);
	public static Vector3 operator +(Vector3 a, Vector3 b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z);
	public static Vector3 operator -(Vector3 a, Vector3 b) => new(a.X - b.X, a.Y - b.Y, a.Z - b.Z);
	public static Vector3 operator -(Vector3 a) => new(-a.X, -a.Y, -a.Z);
	public static Vector3 operator *(Vector3 a, float f) => new(a.X * f, a.Y * f, a.Z * f);
	public static Vector3 operator /(Vector3 a, float f) => new(a.X / f, a.Y / f, a.Z / f);

	public readonly float Dot(Vector3 b) => X * b.X + Y * b.Y + Z * b.Z;
	public readonly Vector3 Cross(Vector3 b) => new(Y * b.Z - Z * b.Y, Z * b.X - X * b.Z, X * b.Y - Y * b.X);
	public readonly float Length() => MathF.Sqrt(Dot(this));
	public readonly float DistanceTo(Vector3 to) => (to - this).Length();
	public readonly Vector3 Normalized() => Length() == 0 ? this : this / Length();

	public readonly float SignedAngleTo(Vector3 to, Vector3 axis)
	{
		var cross = Cross(to);
		var angle = MathF.Atan2(cross.Length(), Dot(to));
		return cross.Dot(axis) < 0 ? -angle : angle;
	}

	/// <summary>Turns the vector by angle radians about the unit axis (right hand).</summary>
	public readonly Vector3 Rotated(Vector3 axis, float angle) =>
		this * MathF.Cos(angle) + axis.Cross(this) * MathF.Sin(angle) + axis * axis.Dot(this) * (1 - MathF.Cos(angle));

	public override readonly string ToString() => $"({X}, {Y}, {Z})";
}

public struct Rect2
{
	public Vector2 Position, Size;

	public Rect2(Vector2 position, Vector2 size) { Position = position; Size = size; }

	public readonly Vector2 End => Position + Size;
}

/// <summary>Three columns: X, Y and Z are the local axes.</summary>
public struct Basis
{
	public Vector3 X, Y, Z;

	public readonly Vector3 Column0 => X;
	public readonly Vector3 Column1 => Y;
	public readonly Vector3 Column2 => Z;

	public static Basis Identity => new() { X = new(1, 0, 0), Y = Vector3.Up, Z = new(0, 0, 1) };
	public static Vector3 operator *(Basis b, Vector3 v) => b.X * v.X + b.Y * v.Y + b.Z * v.Z;
	public static Basis operator *(Basis a, Basis b) => new() { X = a * b.X, Y = a * b.Y, Z = a * b.Z };

	public readonly Basis Rotated(Vector3 axis, float angle) =>
		new() { X = X.Rotated(axis, angle), Y = Y.Rotated(axis, angle), Z = Z.Rotated(axis, angle) };

	public readonly Basis Transposed() =>
		new() { X = new(X.X, Y.X, Z.X), Y = new(X.Y, Y.Y, Z.Y), Z = new(X.Z, Y.Z, Z.Z) };

	/// <summary>Euler angles in Godot's default YXZ order.</summary>
	public static Basis FromEuler(Vector3 euler) =>
		Identity.Rotated(new(0, 0, 1), euler.Z).Rotated(new(1, 0, 0), euler.X).Rotated(Vector3.Up, euler.Y);

	public readonly Vector3 GetEuler() =>
		new(MathF.Asin(-Math.Clamp(Z.Y, -1, 1)), MathF.Atan2(Z.X, Z.Z), MathF.Atan2(X.Y, Y.Y));
}

public struct Transform3D
{
	public Basis Basis;
	public Vector3 Origin;

	public Transform3D(Basis basis, Vector3 origin) { Basis = basis; Origin = origin; }

	public static Transform3D Identity => new(Basis.Identity, Vector3.Zero);
	/// <summary>
	/// Composition is exact for any basis, but the inverse below is not.
	/// </summary>
	public static Transform3D operator *(Transform3D a, Transform3D b) => new(a.Basis * b.Basis, a.Basis * b.Origin + a.Origin);

	public readonly Transform3D AffineInverse()
	{
		// A transpose inverts only a pure rotation. Godot's AffineInverse inverts any invertible
		// basis, including scaled ones, so a scaled transform would give wrong global positions in
		// this stub.
		var inverse = Basis.Transposed();
		return new(inverse, -(inverse * Origin));
	}
}

public static class Mathf
{
	public static float Abs(float s) => Math.Abs(s);
	public static float Max(float a, float b) => Math.Max(a, b);
	public static float Clamp(float value, float min, float max) => Math.Clamp(value, min, max);
	public static int RoundToInt(float s) => (int)MathF.Round(s);
}
