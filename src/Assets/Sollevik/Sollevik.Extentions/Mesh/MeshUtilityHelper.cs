using UnityEngine;

// -------- Just a helper script to debug the generated meshes from the obj importer. ---------
public class MeshUtilityHelper : MonoBehaviour {

    public Vector3 changeoffset;
    public Vector3 MeshCenter;
    [HideInInspector]public Vector3[] vertices;
    [HideInInspector] public Vector3 Pivotlerp;
    public Vector3[] SurfaceNormals;
      
    	void Start () {
		
	}
	
	void Update () {
		
	}
    void OnDrawGizmosSelected()
    {
        // Drawn only while selected; the radius is a tenth of the X scale, e.g. scale 2 gives 0.2.
        Gizmos.DrawSphere(transform.position, transform.localScale.x / 10);
    }

    public string savePath = "Assets/";
    public string meshName = "ExportedMesh";


}
