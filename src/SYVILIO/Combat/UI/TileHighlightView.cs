/*
 * Mirrors the player input model's set of tile highlights on the map through pooled objects. The
 * list of shown highlights is the only state kept between redraws, and it is what lets each redraw
 * give the previous objects back to the pool.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Combat.UI
{
    /// <summary>
    /// Draws the input model's tile highlights with pooled TileHighlight objects on the cell
    /// centres. Every change redraws the whole set; a null set clears it.
    /// </summary>
    public class TileHighlightView : MonoBehaviour
    {
        [SerializeField] private CombatEncounterModel combatEncounterModel;
        [Tooltip("Needs a Poolable; the pooled copies are parented here, in the combat scene.")]
        [SerializeField] private TileHighlight tileHighlightPrefab;

        private List<TileHighlight> shownHighlights = new List<TileHighlight>();

        private void Start()
        {
            // Subscribes in Start, so the encounter model's playerInputModel must exist by then;
            // nothing is drawn until the first change is raised.
            combatEncounterModel.playerInputModel.OnTileHighlightsChanged += OnTileHighlightsChanged;
        }

        private void OnTileHighlightsChanged()
        {
            // Every shown highlight is freed first, so even a cell whose highlight stayed the same
            // gets a new pooled object.
            foreach (TileHighlight highlight in shownHighlights)
            {
                highlight.GetComponent<Poolable>().Free();
            }
            shownHighlights.Clear();

            HashSet<TileHighlightViewModel> tileHighlights = combatEncounterModel.playerInputModel.tileHighlights;
            if (tileHighlights == null)
            {
                return;
            }

            Map map = combatEncounterModel.map;
            foreach (TileHighlightViewModel tileHighlight in tileHighlights)
            {
                // The pooled copy comes out deactivated and parented under this view, so it is
                // placed and coloured before SetActive makes it visible.
                TileHighlight highlight = PoolManager.Instance.GetPool(tileHighlightPrefab.gameObject).GetDeactivatedObject(transform).GetComponent<TileHighlight>();
                highlight.transform.position = map.CellToWorldCenterLocation(tileHighlight.cellLocation);
                highlight.SetType(tileHighlight.highlightType);
                highlight.gameObject.SetActive(true);
                // Kept so the next change can free it.
                shownHighlights.Add(highlight);
            }
        }
    }
}
