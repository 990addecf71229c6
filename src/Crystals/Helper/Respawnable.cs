using UnityEngine;

/// <summary>
/// Holds no state or behaviour beyond an empty Start.
/// </summary>
public class Respawnable : MonoBehaviour
{
    // Start is called before the first frame update
    void Start()
    {
        
    }
}
