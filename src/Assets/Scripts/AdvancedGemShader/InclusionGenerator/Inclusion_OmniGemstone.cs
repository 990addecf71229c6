/*
 * Builds a growing series of copies of the generator's original mesh. Each call clones the mesh,
 * rotates and shifts its UVs by amounts that build up from call to call, scales it by a scale that
 * grows by ScaleAdditor per call, and offsets it so the scaled vertex centroid lands on the
 * original's. Reset returns the running values to their start and destroys every clone kept in
 * MeshInstances. With AutoUpdate on, Preview rebuilds InclusionPerCycle inclusions with seeds 0,
 * 1, 2 and so on, so the same settings redraw the same result, and then restores the global Random
 * state.
 */
using UnityEngine;
using System.Collections.Generic;

namespace Sollevik.AdvancedGemShader.Inclusion
{
    public class Inclusion_OmniGemstone : Inclusion_Base
    {
		public float ScaleAdditor = 0.01f;
		[Range(1,50)]
		public int InclusionPerCycle = 10;

		public float StartScale;
		public float CurrentScale;

		public Vector2 UV_Translate_Additor_Min;
		public Vector2 UV_Translate_Additor_Max;
		public float UV_Rotation;

		public Vector2 CurrentUVTranslation;
		public float CurrentUVRotation;

		public bool AutoUpdate = false;

		[HideInInspector]
		public List<Mesh> MeshInstances;

		public override void Preview(InclusionGenerator Generator)
		{
			if (AutoUpdate == false)
				return;

			// The flag is raised only for the length of the preview loop and cleared again at its
			// end.
			Generator.SupressInsideCheck = true;
			Generator.Reset(true);
			// The state is saved because InitState below reseeds Unity's shared generator;
			// restoring it keeps other Random users unaffected by the preview.
			Random.State state = Random.state;

			for (int i = 0; i < InclusionPerCycle; i++)
			{
				Random.InitState(i);
				Generator.AddInclusion();
			}

			Random.state = state;
			Generator.SupressInsideCheck = false;
		}

		public override MeshInstance CreateInclusion(InclusionGenerator Generator)
		{
			// Each call edits a fresh clone, so UV changes never reach the generator's source
			// mesh; clones are listed so Reset can destroy them.
			Mesh OriginalMesh = Instantiate(Generator._OriginalMesh);
			if (OriginalMesh == null)
				return null;


			if (MeshInstances == null)
				MeshInstances = new List<Mesh>();

			// The UVs use the current values before they advance, so right after Reset the first
			// clone gets rotation 0 and translation 0 and the second gets UV_Rotation degrees.
			UV_Shift(OriginalMesh, CurrentUVTranslation, CurrentUVRotation);
			CurrentUVRotation += UV_Rotation;

			Vector2 translateAdditor = new Vector2();
			translateAdditor.x = Random.Range(UV_Translate_Additor_Min.x, UV_Translate_Additor_Max.x);
			translateAdditor.y = Random.Range(UV_Translate_Additor_Min.y, UV_Translate_Additor_Max.y);
			// The random step is scaled by 0.01; for example, Min (-10,-10) and Max (10,10) move
			// the translation by at most 0.1 per axis per call.
			CurrentUVTranslation += translateAdditor * 0.01f;



			MeshInstances.Add(OriginalMesh);
			// The offset works out to c(1 - CurrentScale) for centroid c; with c = (0,1,0) and
			// scale 0.5 it is (0,0.5,0), so the centroid scaled to (0,0.5,0) and then moved lands
			// back at (0,1,0).
			Vector3 position = new Vector3();

			// Position ist so festgelegt, dass das Mesh-Shape immer innerhalb von den Grenzen der Filter-Shapes befindet
			// Und das beide Meshes immer die gleiche Masspoint haben.
			position = position + getmasspoint(Generator._OriginalMesh) - getmasspoint(OriginalMesh) * CurrentScale;

			Quaternion rotation = Quaternion.identity;
			Vector3 scale = new Vector3(1, 1, 1) * CurrentScale;


			// Set new Cycle
			CurrentScale += ScaleAdditor;
			return new MeshInstance(OriginalMesh, position, rotation, scale);

		}


		public override void Reset(InclusionGenerator Generator)
		{
			CurrentScale = StartScale;
			CurrentUVTranslation = new Vector2();
			CurrentUVRotation = 0;

			for (int i = 0; i < MeshInstances.Count; i++)
			{
				// DestroyImmediate frees the cloned meshes made by CreateInclusion, which are not
				// owned by any scene object.
				DestroyImmediate(MeshInstances[i]);
			}

			MeshInstances = new List<Mesh>();


		}


		/// <summary>
		/// Plain average of vertex positions, not area-weighted; for example, (0,0,0), (2,0,0) and
		/// (0,2,0) give (2/3,2/3,0). A mesh with no vertices divides by zero and yields NaN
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

		/// <summary>
		/// Rotates each UV about (0,0) by Rotation degrees counter-clockwise and then adds
		/// UV_Translate, so 90 degrees maps (1,0) to (0,1). The array is assigned back because
		/// mesh.uv hands out a copy.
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
