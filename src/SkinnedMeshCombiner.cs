using UnityEngine;
using System.Collections.Generic;
using System.Linq;

public class SkinnedMeshCombiner
{
    /// <summary>
    /// Builds one mesh from the skinned meshes under each part (vertices, uv and triangles appended in
    /// order) and sets it as the target's sharedMesh. Renderers whose object is named in hiddenParts
    /// (null: none) are left out.
    /// </summary>
    public static void CombineMeshes(SkinnedMeshRenderer target, string[] hiddenParts, GameObject[] parts)
    {
        List<Vector3> vertices = new List<Vector3>();
        List<Vector2> uv = new List<Vector2>();
        List<int> triangles = new List<int>();

        foreach (GameObject part in parts)
        {
            foreach (SkinnedMeshRenderer smr in part.GetComponentsInChildren<SkinnedMeshRenderer>())
            {
                if (smr.sharedMesh == null) continue;
                if (hiddenParts != null && hiddenParts.Contains(smr.name)) continue;

                Mesh mesh = smr.sharedMesh;
                int offset = vertices.Count;
                vertices.AddRange(mesh.vertices);
                Vector2[] meshUv = mesh.uv;
                uv.AddRange(meshUv.Length == mesh.vertexCount ? meshUv : new Vector2[mesh.vertexCount]);
                triangles.AddRange(mesh.triangles.Select(p => p + offset));
            }
        }

        Mesh combined = new Mesh();
        combined.name = target.name;
        combined.vertices = vertices.ToArray();
        combined.uv = uv.ToArray();
        combined.triangles = triangles.ToArray();
        target.sharedMesh = combined;
    }
}
