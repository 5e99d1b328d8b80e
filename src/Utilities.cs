/*
 * Static helpers for 2D angles in degrees and for Unix-epoch millisecond timestamps.
 */
using UnityEngine;
using System;

public class Utilities {

    public static readonly Vector2 v2_zero = Vector2.zero;
    public static readonly Vector3 v3_zero = Vector3.zero;
    public static readonly Vector2 v2_one = Vector2.one;
    public static readonly Vector3 v3_one = Vector3.one;

    private static readonly DateTime UnixEpoch = new DateTime(1970, 1, 1, 0, 0, 0, DateTimeKind.Utc);

    public static float DegFromVector2(Vector2 p_vector2)
    {
        return Mathf.Atan2(p_vector2.y, p_vector2.x) * Mathf.Rad2Deg;
    }

    public static Vector2 DegtoVector2(float angle)
    {
        return new Vector2(Mathf.Cos(Mathf.Deg2Rad * angle), Mathf.Sin(Mathf.Deg2Rad * angle));
    }

    /// <summary>
    /// Applies the 2D rotation matrix, turning counterclockwise for positive degrees. For example,
    /// (1,0) rotated by 90 gives (0,1), up to float rounding.
    /// </summary>
    public static Vector2 Rotate(Vector2 rotationVector, float degrees)
    {
        float sin = Mathf.Sin(degrees * Mathf.Deg2Rad);
        float cos = Mathf.Cos(degrees * Mathf.Deg2Rad);

        float tx = rotationVector.x;
        float ty = rotationVector.y;
        rotationVector.x = (cos * tx) - (sin * ty);
        rotationVector.y = (sin * tx) + (cos * ty);

        return rotationVector;

    }

    /// <summary>
    /// Gives the direction from vec1 toward vec2 in degrees, within [0, 360). Atan2 of vec1 - vec2
    /// points the opposite way, so subtracting 180 flips it. For example, vec1 (0,0) and vec2 (1,0)
    /// give atan2(0,-1) = 180, and 180 - 180 = 0.
    /// </summary>
    public static float Angle(Vector2 vec1, Vector2 vec2)
    {
        float angle = (Mathf.Atan2(vec1.y - vec2.y, vec1.x - vec2.x) * Mathf.Rad2Deg) - 180;
        if(angle < 0) {
            angle += 360;
        }
        return angle;
    }

    public static long GetUTCTimeAsMilliseconds()
    {
        return (long)(DateTime.Now.ToUniversalTime().Subtract(UnixEpoch)).TotalMilliseconds;
    }

    public static int ConvertMillisecondsToDays(long milliseconds)
    {
        // The int cast drops the fraction, so 86,399,999 ms gives 0 days and 86,400,000 gives 1.
        return (int)TimeSpan.FromMilliseconds((double)milliseconds).TotalDays;
    }
}
