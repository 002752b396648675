/*
 * Shows a unit's HP on a TextMeshPro label.
 */
using SYVILIO.Meta;
using TMPro;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationUnitAttachedInfo : MonoBehaviour
    {
        [SerializeField]
        private TextMeshProUGUI text;

        private Unit unit;

        public void Initialize(Unit unit)
        {
            this.unit = unit;
            text.text = MakeText("HP", unit.health.ToString());
        }

        private string MakeText(string label, string number)
        {
            // Draws the label at half size with rich text tags: HP and 12 give <size=50%>HP:
            // </size>12.
            return $"<size=50%>{label}: </size>{number}";
        }
    }
}
