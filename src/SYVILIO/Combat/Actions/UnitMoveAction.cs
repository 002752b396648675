/*
 * Handles movement as a unit action. The serializable object builds a UnitMoveAction for an
 * executor, which takes its range from the rounded move stat and offers one target-radius argument
 * backed by GetWalkRange. Create checks the parameters and builds an instance for the chosen tile.
 * When executed, the instance finds a path, plays the move animation, and updates the map and the
 * movement flag only when the animation ends. Undo puts the unit back at once on the tile it stood
 * on when the instance was built.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Combat.Actions
{
    [System.Serializable]
    public class UnitMoveActionObject : UnitActionObject
    {
        public override UnitAction Create(Meta.Ability ability, CombatUnit executor)
        {
            return new UnitMoveAction(ability, executor);
        }
    }

    public class UnitMoveAction : UnitAction
    {
        public int range { get; private set; }
        public override int speed => 0;

        /// <summary>
        /// The action can be used only while the executor still has movement; a finished move
        /// clears the flag and Undo sets it again.
        /// </summary>
        public override bool canBeUsed => executor.hasMovement;
        public override List<UnitActionArgument> arguments => _arguments;
        private List<UnitActionArgument> _arguments = new List<UnitActionArgument>();

        public UnitMoveAction(Meta.Ability ability, CombatUnit executor) : base(ability, executor)
        {
            // Rounded once when the action is built, so a move stat of 3.6 gives a range of 4;
            // later stat changes need a new action.
            range = Mathf.RoundToInt(executor.stats.move.GetValue(executor.actor.upgradeHub));
            _arguments.Add(new UnitActionArgument
            {
                type = UnitActionArgument.Type.TargetRadius,
                targetRadius = new UnitActionArgument.TargetRadius
                {
                    GetRangeAroundUnit = GetWalkRange
                }
            });
        }

        public void GetWalkRange(Map map, HashSet<Vector2Int> output)
        {
            // The output set is emptied first, so a unit that is not on the map gets an empty
            // range.
            output.Clear();

            Vector2Int? startLocation = map.GetCellContainingUnit(executor)?.location;
            if (startLocation == null)
            {
                Debug.LogWarning($"Tried to get action range for unit {executor}, but the unit is not on the map");
                return;
            }

            // The search goes through the static MapUtilities.defaultWalkInfo dictionary, which
            // every caller shares, and reads the tiles it reached from there.
            MapUtilities.GetTilesInRange(map, startLocation.Value, range, MapUtilities.TEMP_MAX_JUMP, IsValidWalkLocation, MapUtilities.defaultWalkInfo);

            // The keys are copied into a list first so that entries can be removed from the
            // dictionary inside the loop.
            List<Vector2Int> reachedTiles = new List<Vector2Int>(MapUtilities.defaultWalkInfo.Keys);
            foreach (Vector2Int tile in reachedTiles)
            {
                // Tiles holding an ally or a dead enemy can be walked through during the search
                // but cannot be stopped on, so they are dropped from the result.
                if (GetPathTileStatus(map, tile) != MapUtilities.PathTileStatus.Traversable)
                {
                    MapUtilities.defaultWalkInfo.Remove(tile);
                }
            }

            foreach (KeyValuePair<Vector2Int, MapUtilities.TileInfo> pair in MapUtilities.defaultWalkInfo)
            {
                output.Add(pair.Key);
            }
        }



        public MapUtilities.PathTileStatus GetPathTileStatus(Map map, Vector2Int location)
        {
            // Checked in order: map bounds, then terrain, then the unit on the tile.
            if (!map.IsInBounds(location))
            {
                return MapUtilities.PathTileStatus.NotTraversable;
            }

            Map.Cell cell = map.GetCell(location);
            if (!cell.isTraversable)
            {
                return MapUtilities.PathTileStatus.NotTraversable;
            }

            if (cell.unit != null)
            {
                // Without this, the start tile would fall under the ally rule and be left out of
                // the range.
                if (cell.unit == executor)//special case: always treat tile containing myself as traversable
                {
                    return MapUtilities.PathTileStatus.Traversable;
                }

                // Example: a tile holding an ally returns TraversableNoStopping, so
                // IsValidWalkLocation accepts it for pathing, but GetWalkRange leaves it out of
                // the range.
                if (cell.unit.faction == executor.faction)
                {
                    return MapUtilities.PathTileStatus.TraversableNoStopping;
                }
                else
                {
                    if (cell.unit.actor.health.isDead)
                    {
                        return MapUtilities.PathTileStatus.TraversableNoStopping;
                    }
                    else
                    {
                        return MapUtilities.PathTileStatus.NotTraversable;
                    }
                }
            }

            return MapUtilities.PathTileStatus.Traversable;
        }

        public bool IsValidWalkLocation(Map map, Vector2Int from, Vector2Int to)
        {
            // Only the destination tile matters; the from tile is ignored.
            return GetPathTileStatus(map, to) != MapUtilities.PathTileStatus.NotTraversable;
        }



        public override UnitActionInstance Create(CombatEncounterModel combatEncounterModel, List<UnitActionParameter> parameters)
        {
            UnitActionUtility.ValidateParameters(arguments, parameters);
            // The first parameter is taken as the target-radius target, matching the single
            // argument added in the constructor.
            return new UnitMoveActionInstance(this, executor, combatEncounterModel, parameters[0].targetRadius.target, IsValidWalkLocation);
        }
    }



    public class UnitMoveActionInstance : UnitActionInstance
    {
        private MapUtilities.GetIsTraversableDelegate IsTileTraversable;
        private Vector2Int startLocation;
        private Vector2Int targetLocation;

        /// <summary>
        /// One static list shared by every instance and handed to GetPath as its output on each
        /// Execute.
        /// </summary>
        private static List<Vector2Int> tilePath = new List<Vector2Int>();

        public UnitMoveActionInstance(UnitAction action, CombatUnit executor, CombatEncounterModel combatEncounterModel, Vector2Int moveLocation, MapUtilities.GetIsTraversableDelegate IsTileTraversable) : base(action, executor, combatEncounterModel)
        {
            this.IsTileTraversable = IsTileTraversable;
            // The start tile is captured here, so Undo returns the unit to where it stood when the
            // instance was built, not when Execute ran.
            startLocation = combatEncounterModel.map.GetCellContainingUnit(executor).location;
            targetLocation = moveLocation;
        }

        public override void Execute()
        {
            MapUtilities.GetPath(combatEncounterModel.map, startLocation, targetLocation, MapUtilities.TEMP_MAX_JUMP, IsTileTraversable, tilePath);

            // With no path, the instance finishes at once without moving the unit or using up its
            // movement.
            if (tilePath.Count == 0)
            {
                Debug.LogWarning($"Tried moving unit {executor} from {startLocation} to {targetLocation}, but no path was found");
                state.value = State.Finished;
                return;
            }

            List<Vector3> worldPath = new List<Vector3>();
            foreach (Vector2Int cell in tilePath)
            {
                // Each path tile becomes the centre of its world bounds, which the motor then
                // walks through in order.
                worldPath.Add(MapUtilities.GetCellWorldBounds(combatEncounterModel.map, cell).center);
            }

            executor.motor.Move(worldPath, OnMovementAnimationFinished);
            state.value = State.Executing;
        }

        private void OnMovementAnimationFinished()
        {
            // The map cell and the movement flag change only after the animation, so while the
            // unit walks the map still shows it on its start tile.
            combatEncounterModel.map.MoveUnitTo(executor, targetLocation);
            executor.hasMovement = false;
            state.value = State.Finished;
        }

        public override void Undo()
        {
            // The visual position jumps straight back without animation, then the map cell is
            // restored and the state goes back to None.
            executor.motor.MoveImmediate(startLocation);
            combatEncounterModel.map.MoveUnitTo(executor, startLocation);
            executor.hasMovement = true;
            state.value = State.None;
        }
    }
}
