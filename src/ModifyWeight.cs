using UnityEngine;

/// <summary>
/// A face position (the key of DNA.ModifyVertices) and how much its movement counts.
/// </summary>
public class ModifyWeight
{
    public Vector3 RefPosition;
    public float Weight;
}
