/*
 * Publishes this object's transform as a static parent for spawned objects once Start runs, and
 * can clear all of its children.
 */
using UnityEngine;

public class DynamicGameObjectsRoot : MonoBehaviour
{
    public static Transform ROOT;



    // Start is called before the first frame update
    void Start()
    {
        ROOT = transform;
    }

    public static void DestroyChildren()
    {
        // Walking backwards keeps indices valid while DestroyImmediate removes children at once
        // outside play mode.
        for(int i = ROOT.childCount-1; i >= 0; i--)
        {
            if (Application.isPlaying)
            {
                Destroy(ROOT.GetChild(i).gameObject);
            }
            else
            {
                DestroyImmediate(ROOT.GetChild(i).gameObject);
            }
        }
    }
}
