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
}
