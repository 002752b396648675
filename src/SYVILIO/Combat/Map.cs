/*
 * Holds a grid of cells built from an IMapDataSource and tracks which CombatUnit stands on which
 * cell. That link is kept in two places, each cell's unit field and the _units dictionary, and
 * AddUnit, RemoveUnit and MoveUnitTo update both. Cell coordinates are converted to and from world
 * space through the map's transform: cell x and y lie on the local x and z axes, and a cell's
 * height is used as local y.
 */
using System;
using System.Collections.Generic;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Events;

namespace SYVILIO.Combat
{
    public class Map
    {
        public const float HEIGHT_TO_WORLD = 0.5f;

        private Transform transform;

        public Vector2Int size { get; private set; }
        public Vector2 cellSize { get; private set; }
        public int maximumPlayerUnitsAllowed { get; private set; }

        /// <summary>
        /// Indexed [x][y]: one inner list per column, built in the constructor.
        /// </summary>
        private List<List<Cell>> cells = new List<List<Cell>>();

        /// <summary>
        /// Filled in the constructor from CanPlaceInitialUnitOnCell.
        /// </summary>
        public HashSet<Vector2Int> validInitialUnitLocations { get; private set; } = new HashSet<Vector2Int>();

        public class Cell
        {
            public Vector2Int location = Vector2Int.zero;
            public bool isTraversable = true;
            public int height;
            public CombatUnit unit;
            /// <summary>
            /// Raised by MoveUnitTo for both the vacated and the destination cell.
            /// </summary>
            public UnityAction<Cell> OnCellChanged;
        }

        public class UnitData
        {
            public CombatUnit unit;
            public Vector2Int location = Vector2Int.zero;
            public UnityAction<CombatUnit> OnUnitChanged;
        }

        /// <summary>
        /// A live view of the dictionary's values. Calling AddUnit or RemoveUnit while enumerating
        /// it makes the enumeration throw.
        /// </summary>
        public IReadOnlyCollection<UnitData> units => _units.Values;

        private Dictionary<CombatUnit, UnitData> _units = new Dictionary<CombatUnit, UnitData>();

        public Map(Transform mapTransform, IMapDataSource mapDataSource, List<CombatUnit> units)
        {
            transform = mapTransform;

            for (int x = 0; x < mapDataSource.size.x; x++)
            {
                List<Cell> column = new List<Cell>();
                for (int y = 0; y < mapDataSource.size.y; y++)
                {
                    Cell cell = new Cell();
                    cell.location = new Vector2Int(x, y);
                    // Traversability, height and initial placement are read from the data source
                    // once per cell; later changes to the source are not seen.
                    cell.isTraversable = mapDataSource.IsCellTraversable(cell.location);
                    cell.height = mapDataSource.HeightAtCell(cell.location);
                    column.Add(cell);
                    if (mapDataSource.CanPlaceInitialUnitOnCell(cell.location))
                    {
                        validInitialUnitLocations.Add(cell.location);
                    }
                }
                cells.Add(column);
            }

            size = mapDataSource.size;
            cellSize = mapDataSource.cellSize;
            maximumPlayerUnitsAllowed = mapDataSource.maximumPlayerUnitsAllowed;

            foreach (CombatUnit unit in units)
            {
                AddUnit(unit);
            }
        }

        public void AddUnit(CombatUnit unit)
        {
            // The unit's current world position decides its cell.
            Vector2Int cellLocation = WorldToCellLocation(unit.transform.position);
            Cell cell = GetCell(cellLocation);
            if (cell == null)
            {
                Debug.LogWarning($"Unit {unit} out of bounds");
                return;
            }
            // This check also rejects a second add of the same unit at an unchanged position
            // before Dictionary.Add is reached.
            if (cell.unit != null)
            {
                Debug.LogWarning($"Trying to add unit {unit} to already occupied cell at {cell}");
                return;
            }
            cell.unit = unit;
            _units.Add(unit, new UnitData()
            {
                unit = unit,
                location = cellLocation
            });
        }

        public void RemoveUnit(CombatUnit unit)
        {
            if (!_units.TryGetValue(unit, out UnitData unitData))
            {
                Debug.LogWarning($"Trying to remove unit {unit} but unit is not in map");
                return;
            }
            // RemoveUnit raises no cell or unit events.
            Cell cell = GetCell(unitData.location);
            cell.unit = null;
            _units.Remove(unit);
        }

        public Cell GetCellContainingUnit(CombatUnit unit)
        {
            if (!_units.TryGetValue(unit, out UnitData unitData))
            {
                Debug.LogWarning($"Tried to retrieve map info for {unit} but it isn't in the map");
                return null;
            }
            return GetCell(unitData.location);
        }

        public void MoveUnitTo(CombatUnit unit, Vector2Int location)
        {
            if (!_units.TryGetValue(unit, out UnitData unitData))
            {
                Debug.LogWarning($"Tried to move unit {unit} but it isn't in the map");
                return;
            }
            Cell currentCellData = GetCell(unitData.location);
            Cell targetCellData = GetCell(location);
            if (targetCellData.unit != null)
            {
                Debug.LogWarning($"Tried to move unit {unit} but the destination cell {location} is occupied");
                return;
            }
            // Both structures are updated before any event fires, so handlers already see the new
            // positions. The unit's event comes first, then the vacated cell's, then the
            // destination's.
            currentCellData.unit = null;
            targetCellData.unit = unit;
            unitData.location = location;
            unitData.OnUnitChanged?.Invoke(unit);
            currentCellData.OnCellChanged?.Invoke(currentCellData);
            targetCellData.OnCellChanged?.Invoke(targetCellData);
        }

        public Cell GetCell(Vector2Int? cellLocation)
        {
            // A null location gives a null cell.
            return cellLocation != null ? GetCell(cellLocation.Value) : null;
        }

        public Cell GetCell(Vector2Int cellLocation)
        {
            // Out-of-range locations give null instead of throwing.
            if (!IsInBounds(cellLocation)) { return null; }
            return cells[cellLocation.x][cellLocation.y];
        }

        public Vector3 CellToWorldLocation(Vector2Int cellLocation)
        {
            // With cellSize (2,1), cell (3,4) maps to the local point (6, height, 4), the cell's
            // corner. An out-of-bounds cell uses height 0.
            Vector2 location2D = cellLocation * cellSize;
            Cell cell = GetCell(cellLocation);
            return transform.TransformPoint(new Vector3(location2D.x, cell?.height ?? 0, location2D.y));
        }

        public Vector3 CellToWorldCenterLocation(Vector2Int cellLocation)
        {
            // Adds half a cell before scaling: with cellSize (1,1), cell (2,3) maps to the local
            // point (2.5, height, 3.5).
            float2 location2D = (Util.ToInt2(cellLocation) + new float2(0.5f, 0.5f)) * cellSize;
            Cell cell = GetCell(cellLocation);
            return transform.TransformPoint(new Vector3(location2D.x, cell?.height ?? 0, location2D.y));
        }

        public Vector2Int WorldToCellLocation(Vector3 worldLocation)
        {
            // Flooring sends negative positions to negative cells: with cellSize (1,1), local
            // (2.4, y, -0.3) gives (2, -1), which is out of bounds.
            Vector3 localLocation = transform.InverseTransformPoint(worldLocation);
            return new Vector2Int(
                Mathf.FloorToInt(localLocation.x / cellSize.x),
                Mathf.FloorToInt(localLocation.z / cellSize.y));
        }

        public bool IsInBounds(Vector2Int cellLocation)
        {
            // The bounds come from the built lists, which the constructor sized from
            // mapDataSource.size.
            return !(cellLocation.x < 0 || cellLocation.x >= cells.Count ||
                cellLocation.y < 0 || cellLocation.y >= cells[cellLocation.x].Count);
        }
    }
}
