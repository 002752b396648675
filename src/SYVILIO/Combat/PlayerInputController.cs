/*
 * Turns mouse input into combat commands through a stack of PlayerInputState objects, and only the
 * top state gets Update each frame. Initialize subscribes to the encounter model's active unit,
 * delayed action and combat state, then either starts combat or begins unit placement. Each frame
 * the mouse ray is projected onto the ground to set the world hover point and, when the top state
 * allows it, the hovered map cell. States drive the flow by calling the public push, pop and turn
 * methods here, which flush or stack states and ask the model to advance turns.
 */
using Quaritec.StateMachine;
using System.Collections.Generic;
using System.Linq;
using SYVILIO.Combat.Actions;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.Combat
{
    public class PlayerInputController : MonoBehaviour
    {
        [SerializeField]
        CombatEncounterModel combatEncounterModel = default;

        /// <summary>
        /// Read through the encounter model on every access, so it always follows the
        /// PlayerInputModel that model holds.
        /// </summary>
        PlayerInputModel playerInputModel => combatEncounterModel.playerInputModel;
        Camera mainCamera;

        /// <summary>
        /// The top of the stack is the active state; states also read Count to tell whether they
        /// are the only one.
        /// </summary>
        public StateStack<PlayerInputState> stateStack { get; private set; } = new StateStack<PlayerInputState>();
        Logger logger;

        private void OnValidate()
        {
            this.Autofill(ref combatEncounterModel, autofillInSelf: true);
        }

        private void Awake()
        {
            logger = new Logger(this);
            // Update reads mainCamera and the model, so the component stays disabled until
            // Initialize has set them up.
            enabled = false;
        }

        public void Initialize()
        {
            // Each call adds these handlers again and none are removed here, so calling Initialize
            // twice would run each handler twice.
            combatEncounterModel.activeUnit.OnValueChanged += OnActiveUnitChanged;
            combatEncounterModel.activeDelayedAction.OnValueChanged += OnDelayedActionChanged;
            combatEncounterModel.combatState.OnValueChanged += OnCombatStateChanged;

            var playerHasAssignedUnits = false;
            // Any map unit already in the "player" faction means the player's units were assigned
            // beforehand, so placement is skipped and combat starts at once.
            foreach (var unit in combatEncounterModel.map.units)
            {
                if (unit.unit.faction == "player")
                {
                    playerHasAssignedUnits = true;
                }
            }

            if (playerHasAssignedUnits)
            {
                BeginCombat();
            }
            else
            {
                PushUnitPlacementUnitSelectionState();
            }

            mainCamera = Camera.main;
            enabled = true;
        }

        void OnCombatStateChanged()
        {
            if (combatEncounterModel.combatState.value == CombatState.Finished)
            {
                // Once combat finishes every input state is dropped, so Update no longer passes
                // input to any state.
                stateStack.FlushAllStates();
            }
        }

        void OnActiveUnitChanged()
        {
            // Only the player's own units get an action selection state; turns of any other
            // allegiance push nothing here.
            if (combatEncounterModel.activeUnit.value != null)
            {
                var allegiance = combatEncounterModel.GetAllegiance(combatEncounterModel.activeUnit.value);

                if (allegiance == Allegiance.Self)
                {
                    BeginPlayerUnitTurn();
                }
            }
        }

        void OnDelayedActionChanged()
        {
            // A delayed action that becomes active is run through an execution state pushed over
            // the current state; a null value pushes nothing.
            if (combatEncounterModel.activeDelayedAction.value != null)
            {
                var state = new PlayerInputActionExecutionState(
                    this,
                    combatEncounterModel,
                    combatEncounterModel.activeDelayedAction.value.action);

                PushState(state);
            }
        }

        void Update()
        {
            var worldCameraRay = mainCamera.ScreenPointToRay(UnityEngine.Input.mousePosition);

            // Ground plane intersection algorithm
            // See https://stackoverflow.com/a/17990127
            float t = -Vector3.Dot(worldCameraRay.origin, Vector3.up) / Vector3.Dot(worldCameraRay.direction, Vector3.up);
            // Example: a ray starting at height 10 with a direction whose y is -0.5 gives t = 20,
            // and the point lands at height 0. This is the plane y = 0.
            var worldHover = worldCameraRay.origin + t * worldCameraRay.direction;
            playerInputModel.worldHover.value = worldHover;

            if (stateStack.Count > 0)
            {
                // Hover is written before the state's Update, so the state reads this frame's
                // cell; a state that disallows selection, an out-of-bounds cell and an empty stack
                // all give null.
                if (stateStack.Peek().allowCellSelection)
                {
                    var map = combatEncounterModel.map;
                    Vector2Int cell = map.WorldToCellLocation(worldHover);
                    if (map.IsInBounds(cell))
                    {
                        playerInputModel.hover.value = cell;
                    }
                    else
                    {
                        playerInputModel.hover.value = null;
                    }
                }
                else
                {
                    playerInputModel.hover.value = null;
                }

                stateStack.Peek().Update();
            }
            else
            {
                playerInputModel.hover.value = null;
            }
        }

        public void PushUnitPlacementUnitSelectionState()
        {
            if (logger.v1)
            {
                logger.LogVerbose($"Pushing unit selection for placement state");
            }

            var state = new PlayerInputUnitPlacementUnitSelectionState(this, combatEncounterModel);
            PushState(state);
        }

        public void PushUnitPlacementFacingState(CombatUnit placedUnit)
        {
            if (logger.v1)
            {
                logger.LogVerbose($"Pushing unit facing selection state because unit has just been placed");
            }

            // true marks the facing state as part of placement, so confirming it places another
            // unit or starts combat instead of ending a turn.
            var state = new PlayerInputFacingSelectionState(this, combatEncounterModel, placedUnit, true);
            PushState(state);
        }

        public void BeginCombat()
        {
            // Placement states are cleared before the model begins combat, so any state pushed
            // while the model begins combat sits on an empty stack.
            this.FlushAllStates();
            combatEncounterModel.BeginCombat();
        }

        public void BeginPlayerUnitTurn()
        {
            if (logger.v1)
            {
                logger.LogVerbose($"Pushing action selection state");
            }

            var state = new PlayerInputActionSelectionState(this, combatEncounterModel);
            PushState(state);
        }

        public void PushNonActionableUnitSelectedState(Vector2Int unitSelection)
        {
            if (logger.v1)
            {
                logger.LogVerbose($"Pushing unit selection state");
            }

            // The cell is kept by the state, which writes it to the model's unitSelection when it
            // is entered.
            var state = new PlayerInputNonActionableUnitSelectedState(this, combatEncounterModel, unitSelection);
            PushState(state);
        }

        public void PushUnitSelectionState()
        {
            if (logger.v1)
            {
                logger.LogVerbose($"Pushing unit selection state");
            }

            var state = new PlayerInputUnitSelectionState(this, combatEncounterModel);
            PushState(state);
        }

        public void GatherActionRequirements(UnitAction unitAction)
        {
            if (logger.v1)
            {
                logger.LogVerbose($"Pushing arg selection state for action {unitAction.ability.name}");
            }

            var state = new PlayerInputActionArgGatheringState(this, combatEncounterModel, unitAction);
            PushState(state);
        }

        public void StartExecutingAction(List<UnitActionParameter> parameters)
        {
            if (logger.v1)
            {
                logger.LogVerbose($"Pushing action execution state with {parameters.Count} parameters");
            }

            var state = new PlayerInputActionExecutionState(this, combatEncounterModel, parameters);
            PushState(state);
        }

        public void FinishExecutingAction()
        {
            // The whole stack is dropped before the next state is chosen, so the states that led
            // to this action cannot be popped back into.
            this.FlushAllStates();

            var activeUnit = combatEncounterModel.activeUnit.value;
            if (activeUnit != null)
            {
                // It was a player unit that that acted so someone's turn is not over. Push an action
                // selection state to let them act again, or with facing selection if their actions are
                // exhausted
                if (activeUnit.hasAttack || activeUnit.hasMovement)
                {
                    if (logger.v1)
                    {
                        logger.LogVerbose($"Pushing action selection state because unit still has actions");
                    }

                    var state = new PlayerInputActionSelectionState(this, combatEncounterModel);
                    PushState(state);
                }
                else
                {
                    if (logger.v1)
                    {
                        logger.LogVerbose($"Pushing unit facing selection state because unit has no actions left");
                    }

                    // false means confirming this facing ends the turn through CompleteTurn.
                    var state = new PlayerInputFacingSelectionState(this, combatEncounterModel, combatEncounterModel.activeUnit.value, false);
                    PushState(state);
                }
            }
            else
            {
                // With no active unit left, the model moves on to the next turn.
                combatEncounterModel.AdvanceTurn();
            }
        }

        public void CompleteTurn()
        {
            // States are cleared first, so none remain when the model hands the turn on.
            this.FlushAllStates();
            combatEncounterModel.AdvanceTurn();
        }

        /// <summary>
        /// BeginCombat, FinishExecutingAction and CompleteTurn all clear the stack through this
        /// wrapper, which adds a verbose log.
        /// </summary>
        void FlushAllStates()
        {
            if (logger.v1)
            {
                logger.LogVerbose($"Clearing all states");
            }

            stateStack.FlushAllStates();
        }

        /// <summary>
        /// Pushes rather than replaces the current state, so earlier states remain underneath
        /// for PopState.
        /// </summary>
        void PushState(PlayerInputState state)
        {
            if (logger.v2)
            {
                logger.LogVerbose($"State set to {state}");
            }

            stateStack.Push(state);
        }

        /// <summary>
        /// Both peeks check Count first, so logging never reads an empty stack.
        /// </summary>
        public void PopState()
        {
            if (stateStack.Count > 0 && logger.v1)
            {
                logger.LogVerbose($"State {stateStack.Peek()} popped from stack");
            }

            stateStack.PopState();

            if (stateStack.Count > 0 && logger.v1)
            {
                logger.LogVerbose($"Entered state {stateStack.Peek()}");
            }
        }
    }
}
