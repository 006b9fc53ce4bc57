/*
 * Stand-in for OpenTK.Mathematics (not served by any registry here): the two vector types the mod
 * and the GUI toolkit stand-in use, with component-wise addition for Vector4.
 */
namespace OpenTK.Mathematics;

public record struct Vector2(float X, float Y);

public record struct Vector4(float X, float Y, float Z, float W)
{
    public static Vector4 operator +(Vector4 a, Vector4 b) => new(a.X + b.X, a.Y + b.Y, a.Z + b.Z, a.W + b.W);
}
