/*
 * Shows a selected unit the player cannot act with. Entering writes the cell to the model's
 * unitSelection. A right click, or the selection being cleared from outside, pops the state, and
 * its exit clears the selection again.
 */
using SYVILIO.Combat.UI;
using UnityEngine;

namespace SYVILIO.Combat
{
    public class PlayerInputNonActionableUnitSelectedState : PlayerInputState
    {
        Vector2Int unitSelection;

        /// <summary>
        /// No hover cell is tracked while this state is on top.
        /// </summary>
        public override bool allowCellSelection => false;

        public PlayerInputNonActionableUnitSelectedState(
            PlayerInputController playerInputController,
            CombatEncounterModel combatEncounterModel,
            Vector2Int unitSelection)
            : base(playerInputController, combatEncounterModel)
        {
            this.unitSelection = unitSelection;
        }

        public override void OnEnterState(bool pushed)
        {
            playerInputModel.unitSelection.value = unitSelection;
            playerInputModel.state.value = PlayerInputModel.State.NonActionableUnitSelected;
        }

        public override void Update()
        {
            // Other code may clear the selection; the state then removes itself rather than show
            // nothing.
            if (playerInputModel.unitSelection.value == null)
            {
                Debug.LogWarning($"In unit selected state with no unit selected, backing out");
                playerInputController.PopState();
                return;
            }

            if (UnityEngine.Input.GetMouseButtonDown(1))
            {
                playerInputController.PopState();
            }
        }

        public override void OnExitState(bool popped)
        {
            playerInputModel.unitSelection.value = null;
        }
    }
}
