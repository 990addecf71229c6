/*
 * Supplies one unscaled, unrotated clone of the generator's original mesh per call. The clone is
 * offset by the difference between the vertex centroids of the source and the clone. Reset and
 * InclusionInvalid add nothing to the base behaviour, and the file also holds a UV
 * rotate-and-translate helper.
 */
using UnityEngine;

namespace Sollevik.AdvancedGemShader.Inclusion
{
	public class Inclusion_OriginalMesh : Inclusion_Base
	{
		public override MeshInstance CreateInclusion(InclusionGenerator Generator)
		{
			Mesh OriginalMesh = Instantiate(Generator._OriginalMesh);
			if (OriginalMesh == null)
				return null;


			// An unmodified clone has the same centroid as its source, so the two terms below
			// cancel and the offset comes out as the zero vector.
			Vector3 position = new Vector3();
			

			// Position ist so festgelegt, dass das Mesh-Shape immer innerhalb von den Grenzen der Filter-Shapes befindet
			// Und das beide Meshes immer die gleiche Masspoint haben.
			position = position + getmasspoint(Generator._OriginalMesh) - getmasspoint(OriginalMesh);

			Quaternion rotation = Quaternion.identity;
			Vector3 scale = new Vector3(1,1,1);

			return new MeshInstance(OriginalMesh, position, rotation, scale);
		}

		public override void Reset(InclusionGenerator Generator)
		{
		}

		/// <summary>
		/// Averages the vertex positions; with no vertices the division by zero gives NaN
		/// components.
		/// </summary>
		public Vector3 getmasspoint(Mesh mesh)
		{
			Vector3 Masspoint = new Vector3();
			Vector3[] vertices = mesh.vertices;

			foreach (var vert in vertices)
			{
				Masspoint += vert;
			}

			return (Masspoint / vertices.Length);
		}

		public override void InclusionInvalid(InclusionGenerator Generator)
		{
			base.InclusionInvalid(Generator);
		}


		/// <summary>
		/// Rotates each UV about (0,0) by Rotation degrees and then translates it; 90 degrees maps
		/// (1,0) to (0,1) before UV_Translate is added.
		/// </summary>
		public void UV_Shift(Mesh mesh, Vector2 UV_Translate, float Rotation)
		{
			Vector2[] UVs = mesh.uv;

			float SinRotation = Mathf.Sin(Rotation * Mathf.Deg2Rad);
			float CosRotation = Mathf.Cos(Rotation * Mathf.Deg2Rad);

			for (int i = 0; i < UVs.Length; i++)
			{
				float u = UVs[i].x;
				float v = UVs[i].y;

				UVs[i].x = (CosRotation * u) - (SinRotation * v);
				UVs[i].y = (SinRotation * u) + (CosRotation * v);

				UVs[i] += UV_Translate;
			}

			mesh.uv = UVs;
		}
	}
}
