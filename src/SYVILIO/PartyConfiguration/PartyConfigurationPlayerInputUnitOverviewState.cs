/*
 * Handles input while one unit's overview is shown: entering sets the view-model state, a right
 * click pops back, and a pop clears the selected party member.
 */
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationPlayerInputUnitOverviewState : PartyConfigurationPlayerInputState
    {
        public PartyConfigurationPlayerInputUnitOverviewState(
            PartyConfigurationPlayerInput playerInput,
            PartyConfigurationViewModel viewModel
        )
            : base(playerInput, viewModel) { }

        public override void OnEnterState(bool pushed)
        {
            viewModel.state.value = PartyConfigurationViewModel.State.UnitOverview;
        }

        public override void Update()
        {
            if (Input.GetMouseButtonDown(1))
            {
                playerInput.PopState();
            }
        }

        public override void OnExitState(bool popped)
        {
            // Only a pop clears the selection, so leaving this state without a pop keeps it.
            if (popped)
            {
                viewModel.selectedPartyMemberIndex.value = null;
            }
        }
    }
}
