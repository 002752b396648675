/*
 * Colours one highlight object through its shader property modifier, with the colour for its
 * highlight type looked up in the CombatConstants instance.
 */
using UnityEngine;

namespace SYVILIO.Combat.UI
{
    /// <summary>
    /// A highlighted map cell, coloured by its type from CombatConstants.
    /// </summary>
    public class TileHighlight : MonoBehaviour
    {
        public enum Type
        {
            Good,
            Danger
        }

        [SerializeField] private ModifyShaderProperty colorModifier;

        public Type type { get; private set; }

        /// <summary>
        /// Runs in the editor to fill colorModifier from the children.
        /// </summary>
        private void OnValidate()
        {
            this.Autofill(ref colorModifier, true, AutofillMode.LookInChildren);
        }

        public void SetType(Type type)
        {
            // The type is stored before the colour is set.
            this.type = type;
            colorModifier.SetColor(CombatConstants.Instance.tileHighlightTypeToColorMap.GetValue(type));
        }
    }
}
