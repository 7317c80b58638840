// Stands in for DORROTIX's Bezier helper: a cubic Bezier curve from p0 to p3, whose control points
// are p1 as an offset from p0 and p2 as an offset from p3.
using UnityEngine;

public class Bezier
{
    public Vector3 p0;
    public Vector3 p1;
    public Vector3 p2;
    public Vector3 p3;

    public Bezier()
    {
    }

    public Bezier(Vector3 v0, Vector3 v1, Vector3 v2, Vector3 v3)
    {
        p0 = v0;
        p1 = v1;
        p2 = v2;
        p3 = v3;
    }

    /// <summary>The point at T (0 gives p0, 1 gives p3): (1-t)^3 b0 + 3(1-t)^2 t b1 + 3(1-t) t^2 b2 + t^3 b3.</summary>
    public Vector3 GetPointAtTime(float t)
    {
        Vector3 b0 = p0;
        Vector3 b1 = p0 + p1;
        Vector3 b2 = p3 + p2;
        Vector3 b3 = p3;
        float u = 1f - t;
        return b0 * (u * u * u) + b1 * (3f * u * u * t) + b2 * (3f * u * t * t) + b3 * (t * t * t);
    }
}
