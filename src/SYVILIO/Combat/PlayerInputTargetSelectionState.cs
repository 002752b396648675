/*
 * Picks a target cell for a TargetRadius argument. The targetable cells are computed once, at
 * construction, from the argument's range around the unit. While entered, the state redraws
 * highlights on each hover change: valid cells show as good, and when a valid cell is hovered and
 * an area delegate exists, the area around it shows as danger. A left click on a hovered valid
 * cell sends a TargetRadius parameter to the gatherer, and a right click asks the gatherer to back
 * out.
 */
using System;
using System.Collections.Generic;
using SYVILIO.Combat.Actions;
using SYVILIO.Combat.UI;
using UnityEngine;

namespace SYVILIO.Combat {
public class PlayerInputTargetSelectionState : PlayerInputActionArgState
{
    public override bool allowCellSelection
    {
        get
        {
            return true;
        }
    }
    
    private HashSet<Vector2Int> validTargetCells = new HashSet<Vector2Int>();
    private HashSet<Vector2Int> targetIndicatorCells = new HashSet<Vector2Int>();
    private HashSet<TileHighlightViewModel> tileHighlights = new HashSet<TileHighlightViewModel>();

    public PlayerInputTargetSelectionState(PlayerInputActionArgGatheringState actionArgGatherer, UnitActionArgument argument, CombatEncounterModel combatEncounterModel)
        : base(actionArgGatherer, argument, combatEncounterModel) 
    {
        var map = combatEncounterModel.map;

        argument.targetRadius.GetRangeAroundUnit(map, validTargetCells);
    }
    public override void OnEnterState()
    {
        // This subscribes on every entry and OnExitState unsubscribes, so entries and exits must
        // stay paired or the handler would run more than once per hover change.
        playerInputModel.hover.OnValueChanged += RecalculateTileHighlights;

        RecalculateTileHighlights();
    }

    private void RecalculateTileHighlights()
    {
        // The danger area is drawn only when an area delegate exists and the hovered cell is a
        // valid target; otherwise only the plain range is shown.
        bool drawTargetIndicator = argument.targetRadius.GetRangeAroundTarget != null && playerInputModel.hover.value != null && validTargetCells.Contains(playerInputModel.hover.value.Value);
        if (drawTargetIndicator)
        {
            argument.targetRadius.GetRangeAroundTarget(combatEncounterModel.map, playerInputModel.hover.value.Value, targetIndicatorCells);
        }
        
        tileHighlights.Clear();
            
        foreach (var cell in validTargetCells)
        {
            // Cells inside the danger area are skipped here so each one gets only the danger
            // highlight.
            if (drawTargetIndicator && targetIndicatorCells.Contains(cell))
            {
                continue;
            }
            tileHighlights.Add(new TileHighlightViewModel()
            {
                cellLocation = cell,
                highlightType = TileHighlight.Type.Good
            });
        }
        if (drawTargetIndicator)
        {
            foreach (var cell in targetIndicatorCells)
            {
                tileHighlights.Add(new TileHighlightViewModel()
                {
                    cellLocation = cell,
                    highlightType = TileHighlight.Type.Danger
                });
            }
        }

        // The model is handed this state's own set, which is cleared and refilled on each
        // recalculation, and listeners are then told to redraw.
        playerInputModel.tileHighlights = tileHighlights;
        
        playerInputModel.OnTileHighlightsChanged?.Invoke();
    }
    
    public override void Update()
    {
        if (Input.GetMouseButtonDown(0))
        {
            if (playerInputModel.hover.value != null)
            {
                Vector2Int targetLocation = playerInputModel.hover.value.Value;
                // A click with nothing hovered, or on a cell outside the valid range, is ignored.
                if (validTargetCells.Contains(targetLocation))
                {
                    UnitActionParameter unitActionParameter = new UnitActionParameter
                    {
                        type = UnitActionArgument.Type.TargetRadius,
                        targetRadius = new UnitActionParameter.TargetRadius
                        {
                            target = targetLocation
                        }
                    };
                    actionArgGatherer.OnArgGathered(unitActionParameter, this);
                }
            }
        }

        if (Input.GetMouseButtonDown(1))
        {
            actionArgGatherer.PopState();
        }

    }
    public override void OnExitState()
    {
        playerInputModel.hover.OnValueChanged -= RecalculateTileHighlights;
        playerInputModel.tileHighlights = null;
        
        playerInputModel.OnTileHighlightsChanged?.Invoke();
    }
}
}
