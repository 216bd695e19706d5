using UnityEngine;

public static class VectorExtensions
{
    /// <summary>
    /// A copy of the vector with its y replaced, e.g. center.SetY(t.position.y).
    /// </summary>
    public static Vector3 SetY(this Vector3 vector, float y)
    {
        vector.y = y;
        return vector;
    }

    /// <summary>
    /// A copy of the vector with its z replaced, e.g. localPosition.SetZ(-10).
    /// </summary>
    public static Vector3 SetZ(this Vector3 vector, float z)
    {
        vector.z = z;
        return vector;
    }

    /// <summary>
    /// The vector in 3D, with z 0 (as ScrollableAreaWithPool places its items).
    /// </summary>
    public static Vector3 ToVector3(this Vector2 vector)
    {
        return new Vector3(vector.x, vector.y, 0f);
    }
}
