/*
 * Drives the player's action-menu phase: entering marks the input model as selecting an action,
 * and each update backs out when no unit is active. A right-click closes an open submenu, or
 * otherwise pushes unit selection.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SYVILIO.Combat {
	public class PlayerInputActionSelectionState : PlayerInputState {
		public override bool allowCellSelection => false;

		public PlayerInputActionSelectionState(PlayerInputController playerInputController,
			CombatEncounterModel combatEncounterModel
		) : base(playerInputController, combatEncounterModel) { }

		public override void OnEnterState(bool pushed) {
			playerInputModel.state.value = PlayerInputModel.State.SelectingAction;
		}

		public override void Update() {
			if(combatEncounterModel.activeUnit.value == null) {
				Debug.LogWarning("In action selection state with no unit selected, backing out");
				playerInputController.PopState();
			}

			if(Input.GetMouseButtonDown(1)) {
				// Right-click steps back one level, from a submenu to the main action list.
				if(playerInputModel.state.value == PlayerInputModel.State.SelectingActionSubmenu) {
					playerInputModel.state.value = PlayerInputModel.State.SelectingAction;
					playerInputModel.subMenu.value = null;
				} else {
					playerInputController.PushUnitSelectionState();
				}
			}
		}

		public void OpenActionSubmenu(ActionSubmenuMode mode) {
			// The mode is stored before the state changes.
			playerInputModel.subMenu.value = mode;
			playerInputModel.state.value = PlayerInputModel.State.SelectingActionSubmenu;
		}

		public override void OnExitState(bool popped) { }
	}
}
