// Stand-in for MeshCombineUtility (Unity Standard Assets): joins meshes into one, each moved by its matrix.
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

    /// <summary>
    /// Ignores generateStrips and copies only positions, normals and first UVs; the Standard Assets
    /// version also joins tangents, colours and second UVs.
    /// </summary>
    public static Mesh Combine(MeshInstance[] combines, bool generateStrips)
    {
        var vertices = new List<Vector3>();
        var normals = new List<Vector3>();
        var uv = new List<Vector2>();
        var triangles = new List<int>();
        foreach (MeshInstance c in combines)
        {
            int offset = vertices.Count;
            Vector3[] n = c.mesh.normals;
            Vector2[] u = c.mesh.uv;
            Vector3[] v = c.mesh.vertices;
            for (int i = 0; i < v.Length; i++)
            {
                vertices.Add(c.transform.MultiplyPoint(v[i]));
                normals.Add(i < n.Length ? c.transform.MultiplyVector(n[i]).normalized : Vector3.zero);
                uv.Add(i < u.Length ? u[i] : Vector2.zero);
            }
            foreach (int t in c.mesh.GetTriangles(c.subMeshIndex))
            {
                triangles.Add(t + offset);
            }
        }
        var mesh = new Mesh();
        mesh.name = "Combined Mesh";
        mesh.vertices = vertices.ToArray();
        mesh.normals = normals.ToArray();
        mesh.uv = uv.ToArray();
        mesh.triangles = triangles.ToArray();
        return mesh;
    }
}
