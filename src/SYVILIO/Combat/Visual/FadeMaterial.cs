using UnityEngine;

namespace SYVILIO.Combat.Visual
{
    /// <summary>
    /// The height-fade copy FadeManager keeps for one original material.
    /// </summary>
    public class FadeMaterial
    {
        public Material fadedMaterial;
    }
}
