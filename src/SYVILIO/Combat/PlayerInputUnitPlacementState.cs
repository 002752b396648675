/*
 * Lets the player place a unit by clicking a map cell. A left click on a hovered cell that
 * MapUtilities accepts spawns the combat unit prefab at that cell's world center, initializes it
 * from the pending unit data on the "player" side, adds it to the map and pushes a facing state
 * for it. A right click pops this state.
 */
using UnityEngine;

namespace SYVILIO.Combat
{
	[System.Obsolete]
	public class PlayerInputUnitPlacementState : PlayerInputState
	{
		private CombatUnit placedUnit;

		public override bool allowCellSelection => true;

		public PlayerInputUnitPlacementState(PlayerInputController playerInputController, CombatEncounterModel combatEncounterModel) 
			: base(playerInputController, combatEncounterModel)
		{
		}

		public override void OnEnterState(bool pushed)
		{
			playerInputModel.state.value = PlayerInputModel.State.PlacingUnit;
			// On re-entry with a unit already placed, that unit is taken off the map and
			// destroyed, so placement starts over.
			if (placedUnit != null)
			{
				combatEncounterModel.map.RemoveUnit(placedUnit);
				Object.Destroy(placedUnit.gameObject);
			}
		}

		public override void Update()
		{
			// Left mouse click.
			if (Input.GetMouseButtonDown(0))
			{
				if (playerInputModel.hover.value != null)
				{
					if (MapUtilities.CanPlaceUnitAt(combatEncounterModel.map, playerInputModel.hover.value.Value, true))
					{
						var position = MapUtilities.GetCellWorldBounds(combatEncounterModel.map, playerInputModel.hover.value.Value).center;
						var instance = Object.Instantiate(CombatResources.combatUnitPrefab, position, Quaternion.identity);
						instance.Initialize(playerInputModel.unitToBePlaced.value, "player");
						instance.name = playerInputModel.unitToBePlaced.value.name;

						combatEncounterModel.map.AddUnit(instance);

						placedUnit = instance;

						playerInputController.PushUnitPlacementFacingState(placedUnit);
					}
				}
			}
			// Right mouse click.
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
