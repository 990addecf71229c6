/*
 * Serializable settings record pairing an inclusion algorithm with an inclusion count,
 * inside-check flags and a hidden mesh slot.
 */
using UnityEngine;

namespace Sollevik.AdvancedGemShader.Inclusion
{
    [System.Serializable]
    public class InclusionManifest
    {
        public Inclusion_Base InclusionAlgorithm;

        public bool IgnoreInsideCheck;
        [HideInInspector]
        public bool SupressInsideCheck;

        [HideInInspector]
        public Mesh __inclusionmesh;
        public int NumInclusions;
    }
}
