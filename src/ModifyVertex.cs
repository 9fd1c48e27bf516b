using UnityEngine;
using System.Collections.Generic;

/// <summary>
/// One record of an item's "bin": the item vertices (Indices) that follow the face through Weights.
/// </summary>
public class ModifyVertex
{
    public int Index;
    public Vector3 Position;
    public float Intensity;
    public int AtFace;
    public List<int> Indices = new List<int>();
    public List<ModifyWeight> Weights = new List<ModifyWeight>();
}
