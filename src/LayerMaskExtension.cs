/*
 * Tests whether a layer index's bit is set in the mask.
 */
using UnityEngine;

public static class LayerMaskExtension
{
    public static bool Contains(this LayerMask layerMask, int layer)
    {
        return (layerMask & (1 << layer)) != 0;
    }
}
