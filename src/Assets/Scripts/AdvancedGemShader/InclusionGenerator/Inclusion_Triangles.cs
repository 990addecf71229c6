/*
 * Builds a new single-triangle mesh on every call from three random points and places it at a
 * random point in a cube of half-width Range around the filter mesh's bounds center. The triangle
 * gets a random whole-degree rotation on each axis and a uniform scale of ScaleFactor. Normals are
 * recalculated before the mesh is returned, and the preview draws a sphere of radius Range.
 */
using UnityEngine;

namespace Sollevik.AdvancedGemShader.Inclusion
{
    public class Inclusion_Triangles : Inclusion_Base
    {
        public float ScaleFactor = 1;
        public float Range = 1;
        public float UVMultiplier = 1;
        public float TriangleSize = 0.5f;


        public Mesh[] InclusionShapes;


        public override void Preview(InclusionGenerator Generator)
        {
            Gizmos.DrawWireSphere(transform.position + Generator._Filter.sharedMesh.bounds.center, Range);
        }


        public override MeshInstance CreateInclusion(InclusionGenerator Generator)
        {

            // TriangleSize is passed to the MeshGenerator point helper for all three axes, and
            // UVMultiplier goes to its triangle builder.
            Vector3 pointa = MeshGenerator.CreateRandomPoint(TriangleSize, TriangleSize, TriangleSize);
            Vector3 pointb = MeshGenerator.CreateRandomPoint(TriangleSize, TriangleSize, TriangleSize);
            Vector3 pointc = MeshGenerator.CreateRandomPoint(TriangleSize, TriangleSize, TriangleSize);

            Mesh InclusionMesh = MeshGenerator.CreateTriangle(pointa, pointb, pointc, UVMultiplier);

            Vector3 Position = new Vector3()
            {
                x = Random.Range(-Range, Range),
                y = Random.Range(-Range, Range),
                z = Random.Range(-Range, Range)
            };

            Position = Position + Generator._Filter.sharedMesh.bounds.center;

            // These are the int overloads of Random.Range, so each angle is a whole number from 0
            // to 359; the upper bound is excluded.
            Quaternion Rotation = Quaternion.Euler(
                new Vector3(Random.Range(0,360),
                            Random.Range(0,360),
                            Random.Range(0,360)
                            )
                );

            Vector3 Scale = new Vector3(1, 1, 1);

            Scale = Scale * ScaleFactor;

            // RecalculateNormals derives the normals from the triangle's final vertices, so
            // shading matches the generated geometry.
            InclusionMesh.RecalculateNormals();

            return new MeshInstance(InclusionMesh, Position, Rotation, Scale);
        }


    }
}
