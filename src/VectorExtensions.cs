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
}
