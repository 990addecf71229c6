// For the stand-ins of the author's separate packages (not their code): the box mesh they draw in place of a surface.
using UnityEngine;

internal static class BoxMesh
{
    /// <summary>A closed box of the given centre and size, its faces turned outward.</summary>
    internal static Mesh Make(string name, Vector3 center, Vector3 size)
    {
        var corners = new Vector3[8];
        for (int i = 0; i < 8; i++) corners[i] = center + Vector3.Scale(size, new Vector3((i & 1) - 0.5f, ((i >> 1) & 1) - 0.5f, (i >> 2) - 0.5f));
        var mesh = new Mesh();
        mesh.name = name;
        mesh.vertices = corners;
        mesh.triangles = new[] { 0, 2, 1, 1, 2, 3, 4, 5, 6, 5, 7, 6, 0, 1, 4, 1, 5, 4, 2, 6, 3, 3, 6, 7, 0, 4, 2, 2, 4, 6, 1, 3, 5, 3, 7, 5 };
        mesh.RecalculateNormals();
        return mesh;
    }
}
