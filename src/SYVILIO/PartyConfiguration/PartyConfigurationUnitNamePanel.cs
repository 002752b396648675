/*
 * Shows the selected unit's name, level and experience bar; a null unit leaves them unchanged.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationUnitNamePanel : MonoBehaviour, IPartyConfigurationUnitOverviewInitializationReceiver
    {
        [SerializeField] TextMeshProUGUI nameText;
        [SerializeField] TextMeshProUGUI levelText;
        [SerializeField] Slider levelSlider;

        public void Initialize(PartyConfigurationUnit unitDisplay)
        {
            if (unitDisplay != null)
            {
                nameText.text = unitDisplay.unit.name;
                // The rich text size tag shrinks only the label to 75 percent, so level 7 shows a
                // small Lv: before a full-size 7.
                levelText.text = $"<size=75%>Lv: </size>" + unitDisplay.unit.level;
                levelSlider.maxValue = 100;
                levelSlider.value = unitDisplay.unit.xp;
            }
        }
    }
}
