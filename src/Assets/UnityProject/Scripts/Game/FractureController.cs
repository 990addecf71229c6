/*
 * Wraps a Fracture component: once fracturing completes, every generated fragment gets the
 * configured rigidbody constraints and each MeshPieceAttachment effect on this object, and the
 * fragment root is then hidden. Die later swaps this object for the fragments and flings each one
 * with a random velocity between InitialVelocityMin and InitialVelocityMax.
 */
using Sollevik.Core.LMS;
using Sollevik.Core.Math;
using UnityEngine;

[RequireComponent(typeof(MeshFilter),typeof(MeshRenderer))]
public class FractureController : MonoBehaviour
{

    public Fracture frakturer;
    public RigidbodyConstraints Constraints;

    public Vector3 InitialVelocityMin;
    public Vector3 InitialVelocityMax;
    public bool ActivateOnStart;

    // Start is called before the first frame update
    void Start()
    {
        // The listener is registered here, so fragment setup in onfrakture only happens for
        // completions reported after Start has run.
        frakturer.callbackOptions.onCompleted.AddListener(onfrakture);
        if (ActivateOnStart)
        {
            frakturer.CauseFracture();
        }
    }

    public void SetMeshInformation(Mesh sharedMesh, Material sharedMaterial, Material insideMaterial)
    {
        GetComponent<MeshFilter>().sharedMesh = sharedMesh;
        GetComponent<MeshRenderer>().sharedMaterial = sharedMaterial;
        frakturer.fractureOptions.insideMaterial = insideMaterial;
    }

    void onfrakture()
    {
        gameObject.SetActive(true);

        MeshPieceAttachment[] attach = GetComponents<MeshPieceAttachment>();
        // Every fragment under fragmentRoot is expected to carry a Rigidbody, since the next line
        // reads it without a check.
        MeshFilter[] meshfilters = frakturer.fragmentRoot.GetComponentsInChildren<MeshFilter>();
        for (int i = 0; i < meshfilters.Length; i++)
        {
            meshfilters[i].GetComponent<Rigidbody>().constraints = Constraints;
            for (int j = 0; j < attach.Length; j++)
            {
                attach[j].Effect(meshfilters[i].gameObject);
            }
        }
        // Fragments stay hidden until Die reveals them.
        frakturer.fragmentRoot.SetActive(false);
    }

    public void Activate()
    {
        frakturer.CauseFracture();
    }

    public void Die()
    {
        gameObject.SetActive(false);
        // If no fragment root exists yet, Die only hides the intact object.
        if (!frakturer.fragmentRoot)
        {
            return;
        }
        frakturer.fragmentRoot.SetActive(true);
        Rigidbody[] bodies = frakturer.fragmentRoot.GetComponentsInChildren<Rigidbody>();
        for (int i = 0; i < bodies.Length; i++)
        {
            bodies[i].velocity = MathUtilities.RandomVector(InitialVelocityMin, InitialVelocityMax);
            // Unparenting lets each fragment move on its own, independent of the root it was
            // generated under.
            bodies[i].transform.SetParent(null);
        }

    }
}
