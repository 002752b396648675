/*
 * Shows the name panel for the hovered party member, but only while no member is selected. It
 * listens to both the hovered and the selected index and toggles its Canvas on each change. When
 * the panel shows, it is filled with the hovered unit's display.
 */
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    /// <summary>
    /// Makes Unity add a Canvas alongside this component, which Start then fetches.
    /// </summary>
    [RequireComponent(typeof(Canvas))]
    public class PartyConfigurationOverviewSelectedUnitPanel : MonoBehaviour
    {
        [SerializeField]
        private PartyConfigurationViewModel viewModel;
        [SerializeField]
        private PartyConfigurationUnitNamePanel unitNamePanel;

        private Canvas canvas;

        void OnValidate()
        {
            this.Autofill(ref viewModel, autofillMode: AutofillMode.LookEverywhere);
            this.Autofill(ref unitNamePanel, autofillMode: AutofillMode.LookInChildren);
        }

        private void Start()
        {
            canvas = GetComponent<Canvas>();

            viewModel.overview.hoveredPartyMemberIndex.OnValueChanged += UpdateDisplay;
            viewModel.selectedPartyMemberIndex.OnValueChanged += UpdateDisplay;

            UpdateDisplay();
        }

        private void UpdateDisplay()
        {
            // Any selection hides the panel, even when a unit is hovered.
            if(viewModel.selectedPartyMemberIndex.value != null || viewModel.overview.hoveredPartyMemberIndex.value == null)
            {
                canvas.enabled = false;
                return;
            }

            var unit = viewModel.grid.GetUnitDisplay(viewModel.overview.hoveredPartyMemberIndex.value.Value);
            unitNamePanel.Initialize(unit);

            canvas.enabled = true;
        }
    }
}
