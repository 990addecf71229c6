/*
 * Base component whose virtual hooks for previewing, creating, rejecting and resetting inclusions
 * do nothing by default, and whose CreateInclusion returns null unless a subclass overrides it.
 */
using UnityEngine;

namespace Sollevik.AdvancedGemShader.Inclusion
{
    public class Inclusion_Base : MonoBehaviour
    {
        public virtual void Preview(InclusionGenerator Generator)
        {

        }

        public virtual MeshInstance CreateInclusion(InclusionGenerator Generator)
        {
            return null;
        }

        public virtual void InclusionInvalid(InclusionGenerator Generator)
        {

        }

        public virtual void Reset(InclusionGenerator Generator)
        {

        }

    }
}
