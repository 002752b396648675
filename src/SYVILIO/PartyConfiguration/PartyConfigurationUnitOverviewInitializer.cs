/*
 * Sends the selected party member to every overview receiver among its children whenever the
 * selection changes. The unit display is looked up in the grid by the selected index. When nothing
 * is selected, each receiver gets null.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationUnitOverviewInitializer : MonoBehaviour
    {
        [SerializeField] PartyConfigurationViewModel viewModel;

        private List<IPartyConfigurationUnitOverviewInitializationReceiver> _initReceivers = new List<IPartyConfigurationUnitOverviewInitializationReceiver>();

        void OnValidate()
        {
            AutofillComponentExtension.Autofill(this, ref viewModel, true, AutofillMode.LookEverywhere);
        }

        private void Start()
        {
            // Collected once in Start, so receivers must already be children by then.
            GetComponentsInChildren<IPartyConfigurationUnitOverviewInitializationReceiver>(_initReceivers);
            viewModel.selectedPartyMemberIndex.OnValueChanged += OnSelectedUnitChanged;
        }

        private void OnSelectedUnitChanged()
        {
            PartyConfigurationUnit displayUnit = null;
            if (viewModel.selectedPartyMemberIndex.value != null)
            {
                displayUnit = viewModel.grid.GetUnitDisplay(viewModel.selectedPartyMemberIndex.value.Value);
            }

            foreach(var receiver in _initReceivers)
            {
                Logger.LogVerbose($"Initialize {receiver}", this);
                receiver.Initialize(displayUnit);
            }
        }
    }
}
