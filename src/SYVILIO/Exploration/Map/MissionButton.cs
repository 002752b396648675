/*
 * Holds the two text labels and the button of one mission entry, ready to be filled in.
 */
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SYVILIO.Exploration.Map
{
    public class MissionButton : MonoBehaviour
    {
        public TextMeshProUGUI mainTextLabel;
        public TextMeshProUGUI subTextLabel;
        public Button button;
    }
}
