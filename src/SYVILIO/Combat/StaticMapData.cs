/*
 * Serves map data through IMapDataSource from lists edited in the Unity inspector, storing cells
 * as a list of columns indexed [x][y]. Each per-cell query returns a fixed fallback for a location
 * outside the lists: not traversable, not a start location, height 0.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Combat
{
    /// <summary>
    /// Used for easy / quick testing of setting up a map from serialized data
    /// </summary>
	public class StaticMapData : MonoBehaviour, IMapDataSource
	{
        [SerializeField] private List<CellList> cells = new List<CellList>();
        [SerializeField] int _maximumPlayerUnits = 4;
        /// <summary>
        /// The reported size is a separate field and is not derived from the cell lists, so the two
        /// can disagree; a cell inside the size but outside the lists reads as the fallback.
        /// </summary>
        [SerializeField] private Vector2Int size = new Vector2Int(10, 10);
        [SerializeField] private Vector2 cellSize = new Vector2(1, 1);

        Vector2Int IMapDataSource.size => size;
        Vector2 IMapDataSource.cellSize => cellSize;
        int IMapDataSource.maximumPlayerUnitsAllowed => _maximumPlayerUnits;

        bool IMapDataSource.IsCellTraversable(Vector2Int cellLocation)
        {
            // x is tested before cells[x] is indexed, and the short-circuit means each column's
            // own length bounds y, so columns may differ in length.
            if (cellLocation.x < 0 || cellLocation.x >= cells.Count || 
                cellLocation.y < 0 || cellLocation.y >= cells[cellLocation.x].cells.Count)
            {
                return false;
            }
            return cells[cellLocation.x].cells[cellLocation.y].isTraversable;
        }

        bool IMapDataSource.CanPlaceInitialUnitOnCell(Vector2Int cellLocation)
        {
            if (cellLocation.x < 0 || cellLocation.x >= cells.Count || 
                cellLocation.y < 0 || cellLocation.y >= cells[cellLocation.x].cells.Count)
            {
                return false;
            }
            return cells[cellLocation.x].cells[cellLocation.y].allowPlayerStart;
        }

        int IMapDataSource.HeightAtCell(Vector2Int cellLocation)
        {
            if (cellLocation.x < 0 || cellLocation.x >= cells.Count || 
                cellLocation.y < 0 || cellLocation.y >= cells[cellLocation.x].cells.Count)
            {
                return 0;
            }
            return cells[cellLocation.x].cells[cellLocation.y].height;
        }
        
        [Serializable]
        public class Cell
        {
            public bool allowPlayerStart;
            /// <summary>
            /// A new cell is walkable, at height 0 and not a start location until edited.
            /// </summary>
            public bool isTraversable = true;
            public int height = 0;
        }

        [Serializable]
        public class CellList
        {
            public List<Cell> cells = new List<Cell>();
        }
	}
}
