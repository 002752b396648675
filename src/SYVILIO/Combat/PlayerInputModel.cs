/*
 * Holds the player-input values that input states write and other code observes. Each value sits
 * in a Reactable so changes can be listened to, as UnitOutlineController does with unitSelection.
 * State starts at PlacingUnit, and the nullable values start null, meaning nothing is hovered,
 * selected or pending.
 */
using System.Collections.Generic;
using SYVILIO.Combat.Actions;
using SYVILIO.Combat.UI;
using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.Events;

namespace SYVILIO.Combat
{
    public class PlayerInputModel
    {
        public enum State
        {
            SelectingUnit,
            NonActionableUnitSelected,
            PlacingUnit,
            SelectingPlacedUnitFacing,
            SelectingAction,
            SelectingActionSubmenu,
            SelectingTargets,
            AwaitingActionExecution,
            SelectingFacing
        }
        /// <summary>
        /// Invoked by the placement state after it swaps tileHighlights, since replacing the set
        /// raises no event by itself.
        /// </summary>
        public UnityAction OnTileHighlightsChanged;

        public Reactable<Vector3> worldHover { get; private set; } = new Reactable<Vector3>(Vector3.zero);
        /// <summary>
        /// Null whenever the mouse is off the map or the top input state does not allow cell
        /// selection.
        /// </summary>
        public Reactable<Vector2Int?> hover { get; private set; } = new Reactable<Vector2Int?>(null);
        public Reactable<State> state { get; private set; } = new Reactable<State>(State.PlacingUnit);
        public Reactable<ActionSubmenuMode?> subMenu { get; private set; } = new Reactable<ActionSubmenuMode?>(null);

        public Reactable<Unit> unitToBePlaced { get; private set; } = new Reactable<Unit>(null);
        public Reactable<Vector2Int?> unitSelection { get; private set; } = new Reactable<Vector2Int?>(null);
        public Reactable<UnitAction> selectedAction { get; private set; } = new Reactable<UnitAction>(null);
        public Reactable<UnitActionInstance> executingActionInstance { get; private set; } = new Reactable<UnitActionInstance>(null);
        /// <summary>
        /// The placement state assigns its own set here and sets null when it is popped, so readers
        /// must allow null.
        /// </summary>
        public HashSet<TileHighlightViewModel> tileHighlights { get; set; } = new HashSet<TileHighlightViewModel>();
    }
}
