/*
 * Lays out one display per unit from the view model in rows of unitsPerRow. It reuses rows already
 * under rowContainer and instantiates rowPrefab for missing ones, then hides the display slots
 * left over in the last rows. Each slot must already be a child of a row and carry a
 * PartyConfigurationUnit. That component is initialized with its unit index and recorded so
 * GetUnitDisplay can look it up by position.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationOverviewGrid : MonoBehaviour
    {
        [SerializeField]
        private GameObject rowPrefab;
        [SerializeField]
        private Transform rowContainer;

        [SerializeField]
        private int _unitsPerRow = 4;
        public int unitsPerRow => _unitsPerRow;

        [SerializeField]
        private Vector3 _columnInterval = new Vector3(2, 0, -2);
        [SerializeField]
        private Vector3 _rowInterval = new Vector3(-2, 0, -2);

        public Vector3 rowInterval => _rowInterval;
        public Vector3 columnInterval => _columnInterval;

        private List<PartyConfigurationUnit> unitDisplays = new List<PartyConfigurationUnit>();

        private PartyConfigurationViewModel viewModel;

        public void InitializeUnits(PartyConfigurationViewModel viewModel)
        {
            this.viewModel = viewModel;
            for (int unitIndex = 0; unitIndex < viewModel.unitQuerier.unitCount; unitIndex++)
            {
                // With 4 units per row, unit 9 goes to row 2, slot 1.
                var rowIndex = unitIndex / unitsPerRow;
                var indexInRow = unitIndex % unitsPerRow;

                Transform row;
                // Rows are visited in ascending order, so a new row is appended exactly where
                // GetChild(rowIndex) will find it later. Only new rows are positioned; existing
                // rows keep the position they already have.
                if(rowIndex >= rowContainer.childCount)
                {
                    var rowGO = Instantiate(rowPrefab, rowContainer);
                    // Row 2 with the default rowInterval of (-2, 0, -2) sits at (-4, 0, -4)
                    // relative to rowContainer.
                    rowGO.transform.localPosition = rowInterval * rowIndex;
                    row = rowGO.transform;
                }
                else
                {
                    row = rowContainer.GetChild(rowIndex);
                }
                row.name = $"Row {rowIndex}";

                // A row with too few slots, or a slot without the component, is logged and that
                // unit is left out of unitDisplays.
                if (row.childCount <= indexInRow)
                {
                    Debug.LogError($"Party configuration overview rows must have {unitsPerRow} children, but the prefab has {row.childCount}");
                    continue;
                }

                var unitTransform = row.GetChild(indexInRow);
                var unitDisplay = unitTransform.GetComponent<PartyConfigurationUnit>();
                if(unitDisplay == null)
                {
                    Debug.LogError($"All children of party configuration overview rows must have the {nameof(PartyConfigurationUnit)} component, but {unitTransform} doesn't");
                    continue;
                }

                unitDisplay.Initialize(viewModel, unitIndex);
                unitDisplays.Add(unitDisplay);
            }

            // Hides every slot from the first unused index to the end of the existing rows: 6
            // units in 2 rows of 4 hide slots 2 and 3 of row 1.
            for(int unitIndex = viewModel.unitQuerier.unitCount; unitIndex < rowContainer.childCount * unitsPerRow; unitIndex++)
            {
                var rowIndex = unitIndex / unitsPerRow;
                var indexInRow = unitIndex % unitsPerRow;

                rowContainer.GetChild(rowIndex).GetChild(indexInRow).gameObject.SetActive(false);
            }
        }

        public int GetTotalUnits()
        {
            return unitDisplays.Count;
        }

        public PartyConfigurationUnit GetUnitDisplay(int unitIndex)
        {
            // Returns null for an index outside the recorded displays.
            if(unitIndex < 0 || unitIndex >= unitDisplays.Count)
            {
                return null;
            }

            return unitDisplays[unitIndex];
        }
    }
}
