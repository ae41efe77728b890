// Stand-in for Unity's standard asset MeshCombineUtility (used by CombineChildren): joins meshes into
// one, each instance's vertices moved by its matrix and its submesh's triangles appended with the
// vertex offset. Triangle strips are not built; the "strips" flag is accepted and a triangle list made.
using System.Collections.Generic;
using UnityEngine;

public class MeshCombineUtility
{
    public struct MeshInstance
    {
        public Mesh mesh;
        public int subMeshIndex;
        public Matrix4x4 transform;
    }

    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        var vertices = new List<Vector3>();
        var triangles = new List<int>();
        foreach (MeshInstance ci in combines)
        {
            if (ci.mesh == null || ci.subMeshIndex < 0 || ci.subMeshIndex >= ci.mesh.subMeshCount) continue;
            int offset = vertices.Count;
            foreach (Vector3 v in ci.mesh.vertices) vertices.Add(ci.transform.MultiplyPoint3x4(v));
            int[] tris = ci.mesh.GetTriangles(ci.subMeshIndex);
            // A mirrored matrix turns faces inside out; reversing each triangle keeps them facing out.
            bool flip = ci.transform.determinant < 0;
            for (int i = 0; i + 2 < tris.Length; i += 3)
            {
                triangles.Add(tris[i] + offset);
                triangles.Add(tris[flip ? i + 2 : i + 1] + offset);
                triangles.Add(tris[flip ? i + 1 : i + 2] + offset);
            }
        }
        var mesh = new Mesh { name = "Combined Mesh" };
        mesh.vertices = vertices.ToArray();
        mesh.triangles = triangles.ToArray();
        return mesh;
    }
}
