/*
 * Shows the name of the selected unit's primary or secondary job, depending on isPrimary. The unit
 * overview initializer refreshes it; a null unit leaves the previous text in place.
 */
using SYVILIO.Meta;
using TMPro;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationJobDisplay : MonoBehaviour, IPartyConfigurationUnitOverviewInitializationReceiver
    {
        public Button button;
        public bool isPrimary = true;
        public TextMeshProUGUI jobText;

        void OnValidate()
        {
            AutofillComponentExtension.Autofill(this, ref button, true, AutofillMode.LookInChildren);
            AutofillComponentExtension.Autofill(this, ref jobText, true, AutofillMode.LookInChildren);
        }

        public void Initialize(PartyConfigurationUnit unitDisplay)
        {
            if (unitDisplay != null)
            {
                JobId jobId = isPrimary ? unitDisplay.unit.primaryJobId : unitDisplay.unit.secondaryJobId;
                Job job = SYVILIODatabase.GetJob(jobId);
                // When the database returns no job for the id, the text reads None.
                if (job != null)
                {
                    jobText.text = job.name;
                }
                else
                {
                    jobText.text = "None";
                }
            }
        }
    }
}
