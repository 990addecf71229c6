/*
 * Passes Apply and CleanUp on to the IObjectRandomizer components on this object and its children,
 * optionally including inactive ones.
 */
using UnityEngine;
using Sollevik.Core.SollevikAttributes;
public class RandomNode : MonoBehaviour, IObjectRandomizer
{
    public bool IncludeInactive;

    public bool ApplyOnStart;

    // Start is called before the first frame update
    void Start()
    {
        if (ApplyOnStart)
            Apply();
    }

    public void Apply()
    {
        IObjectRandomizer[] randomizables = GetComponentsInChildren<IObjectRandomizer>(IncludeInactive);
        // Starting at 1 skips the first component found; if this node were called here, Apply
        // would call itself without end.
        for (int n = 1; n < randomizables.Length; n++)
            randomizables[n].Apply();
    }

    public void CleanUp()
    {
        IObjectRandomizer[] randomizables = GetComponentsInChildren<IObjectRandomizer>(IncludeInactive);
        for (int n = 1; n < randomizables.Length; n++)
            randomizables[n].CleanUp();
    }
}
