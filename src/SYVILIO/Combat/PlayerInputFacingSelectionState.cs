/*
 * Lets the player turn a unit to face the mouse, either right after placing it or at the end of a
 * turn when it has no actions left. Each frame the unit faces the world hover point; a left click
 * confirms and a right click cancels. In placement mode, confirming places another unit or starts
 * combat, and cancelling goes back to placement. Otherwise, confirming ends the turn and
 * cancelling opens unit selection on top of this state.
 */
using SYVILIO.Combat.UI;
using UnityEngine;

namespace SYVILIO.Combat
{
    public class PlayerInputFacingSelectionState : PlayerInputState
    {
        bool placingUnit;
        CombatUnit unitToSetFacing;

        /// <summary>
        /// The mouse sets a direction, not a cell, so no hover cell is tracked while this state is
        /// on top.
        /// </summary>
        public override bool allowCellSelection => false;

        public PlayerInputFacingSelectionState(
            PlayerInputController playerInputController,
            CombatEncounterModel combatEncounterModel,
            CombatUnit unit,
            bool placingUnit)
            : base(playerInputController, combatEncounterModel)
        {
            this.placingUnit = placingUnit;
            this.unitToSetFacing = unit;
        }

        /// <summary>
        /// Writes to the model which of the two facing modes is active.
        /// </summary>
        public override void OnEnterState(bool pushed)
        {
            if (placingUnit)
            {
                playerInputModel.state.value = PlayerInputModel.State.SelectingPlacedUnitFacing;
            }
            else
            {
                playerInputModel.state.value = PlayerInputModel.State.SelectingFacing;
            }
        }

        public override void Update()
        {
            // When the unit this state depends on is gone, the state pops itself and does nothing
            // more.
            if (placingUnit)
            {
                if (playerInputModel.unitToBePlaced.value == null)
                {
                    Debug.LogWarning($"In facing selection state with no unit selected, backing out");
                    playerInputController.PopState();
                    return;
                }
            }
            else
            {
                if (combatEncounterModel.activeUnit.value == null)
                {
                    Debug.LogWarning($"In facing selection state with no unit selected, backing out");
                    playerInputController.PopState();
                    return;
                }
            }

            // A hover point exactly at the unit's position normalizes to a zero vector.
            var direction = Vector3.Normalize(playerInputModel.worldHover.value - unitToSetFacing.transform.position);
            unitToSetFacing.motor.SetFacingBasedOnWorldDirection(direction);

            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                OnConfirm();
            }

            if (UnityEngine.Input.GetMouseButtonDown(1))
            {
                OnCancel();
            }
        }

        void OnConfirm()
        {
            if (placingUnit)
            {
                // The unit just placed is already on the map, so it is counted. Example: with a
                // limit of 3 and this being the third unit, the count is 3, 3 < 3 fails, and
                // combat begins even if party members remain.
                var numPlacedPlayerUnits = 0;
                foreach (var unit in combatEncounterModel.map.units)
                {
                    if (combatEncounterModel.GetAllegiance(unit.unit) == Allegiance.Self)
                    {
                        numPlacedPlayerUnits++;
                    }
                }

                if (numPlacedPlayerUnits < combatEncounterModel.map.maximumPlayerUnitsAllowed && PlayerPartyHasUnplacedUnits())
                {
                    playerInputController.PushUnitPlacementUnitSelectionState();
                }
                else
                {
                    playerInputController.BeginCombat();
                }
            }
            else
            {
                playerInputController.CompleteTurn();
            }
        }

        void OnCancel()
        {
            if (placingUnit)
            {
                // Popping re-enters the placement selection state, which removes and destroys the
                // unit it placed.
                playerInputController.PopState();
            }
            else
            {
                // Pushed on top, so popping the unit selection state returns to this facing
                // choice.
                playerInputController.PushUnitSelectionState();
            }
        }

        /// <summary>
        /// True as soon as any party member is missing from the map; an empty party gives false.
        /// </summary>
        bool PlayerPartyHasUnplacedUnits()
        {
            foreach (var unit in combatEncounterModel.playerData.party.units)
            {
                if (!combatEncounterModel.map.IsMetaUnitOnMap(unit))
                {
                    return true;
                }
            }

            return false;
        }

        public override void OnExitState(bool popped)
        {
            // The selection is cleared on every exit, whatever the popped flag says.
            playerInputModel.unitSelection.value = null;
        }
    }
}
