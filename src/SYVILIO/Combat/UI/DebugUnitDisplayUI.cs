/*
 * In the editor outside play mode, pushes the serialized unitDisplay into the sibling
 * UnitDisplayUI when enabled, so its look can be checked without running the game.
 */
using UnityEngine;

namespace SYVILIO.Combat.UI {
    [ExecuteInEditMode]
    [RequireComponent(typeof(UnitDisplayUI))]
    public class DebugUnitDisplayUI : MonoBehaviour {
        public Shared.UnitDisplay unitDisplay;

        void OnEnable() {
            if (!Application.isPlaying) {
                GetComponent<UnitDisplayUI>().SetUnitDisplay(unitDisplay);
            }
        }

        void OnUnitChanged() {
            if (!Application.isPlaying) {
                GetComponent<UnitDisplayUI>().SetUnitDisplay(unitDisplay);
            }
        }
    }
}
