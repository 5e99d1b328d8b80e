using UnityEngine;

public static class GameMath
{
    /// <summary>
    /// Distance on the 2D plane; z is ignored when Vector3s are passed.
    /// </summary>
    public static float DistanceCalculate(Vector2 a, Vector2 b)
    {
        return Vector2.Distance(a, b);
    }
}
