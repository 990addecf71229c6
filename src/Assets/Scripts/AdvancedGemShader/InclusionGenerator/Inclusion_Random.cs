/*
 * Places a shape picked at random from InclusionShapes at a random point inside a cube of
 * half-width Range around the filter mesh's bounds center. Its rotation comes from random Euler
 * angles between Rotation_Min and Rotation_Max, and its per-axis scale is drawn from the
 * SizeFactor range and multiplied by ScaleFactor. The position stays in the mesh's local space,
 * while the preview sphere adds the transform's position. A null result means no shapes are
 * assigned or the picked slot is empty.
 */
using UnityEngine;

namespace Sollevik.AdvancedGemShader.Inclusion
{
    public class Inclusion_Random : Inclusion_Base
    {
        //Range of the inclusions
        public float Range = 1;

        //Size-Factor of the inclusions
        public Vector3 SizeFactor_Min = new Vector3(1, 1, 1);
        public Vector3 SizeFactor_Max = new Vector3(1, 1, 1);

        //Rotation of the inclusions
        public Vector3 Rotation_Min = new Vector3(0, 0, 0);
        public Vector3 Rotation_Max = new Vector3(180, 180, 180);

        public float ScaleFactor = 1;

        public Mesh[] InclusionShapes;


        public override void Preview(InclusionGenerator Generator)
        {
            Gizmos.DrawWireSphere(transform.position + Generator._Filter.sharedMesh.bounds.center, Range);
        }


        public override MeshInstance CreateInclusion(InclusionGenerator Generator)
        {
            // Inclusion-Shapes Array initialisieren
            if (InclusionShapes == null)
                InclusionShapes = new Mesh[0];

            // Wenn keine Inclusion-Shapes zugewiesen wurden, breche ab.
            if (InclusionShapes.Length < 1)
                return null;

            // Wähle zufällig ein Shape aus, welche für die Generierung verwendet werden soll.
            Mesh InclusionMesh = InclusionShapes[Random.Range(0, InclusionShapes.Length)];
            
            // Wenn die gewählte Mesh null ist, breche ab.
            if (InclusionMesh == null)
                return null;

            // Each axis is drawn on its own from [-Range, Range], so points fill a cube, not the
            // preview sphere; with Range 1, (0.9,-0.9,0.9) can occur, about 1.56 from the center.
            Vector3 Position = new Vector3()
            {
                x = Random.Range(-Range, Range),
                y = Random.Range(-Range, Range),
                z = Random.Range(-Range, Range)
            };

            Position = Position + Generator._Filter.sharedMesh.bounds.center;

            // Each Euler angle is drawn on its own between its Min and Max, which default to 0 and
            // 180 degrees.
            Quaternion Rotation = Quaternion.Euler(new Vector3(Random.Range(Rotation_Min.x, Rotation_Max.x),
                                                               Random.Range(Rotation_Min.y, Rotation_Max.y),
                                                               Random.Range(Rotation_Min.z, Rotation_Max.z)));

            Vector3 Scale = new Vector3(1, 1, 1);
            // Equal Min and Max, as in the defaults, fix that axis's factor instead of randomising
            // it.
            Scale.x = Random.Range(SizeFactor_Min.x, SizeFactor_Max.x);
            Scale.y = Random.Range(SizeFactor_Min.y, SizeFactor_Max.y);
            Scale.z = Random.Range(SizeFactor_Min.z, SizeFactor_Max.z);

            // For example, drawn factors (1,2,1) with ScaleFactor 0.5 become (0.5,1,0.5).
            Scale = Scale * ScaleFactor;

            return new MeshInstance(InclusionMesh, Position, Rotation, Scale);
        }


    }
}
