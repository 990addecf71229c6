// Stand-in for the third-party asset OpenFracture (not its code): only the members the game calls. Fracturing is a
// mesh-cutting simulation that is not rebuilt here: CauseFracture splits the box of the object's mesh into eight box
// fragments (each with a Rigidbody and the object's material and the inside material), deactivates the object and
// reports that it is done.
using UnityEngine;
using UnityEngine.Events;

public class Fracture : MonoBehaviour
{
    [System.Serializable]
    public class CallbackOptions
    {
        public UnityEvent onCompleted = new UnityEvent();
    }

    [System.Serializable]
    public class FractureOptions
    {
        public Material insideMaterial;
    }

    public CallbackOptions callbackOptions = new CallbackOptions();
    public FractureOptions fractureOptions = new FractureOptions();
    public GameObject fragmentRoot;

    public void CauseFracture()
    {
        var mesh = GetComponent<MeshFilter>().sharedMesh;
        Bounds bounds = mesh ? mesh.bounds : new Bounds(Vector3.zero, Vector3.one);
        fragmentRoot = new GameObject(name + "Fragments");
        fragmentRoot.transform.SetParent(transform.parent, false);
        fragmentRoot.transform.localPosition = transform.localPosition;
        fragmentRoot.transform.localRotation = transform.localRotation;
        fragmentRoot.transform.localScale = transform.localScale;
        fragmentRoot.layer = gameObject.layer;
        var material = GetComponent<MeshRenderer>() ? GetComponent<MeshRenderer>().sharedMaterial : null;
        Vector3 size = bounds.size / 2;
        for (int i = 0; i < 8; i++)
        {
            var piece = new GameObject("Fragment" + i);
            piece.layer = gameObject.layer;
            piece.transform.SetParent(fragmentRoot.transform, false);
            piece.transform.localPosition = bounds.min + Vector3.Scale(size, new Vector3((i & 1) + 0.5f, ((i >> 1) & 1) + 0.5f, (i >> 2) + 0.5f));
            piece.AddComponent<MeshFilter>().sharedMesh = BoxMesh.Make("Fragment", Vector3.zero, size);
            piece.AddComponent<MeshRenderer>().sharedMaterials = new[] { material, fractureOptions.insideMaterial };
            piece.AddComponent<BoxCollider>().size = size;
            piece.AddComponent<Rigidbody>();
        }
        gameObject.SetActive(false);
        callbackOptions.onCompleted.Invoke();
    }
}
