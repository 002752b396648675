// Stand-in for cakeslice.Outline and cakeslice.OutlineEffect (Outline Effect asset, the project's modified copy): which renderer is outlined and in which colour, written from the game's callers.
using UnityEngine;

namespace cakeslice
{
    /// <summary>
    /// Marks its GameObject's renderers as outlined while enabled. color is an index into the
    /// effect's line colours (0, 1 or 2); overrideEffect names the effect (camera) that draws it
    /// instead of the main one.
    /// </summary>
    public class Outline : MonoBehaviour
    {
        public int color;

        public OutlineEffect overrideEffect;
    }

    /// <summary>The post effect on a camera that draws the outlines.</summary>
    public class OutlineEffect : MonoBehaviour
    {
    }
}
