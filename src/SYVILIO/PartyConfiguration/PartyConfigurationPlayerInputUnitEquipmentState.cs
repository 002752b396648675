/*
 * Input state for editing one equipment slot. Entering it publishes the slot and the UnitEquipment
 * state to the view model, and a right click pops it. Only an actual pop clears the selected slot,
 * which makes the equipment change menu detach and empty its cells.
 */
using Quaritec.StateMachine;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationPlayerInputUnitEquipmentState : PartyConfigurationPlayerInputState
    {
        private EquipmentSlot slot;

        public PartyConfigurationPlayerInputUnitEquipmentState(PartyConfigurationPlayerInput playerInput, PartyConfigurationViewModel viewModel, EquipmentSlot slot) 
            : base(playerInput, viewModel)
        {
            this.slot = slot;
        }

        public override void OnEnterState(bool pushed)
        {
            viewModel.selectedEquipmentSlot.value = slot;
            viewModel.state.value = PartyConfigurationViewModel.State.UnitEquipment;
        }

        public override void Update()
        {
            // Mouse button 1 is the right button in Unity's legacy Input API.
            if(Input.GetMouseButtonDown(1))
            {
                playerInput.PopState();
            }
        }

        public override void OnExitState(bool popped)
        {
            if(popped)
            {
                viewModel.selectedEquipmentSlot.value = null;
            }
        }
    }
}
