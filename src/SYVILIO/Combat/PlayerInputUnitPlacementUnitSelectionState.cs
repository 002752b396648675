/*
 * Lets the player choose which party member to place and click a valid start cell to put it on the
 * map. On the push it marks the valid initial locations as good tiles. Scrolling cycles through
 * the party members not yet placed. A click creates a combat unit at the cell's centre and pushes
 * a facing state for it. Popping this state restores the candidate and highlights that were in
 * place before it was pushed.
 */
using System.Collections.Generic;
using System.Linq;
using SYVILIO.Combat.UI;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.Combat
{
    public class PlayerInputUnitPlacementUnitSelectionState : PlayerInputState
    {
        /// <summary>
        /// Candidate from before this state was pushed, restored when it is popped.
        /// </summary>
        Unit oldUnitBeingPlaced;
        /// <summary>
        /// Set only by this instance's clicks; after a facing state is cancelled back to here, it
        /// still refers to the unit that must be discarded.
        /// </summary>
        CombatUnit placedUnit;

        Logger logger;

        HashSet<TileHighlightViewModel> tileHighlights = new HashSet<TileHighlightViewModel>();

        public override bool allowCellSelection => true;

        public PlayerInputUnitPlacementUnitSelectionState(
            PlayerInputController playerInputController,
            CombatEncounterModel combatEncounterModel
            )
            : base(playerInputController, combatEncounterModel)
        {
            logger = new Logger(playerInputController, nameof(PlayerInputUnitPlacementUnitSelectionState));
        }

        public override void OnEnterState(bool pushed)
        {
            // Highlights are built once, on the push; coming back after a pop from above reuses
            // the same set.
            if (pushed)
            {
                oldUnitBeingPlaced = playerInputModel.unitToBePlaced.value;

                foreach (var unitPlacementLocation in combatEncounterModel.map.validInitialUnitLocations)
                {
                    tileHighlights.Add(new TileHighlightViewModel
                    {
                        cellLocation = unitPlacementLocation,
                        highlightType = TileHighlight.Type.Good
                    });
                }
            }

            // We need to remove the unit from the map when this state becomes
            // active, because if the player returns to this state from the
            // facing selection state, we don't want the player to be able to
            // place the same unit more than once. Don't need to worry about
            // reverting this because if the player came from the facing
            // selection state, then by the time we pop back to this state, the
            // placement of this unit will have been confirmed.
            if (placedUnit != null)
            {
                combatEncounterModel.map.RemoveUnit(placedUnit);
                GameObject.Destroy(placedUnit.gameObject);
            }

            playerInputModel.state.value = PlayerInputModel.State.PlacingUnit;
            playerInputModel.tileHighlights = tileHighlights;
            playerInputModel.OnTileHighlightsChanged?.Invoke();
        }

        public override void Update()
        {
            // Runs before the click check, so a click places a candidate that is not already on
            // the map.
            ValidateCurrentCandidateUnit();

            if (UnityEngine.Input.GetMouseButtonDown(0))
            {
                if (playerInputModel.hover.value != null)
                {
                    if (combatEncounterModel.map.CanPlaceUnitAt(playerInputModel.hover.value.Value))
                    {
                        // The unit appears at the centre of the cell's world bounds, and the
                        // faction "player" is the one PlayerInputController.Initialize checks for.
                        var worldLocation = combatEncounterModel.map.GetCellWorldBounds(playerInputModel.hover.value.Value).center;
                        var unit = GameObject.Instantiate(CombatResources.combatUnitPrefab, worldLocation, Quaternion.identity);
                        unit.Initialize(playerInputModel.unitToBePlaced.value, "player");
                        combatEncounterModel.map.AddUnit(unit);
                        placedUnit = unit;
                        // The facing state is pushed over this one, so cancelling it pops back
                        // here and the placement is undone.
                        playerInputController.PushUnitPlacementFacingState(placedUnit);
                    }
                }
            }

            if (UnityEngine.Input.GetMouseButtonDown(1))
            {
                // When this is the only state there is nothing to return to, so unit selection is
                // pushed on top instead.
                if (playerInputController.stateStack.Count > 1)
                {
                    playerInputController.PopState();
                }
                else
                {
                    playerInputController.PushUnitSelectionState();
                }
            }

            // Any scroll, up or down, moves to the next member not yet placed.
            if (UnityEngine.Input.mouseScrollDelta.sqrMagnitude > 0.00001f)
            {
                AdvanceUnitToBePlaced();
            }
        }

        void ValidateCurrentCandidateUnit()
        {
            // A missing candidate, or one already placed, is replaced by the first party member
            // not on the map; that is null once every member is placed.
            if (playerInputModel.unitToBePlaced.value == null || combatEncounterModel.map.IsMetaUnitOnMap(playerInputModel.unitToBePlaced.value))
            {
                playerInputModel.unitToBePlaced.value = FindFirstUnplacedUnitInParty();
                if (logger.v1)
                {
                    logger.LogVerbose($"Placing {playerInputModel.unitToBePlaced.value?.name}");
                }
            }
        }

        Unit FindFirstUnplacedUnitInParty()
        {
            foreach (var unit in combatEncounterModel.playerData.party.units)
            {
                if (!combatEncounterModel.map.IsMetaUnitOnMap(unit))
                {
                    return unit;
                }
            }

            return null;
        }

        void AdvanceUnitToBePlaced()
        {
            var allUnits = combatEncounterModel.playerData.party.units;
            var indexOfCurrent = allUnits.IndexOf(playerInputModel.unitToBePlaced.value);

            // Also taken when the candidate is null, since IndexOf then finds nothing.
            if (indexOfCurrent < 0)
            {
                Debug.LogError("Current unit to be placed is not in the player's party");
                return;
            }

            int indexOfNext = -1;
            // Searches forward from the current index, wrapping around and skipping the current
            // unit. Example: 4 members, current 2, member 3 placed and member 0 not: candidates
            // are 3, then 0, so member 0 is chosen. If only the current one is unplaced, nothing
            // changes and an error is logged.
            for (int i = 1; i < allUnits.Count; i++)
            {
                var candidateIndex = (indexOfCurrent + i) % allUnits.Count;
                if (!combatEncounterModel.map.IsMetaUnitOnMap(allUnits[candidateIndex]))
                {
                    indexOfNext = candidateIndex;
                    break;
                }
            }

            if (indexOfNext < 0)
            {
                logger.LogError($"Couldn't find unit to advance to");
                return;
            }

            playerInputModel.unitToBePlaced.value = allUnits[indexOfNext];
        }

        public override void OnExitState(bool popped)
        {
            // Only a pop restores the old candidate and removes the highlights; while the facing
            // state sits above this one, the highlights stay shown.
            if (popped)
            {
                playerInputModel.unitToBePlaced.value = oldUnitBeingPlaced;
                playerInputModel.tileHighlights = null;
                playerInputModel.OnTileHighlightsChanged?.Invoke();
            }
        }
    }
}
