/*
 * Writes the selected unit's stats into their text fields, one field per stat. It is refreshed as
 * an overview initialization receiver whenever the selected member changes. A null unit, meaning
 * nothing is selected, leaves the last values on screen because nothing is cleared.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationStatsDisplay : MonoBehaviour, IPartyConfigurationUnitOverviewInitializationReceiver
    {
        [SerializeField] private TextMeshProUGUI hpText;
        [SerializeField] private TextMeshProUGUI physicalPowerText;
        [SerializeField] private TextMeshProUGUI physicalDefenseText;

        [SerializeField] private TextMeshProUGUI manaText;
        [SerializeField] private TextMeshProUGUI magicPowerText;
        [SerializeField] private TextMeshProUGUI magicDefenseText;

        [SerializeField] private TextMeshProUGUI moveText;
        [SerializeField] private TextMeshProUGUI speedText;

        public void Initialize(PartyConfigurationUnit displayUnit)
        {
            if(displayUnit != null)
            {
                // Each field gets the plain ToString of its stat, with no formatting or label text
                // added.
                hpText.text = displayUnit.unit.health.ToString();
                physicalPowerText.text = displayUnit.unit.physicalPower.ToString();
                physicalDefenseText.text = displayUnit.unit.physicalDefense.ToString();
                manaText.text = displayUnit.unit.mana.ToString();
                magicPowerText.text = displayUnit.unit.magicPower.ToString();
                magicDefenseText.text = displayUnit.unit.magicDefense.ToString();
                moveText.text = displayUnit.unit.move.ToString();
                speedText.text = displayUnit.unit.speed.ToString();
            }
        }
    }
}
