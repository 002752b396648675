/*
 * Grid helpers for a combat Map: the world-space bounds of a cell, checks for placing a unit or
 * finding one already on the map, and two breadth-first searches over each cell's four orthogonal
 * neighbours. GetTilesInRange floods out to a step limit and records every reached cell. GetPath
 * searches until it dequeues the target, then walks predecessor links back to the origin. Both
 * first wrap the caller's step delegate, so a missing cell or a height difference above
 * maxJumpHeight refuses a step before the caller's own rule runs. That wrapping reuses one static
 * object, so each search call replaces the jump limit and inner delegate for every delegate
 * produced earlier.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using Map = SYVILIO.Combat.Map;
using Cell = SYVILIO.Combat.Map.Cell;

namespace SYVILIO.Combat
{
    public static class MapUtilities
    {
        /// <summary>
        /// Passed as maxJumpHeight, this lets a step change height by at most 2: a step from height
        /// 1 to 3 passes, and a step from 1 to 4 is refused.
        /// </summary>
        public const int TEMP_MAX_JUMP = 2;
        /// <summary>
        /// The wrapper refuses a step only when the absolute height difference is greater than the
        /// limit, so int.MaxValue effectively turns the jump check off.
        /// </summary>
        public const int INF_MAX_JUMP = int.MaxValue;

        /// <summary>
        /// The point returned by CellToWorldLocation is offset by half a cell to find the centre,
        /// and cellSize.y is laid along world z with zero extent on y. For cellSize (1, 1) and a
        /// returned point (3, 0, 5), the bounds are centred at (3.5, 0, 5.5) with size (1, 0, 1).
        /// </summary>
        public static Bounds GetCellWorldBounds(this Map map, Vector2Int location)
        {
            Vector3 cornerLocation = map.CellToWorldLocation(location);
            
            return new Bounds(
                cornerLocation + new Vector3(map.cellSize.x, 0, map.cellSize.y) / 2,
                new Vector3(map.cellSize.x, 0, map.cellSize.y)
            );
        }
        
        public static bool AllTilesValid(Map map, Vector2Int from, Vector2Int to)
        {
            return true;
        }
        
        /// <summary>
        /// The bounds test comes before GetCell, so an off-map location is refused without a
        /// lookup. Initial placement also requires membership in validInitialUnitLocations. The
        /// cell must then exist, be traversable and hold no unit. isInitialPlacement defaults to
        /// true, so a caller outside initial placement must pass false to skip the start-location
        /// list.
        /// </summary>
        public static bool CanPlaceUnitAt(this Map map, Vector2Int location, bool isInitialPlacement = true)
        {
            if (!map.IsInBounds(location))
            {
                return false;
            }

            if (isInitialPlacement && !map.validInitialUnitLocations.Contains(location))
            {
                return false;
            }

            Cell cell = map.GetCell(location);
            return cell != null && cell.isTraversable && cell.unit == null;
        }
        
        /// <summary>
        /// Scans map.units in a linear pass and compares each entry's unit.metaUnit with the
        /// argument; an empty unit list gives false.
        /// </summary>
        public static bool IsMetaUnitOnMap(this Map map, Meta.Unit metaUnit)
        {
            foreach (Map.UnitData unit in map.units)
            {
                if (unit.unit.metaUnit == metaUnit)
                {
                    return true;
                }
            }
            return false;
        }
                    
        public static Dictionary<Vector2Int, TileInfo> defaultWalkInfo = new Dictionary<Vector2Int, TileInfo>();
        
        private class MaxJumpHeightTraversableWrapper
        {
            public GetIsTraversableDelegate original;
            public int maxJumpHeight;
            
            public bool IsTraversable(Map map, Vector2Int from, Vector2Int to)
            {
                // A missing cell at either end refuses the step before any height is read.
                var fromCell = map.GetCell(from);
                var toCell = map.GetCell(to); 
                if (fromCell == null || toCell == null)
                {
                    return false;
                }
                // The difference is absolute, so with maxJumpHeight 2 a step from height 1 to 4
                // and a step from 4 to 1 both give 3 and are both refused.
                var heightDelta = Mathf.Abs(fromCell.height - toCell.height);
                if (heightDelta > maxJumpHeight)
                {
                    return false;
                }

                return original(map, from, to);
            }
        }
        
        /// <summary>
        /// Every wrap call returns a delegate bound to this single instance and overwrites its
        /// fields, so the latest call's inner delegate and limit apply to all of those delegates.
        /// </summary>
        private static MaxJumpHeightTraversableWrapper _wrapper = new MaxJumpHeightTraversableWrapper();
        
        private static GetIsTraversableDelegate WrapIsValidLocationWithMaxJumpHeight(
            GetIsTraversableDelegate isValidLocation, 
            int maxJumpHeight
        )
        {
            _wrapper.original = isValidLocation;
            _wrapper.maxJumpHeight = maxJumpHeight;

            return _wrapper.IsTraversable;
        }

        /// <summary>
        /// Both ends of a step are passed so a rule can judge the move and not only the
        /// destination; GetTilesInRange checks the origin by passing it as both from and to.
        /// </summary>
        public delegate bool GetIsTraversableDelegate(Map map, Vector2Int from, Vector2Int to);

        /// <summary>
        /// Breadth-first flood fill out to at most `range` steps. walkInfo receives every reached
        /// cell with its step count and its predecessor, and the origin's predecessor is itself.
        /// A step off the map or up or down more than maxJumpHeight is never taken.
        /// </summary>
        public static void GetTilesInRange(
            Map map,
            Vector2Int origin,
            int range,
            int maxJumpHeight,
            GetIsTraversableDelegate IsValidLocation, 
            Dictionary<Vector2Int, TileInfo> walkInfo
        )
        {
            // The dictionary serves as both output and visited set, so any leftover entries would
            // stop those cells from being reached.
            walkInfo.Clear();
            IsValidLocation = WrapIsValidLocationWithMaxJumpHeight(IsValidLocation, maxJumpHeight);

            Queue<TileInfo> queue = new Queue<TileInfo>();
            // A zero-length step passes the height check, so the origin is refused only if its
            // cell is missing or the caller's rule says no; walkInfo is then left empty.
            if (!IsValidLocation(map, origin, origin)) return;
            
            TileInfo initialInfo = new TileInfo
            {
                cellLocation = origin,
                previous = origin,
                steps = 0
            };
            walkInfo.Add(origin, initialInfo);
            queue.Enqueue(initialInfo);

            while (queue.Count > 0)
            {
                TileInfo info = queue.Dequeue();
                // Cells at the limit are recorded but not expanded. Range 0 yields only the
                // origin, and range 2 from an open, flat origin yields 13 cells: 1 + 4 + 8.
                if (info.steps >= range)
                {
                    continue;
                }

                // Neighbours are tried right, left, down, up, and the first to reach a cell claims
                // it. That order decides which predecessor is kept between equally short routes,
                // and the FIFO queue makes the first step count recorded for a cell its fewest.
                Vector2Int rightLocation = info.cellLocation + Vector2Int.right;
                if (IsValidLocation(map, info.cellLocation, rightLocation) && !walkInfo.ContainsKey(rightLocation))
                {
                    TileInfo newInfo = new TileInfo
                    {
                        cellLocation = rightLocation,
                        previous = info.cellLocation,
                        steps = info.steps + 1
                    };
                    walkInfo.Add(rightLocation, newInfo);
                    queue.Enqueue(newInfo);
                }
                Vector2Int leftLocation = info.cellLocation + Vector2Int.left;
                if (IsValidLocation(map, info.cellLocation, leftLocation) && !walkInfo.ContainsKey(leftLocation))
                {
                    TileInfo newInfo = new TileInfo
                    {
                        cellLocation = leftLocation,
                        previous = info.cellLocation,
                        steps = info.steps + 1
                    };
                    walkInfo.Add(leftLocation, newInfo);
                    queue.Enqueue(newInfo);
                }
                Vector2Int downLocation = info.cellLocation + Vector2Int.down;
                if (IsValidLocation(map, info.cellLocation, downLocation) && !walkInfo.ContainsKey(downLocation))
                {
                    TileInfo newInfo = new TileInfo
                    {
                        cellLocation = downLocation,
                        previous = info.cellLocation,
                        steps = info.steps + 1
                    };
                    walkInfo.Add(downLocation, newInfo);
                    queue.Enqueue(newInfo);
                }
                Vector2Int upLocation = info.cellLocation + Vector2Int.up;
                if (IsValidLocation(map, info.cellLocation, upLocation) && !walkInfo.ContainsKey(upLocation))
                {
                    TileInfo newInfo = new TileInfo
                    {
                        cellLocation = upLocation,
                        previous = info.cellLocation,
                        steps = info.steps + 1
                    };
                    walkInfo.Add(upLocation, newInfo);
                    queue.Enqueue(newInfo);
                }
            }
        }
        
        public enum PathTileStatus
        {
            NotTraversable,
            TraversableNoStopping,
            Traversable,
        }

        /// <summary>
        /// Gets an optimal path (not complex pathfinding - i.e. the next tile in the path has to be adjacent to the previous tile)
        /// </summary>
        public static void GetPath(
            Map map,
            Vector2Int origin,
            Vector2Int target,
            int maxJumpHeight,
            GetIsTraversableDelegate IsTileTraversable,
            List<Vector2Int> output)
        {
            // Unlike GetTilesInRange, GetPath never tests the origin itself.
            IsTileTraversable = WrapIsValidLocationWithMaxJumpHeight(IsTileTraversable, maxJumpHeight);
            
            output.Clear();

            Queue<TileInfo> queue = new Queue<TileInfo>();
            Dictionary<Vector2Int, TileInfo> visited = new Dictionary<Vector2Int, TileInfo>();
            
            TileInfo initialTileInfo = new TileInfo
            {
                cellLocation = origin,
                previous = origin,
                steps = 0
            };
            visited.Add(origin, initialTileInfo);
            queue.Enqueue(initialTileInfo);

            while (queue.Count > 0)
            {
                TileInfo info = queue.Dequeue();
                // The target already got its shortest predecessor when it was enqueued. With no
                // step limit here, an unreachable target makes the search explore every reachable
                // cell before the queue empties.
                if (info.cellLocation == target)
                {
                    break;
                }

                Vector2Int rightLocation = info.cellLocation + Vector2Int.right;
                if (IsTileTraversable(map, info.cellLocation, rightLocation) && !visited.ContainsKey(rightLocation))
                {
                    TileInfo newTileInfo = new TileInfo
                    {
                        cellLocation = rightLocation,
                        previous = info.cellLocation,
                        steps = info.steps + 1
                    };
                    visited.Add(rightLocation, newTileInfo);
                    queue.Enqueue(newTileInfo);
                }

                Vector2Int leftLocation = info.cellLocation + Vector2Int.left;
                if (IsTileTraversable(map, info.cellLocation, leftLocation) && !visited.ContainsKey(leftLocation))
                {
                    TileInfo newTileInfo = new TileInfo
                    {
                        cellLocation = leftLocation,
                        previous = info.cellLocation,
                        steps = info.steps + 1
                    };
                    visited.Add(leftLocation, newTileInfo);
                    queue.Enqueue(newTileInfo);
                }

                Vector2Int downLocation = info.cellLocation + Vector2Int.down;
                if (IsTileTraversable(map, info.cellLocation, downLocation) && !visited.ContainsKey(downLocation))
                {
                    TileInfo newTileInfo = new TileInfo
                    {
                        cellLocation = downLocation,
                        previous = info.cellLocation,
                        steps = info.steps + 1
                    };
                    visited.Add(downLocation, newTileInfo);
                    queue.Enqueue(newTileInfo);
                }

                Vector2Int upLocation = info.cellLocation + Vector2Int.up;
                if (IsTileTraversable(map, info.cellLocation, upLocation) && !visited.ContainsKey(upLocation))
                {
                    TileInfo newTileInfo = new TileInfo
                    {
                        cellLocation = upLocation,
                        previous = info.cellLocation,
                        steps = info.steps + 1
                    };
                    visited.Add(upLocation, newTileInfo);
                    queue.Enqueue(newTileInfo);
                }
            }

            if (!visited.ContainsKey(target))
            {
                return;
            }

            // The path is built backwards by following previous links until a cell is its own
            // predecessor, which only the origin is. For origin (0,0) and target (2,0) on open
            // flat ground, this collects (2,0), (1,0), (0,0), and the reversal gives (0,0), (1,0),
            // (2,0); if origin equals target, the output is that one cell.
            output.Add(target);

            Vector2Int cellLocation = target;
            Vector2Int prev = visited[cellLocation].previous;
            // prevent infinite loop
            for (int i = 0; cellLocation != prev && i < 10000; i++)
            {
                output.Add(prev);

                cellLocation = prev;
                prev = visited[cellLocation].previous;
            }

            output.Reverse();
        }

        /// <summary>
        /// Records where a cell is, which cell it was reached from and its step count from the
        /// origin; being a struct, it is stored in the dictionaries by value.
        /// </summary>
        public struct TileInfo
        {
            public Vector2Int cellLocation;
            public Vector2Int previous;
            public int steps;
        }
    }
}
