/*
 * Handles clicks while the player picks a unit. A left click on the active unit's cell pops this
 * state. A left click on any other occupied cell pushes a non-actionable selection state for that
 * cell. A right click pops this state.
 */
using UnityEngine;

namespace SYVILIO.Combat
{
	public class PlayerInputUnitSelectionState : PlayerInputState
	{
		public override bool allowCellSelection => true;

		public PlayerInputUnitSelectionState(PlayerInputController playerInputController, CombatEncounterModel combatEncounterModel) 
			: base(playerInputController, combatEncounterModel)
		{
		}

		public override void OnEnterState(bool pushed)
		{
			playerInputModel.state.value = PlayerInputModel.State.SelectingUnit;
		}

		public override void Update()
		{
			if (Input.GetMouseButtonDown(0))
			{
				if (playerInputModel.hover.value != null)
				{
					var unit = combatEncounterModel.map.GetCell(playerInputModel.hover.value)?.unit;
					if (unit != null)
					{
						if (unit == combatEncounterModel.activeUnit.value)
						{
							playerInputController.PopState();
						}
						else
						{
							playerInputController.PushNonActionableUnitSelectedState(playerInputModel.hover.value.Value);
						}
					}
					// Any left click over a hovered cell ends this frame's handling, even an empty
					// cell, so a right click in the same frame is ignored.
					return;
				}
			}
			if (Input.GetMouseButtonDown(1))
			{
				playerInputController.PopState();
			}
		}

		public override void OnExitState(bool popped)
		{
		}

	}
}
