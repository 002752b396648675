using SYVILIO.Shared;
using UnityEngine;

namespace SYVILIO.Combat.UI
{
    /// <summary>
    /// Shows a unit's display model as a child of this object. Also used outside play mode by
    /// DebugUnitDisplayUI, so the previous model is destroyed at once.
    /// </summary>
    public class UnitDisplayUI : MonoBehaviour
    {
        private UnitDisplay shownDisplay;

        /// <summary>
        /// Null clears the display.
        /// </summary>
        public void SetUnitDisplay(UnitDisplay unitDisplay)
        {
            if (shownDisplay != null)
            {
                Util.Destroy(shownDisplay.gameObject);
            }
            shownDisplay = unitDisplay != null ? Instantiate(unitDisplay, transform) : null;
        }
    }
}
