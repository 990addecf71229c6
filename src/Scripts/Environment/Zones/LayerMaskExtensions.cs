using UnityEngine;

public static class LayerMaskExtensions
{
    /// <summary>Whether the layer is one of the mask's layers.</summary>
    public static bool Contains(this LayerMask mask, int layer)
    {
        // Tests bit 'layer', e.g. layer 3 against 8. A mask of -1 holds every layer.
        return (mask.value & (1 << layer)) != 0;
    }
}
