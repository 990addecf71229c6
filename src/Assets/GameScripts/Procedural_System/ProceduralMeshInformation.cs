/*
 * Per-key result of one generation: status flags plus parallel lists in which index n is one mesh
 * with its material and local transform.
 */
using System.Collections.Generic;
using UnityEngine;


public class ProceduralMeshInformation
{
    public bool IsGenerating;
    public bool HasContent;
    public bool HasError;
    public List<ProceduralContent> Users;//not yet used - Track users for removing meshes
    public List<Mesh> Meshes = new List<Mesh>();
    public List<Material> Materials = new List<Material>();
    public List<Vector3> LocalPosition = new List<Vector3>();
    public List<Quaternion> LocalRotation = new List<Quaternion>();
    public List<Vector3> LocalScale = new List<Vector3>();
}
