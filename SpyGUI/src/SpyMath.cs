/*
 * 2D angle helpers working in radians: one builds a unit vector from an angle, the other rotates a
 * vector's direction by an angle.
 */
using UnityEngine;

internal static class SpyMath
{
    public static Vector2 Vector2FromAngle(float angle)
    {
        return new Vector2(Mathf.Cos(angle), Mathf.Sin(angle));
    }

    public static Vector2 TurnVector2(Vector2 vector2, float angle)
    {
        // The result is unit length, so the input's magnitude is dropped.
        return Vector2FromAngle(Mathf.Atan2(vector2.y, vector2.x) + angle);
    }
}
