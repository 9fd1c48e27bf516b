/*
 * Represents a triangle by three corners and answers geometric queries: centroid, unit normal,
 * distance from the centroid, three point-in-triangle tests and a partial projection onto its
 * plane. The tests differ: barycentric weights with strict bounds, edge sides including the
 * boundary, and an angle sum with a 10-degree tolerance.
 */
using UnityEngine;

public class Face3
{
    private Vector3 _a;
    private Vector3 _b;
    private Vector3 _c;
    /// <summary>
    /// Holds three values set by SetModifyIndex and read as D; zero until set.
    /// </summary>
    private Vector3 _d;

    public Face3(Vector3 a, Vector3 b, Vector3 c)
    {
        _a = a;
        _b = b;
        _c = c;
    }

    public Vector3 A { get { return _a; } }
    public Vector3 B { get { return _b; } }
    public Vector3 C { get { return _c; } }
    public Vector3 D { get { return _d; } }

    public Vector3 Center { get { return (_a + _b + _c) / 3.0f; } }
    public Vector3 Normal { get { return Vector3.Cross(_b - _a, _c - _a).normalized; } }
    public void SetModifyIndex(float ai, float bi, float ci)
    {
        _d.x = ai;
        _d.y = bi;
        _d.z = ci;
    }

    public float CenterToPoint(Vector3 point)
    {
        return Vector3.Distance(Center, point);
    }

    /// <summary>
    /// Returns weights for a, b and c in that order. With a=(0,0,0), b=(1,0,0), c=(0,1,0) and point
    /// (0.25,0.25,0), u=0.25 and v=0.25, giving (0.5,0.25,0.25). A degenerate triangle returns
    /// (-2,-1,-1), which fails ContainsPoint.
    /// </summary>
    private Vector3 barycoordFromPoint(Vector3 point)
    {
        Vector3 v0 = _c - _a, v1 = _b - _a, v2 = point - _a;

        float dot00 = Vector3.Dot(v0, v0);
        float dot01 = Vector3.Dot(v0, v1);
        float dot02 = Vector3.Dot(v0, v2);
        float dot11 = Vector3.Dot(v1, v1);
        float dot12 = Vector3.Dot(v1, v2);

        float denom = (dot00 * dot11 - dot01 * dot01);

        Vector3 barycoord = Vector3.zero;
        // colinear or singular triangle
        if (denom == 0)
        {
            barycoord.Set(-2, -1, -1);
            return barycoord;
        }

        float invDenom = 1.0f / denom;

        float u = (dot11 * dot02 - dot01 * dot12) * invDenom;
        float v = (dot00 * dot12 - dot01 * dot02) * invDenom;

        barycoord.Set(1 - u - v, v, u);

        return barycoord;
    }

    public bool ContainsPoint(Vector3 point)
    {
        Vector3 barycoord = barycoordFromPoint(point);

        // Strict bounds exclude edges; x+y<1 means c's weight is positive.
        return (barycoord.x > 0) && (barycoord.y > 0) && ((barycoord.x + barycoord.y) < 1);
    }

    /// <summary>
    /// True when P lies on C's side of line AB or on the line, since the test uses &gt;=.
    /// </summary>
    private bool SameSide(Vector3 A, Vector3 B, Vector3 C, Vector3 P)
    {
        Vector3 AB = B - A;
        Vector3 AC = C - A;
        Vector3 AP = P - A;

        Vector3 v1 = Vector3.Cross(AB, AC);
        Vector3 v2 = Vector3.Cross(AB, AP);

        // v1 and v2 should point to the same direction
        return Vector3.Dot(v1, v2) >= 0;
    }

    public bool ContainsPointBySides(Vector3 point)
    {
        return SameSide(_a, _b, _c, point) && SameSide(_b, _c, _a, point) && SameSide(_c, _a, _b, point);
    }

    public bool ContainsPointByAngles(Vector3 point)
    {
        if (point == _a || point == _b || point == _c)
        {
            return true;
        }

        Vector3 v1 = _a - point;
        Vector3 v2 = _b - point;
        Vector3 v3 = _c - point;

        float angle1 = Vector3.Angle(v1, v2);
        float angle2 = Vector3.Angle(v3, v2);
        float angle3 = Vector3.Angle(v1, v3);

        // An inside point's angles sum to 360; the tolerance also admits points slightly outside.
        // Corners return early above.
        if (Mathf.Abs(angle1 + angle2 + angle3 - 360.0f) < 10.0f)
        {
            return true;
        }
        return false;
    }

    public Vector3 ProjectFromPoint(Vector3 pt)
    {
        Vector3 PA = pt - _a;
        float proj = Vector3.Dot(PA, this.Normal);

        // Moves pt 80% of the way to the plane along the normal; for the triangle above, (0,0,1)
        // becomes (0,0,0.2).
        return pt - proj * this.Normal * 0.8f;
    }
}
