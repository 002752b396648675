/*
 * Holds the live state of one combat encounter: the map, whose turn it is, the pending delayed
 * actions, and the combat state and outcome, mostly exposed as Reactable values or events that
 * other code listens to. InitializeMap builds the map and has to run before BeginCombat, which
 * builds the turn order and starts the first turn. AdvanceTurn then moves on one turn at a time
 * until EndCombat records the outcome and sets the Finished state. When a unit dies, its delayed
 * actions are dropped. Units of the Enemy allegiance are played automatically: DebugEnemyTurn
 * executes one action, waits for it to reach Finished, and plans again until it calls AdvanceTurn.
 */
using System.Collections.Generic;
using SYVILIO.Combat.Actions;
using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.Events;

namespace SYVILIO.Combat
{
    public class CombatEncounterModel : MonoBehaviour
    {
        /// <summary>
        /// Created in Awake. Its v1 and v2 flags gate every verbose log below, so the interpolated
        /// strings are only built when that logging level is on.
        /// </summary>
        private Logger logger;

        [System.Serializable]
        private class FactionList
        {
            public List<string> list = new List<string>();
        }

        [System.Serializable]
        private class AllegianceToFactionMap : EnumMap<Allegiance, FactionList>
        {

        }

        [SerializeField]
        private AllegianceToFactionMap allegianceToFactionMap = new AllegianceToFactionMap();

        /// <summary>
        /// Serialized by reference, so each entry can hold any IWinLossCondition implementation.
        /// Each condition gets Initialize(this) every time SubscribeToUnits runs, which happens
        /// once from InitializeMap and again from BeginCombat.
        /// </summary>
        public List<WinLossConditionContainer> winLossConditions = new List<WinLossConditionContainer>();
        [System.Serializable]
        public struct WinLossConditionContainer
        {
            [SerializeReference]
            public IWinLossCondition condition;
        }
        /// <summary>
        /// Stays null until InitializeMap runs, so BeginCombat, AdvanceTurn and the enemy logic all
        /// need InitializeMap to have run first.
        /// </summary>
        public Map map { get; private set; }

        /// <summary>
        /// Holds the unit whose turn it is. It is null while a delayed action has the turn.
        /// </summary>
        public Reactable<CombatUnit> activeUnit { get; private set; } = new Reactable<CombatUnit>(null);

        /// <summary>
        /// Set only while the current turn belongs to a delayed action. StartCurrentTurn clears
        /// whichever of this and activeUnit does not apply.
        /// </summary>
        public Reactable<DelayedUnitActionInstance> activeDelayedAction { get; private set; } = new Reactable<DelayedUnitActionInstance>(null);

        public Reactable<CombatState> combatState { get; private set; } = new Reactable<CombatState>(CombatState.Uninitialized);

        public Reactable<CombatOutcome> combatOutcome { get; private set; } = new Reactable<CombatOutcome>(CombatOutcome.Undetermined);

        public TurnOrder turnOrder;

        /// <summary>
        /// An entry leaves this list when its action reaches Finished, when its executor dies, or
        /// when its turn is passed in AdvanceTurn.
        /// </summary>
        public List<DelayedUnitActionInstance> delayedActions { get; private set; } = new List<DelayedUnitActionInstance>();

        /// <summary>
        /// Raised once after an add, and once after each removal or batch of removals.
        /// </summary>
        public UnityAction OnDelayedActionsChanged;

        public PlayerInputModel playerInputModel { get; private set; } = new PlayerInputModel();

        /// <summary>
        /// Read through the session singleton on every access; this model holds no reference of its
        /// own.
        /// </summary>
        public PlayerData playerData => SYVILIO.Meta.GameSessionManager.Instance.playerData;

        /// <summary>
        /// Unity calls Reset in the editor when the component is added or reset. It seeds the
        /// "player" and "enemy" factions, which match the literal "player" that CombatInitializer
        /// checks.
        /// </summary>
        private void Reset()
        {
            allegianceToFactionMap.GetValue(Allegiance.Player).list.Add("player");
            allegianceToFactionMap.GetValue(Allegiance.Enemy).list.Add("enemy");
        }

        private void Awake()
        {
            logger = new Logger(this);

            turnOrder = new TurnOrder(this);
        }

        public void InitializeMap(Transform mapOrigin, IMapDataSource mapDataSource, List<CombatUnit> units)
        {
            // Units whose position lies outside the grid, or on a cell that is already occupied,
            // are skipped by Map.AddUnit and never become part of the encounter.
            map = new Map(mapOrigin, mapDataSource, units);
            combatState.value = CombatState.NotInCombat;
            SubscribeToUnits();
        }

        /// <summary>
        /// Subscribes to the deaths of the units on the map and initializes the win/loss
        /// conditions. Runs again once placement is over, so placed units count too; a unit
        /// already subscribed is unsubscribed first, so none is subscribed twice.
        /// </summary>
        private void SubscribeToUnits()
        {
            foreach (Map.UnitData unitData in map.units)
            {
                unitData.unit.actor.health.OnDeath -= OnUnitDied;
                unitData.unit.actor.health.OnDeath += OnUnitDied;
            }
            foreach (WinLossConditionContainer winLossConditionContainer in winLossConditions)
            {
                winLossConditionContainer.condition.Initialize(this);
            }
        }

        public void AddDelayedAction(DelayedUnitActionInstance delayedAction)
        {
            // The lambda captures this delayedAction, so the handler knows which list entry to
            // drop.
            delayedAction.action.state.OnValueChanged += () => OnDelayedActionStateChanged(delayedAction);
            delayedActions.Add(delayedAction);
            OnDelayedActionsChanged?.Invoke();
        }

        private void OnDelayedActionStateChanged(DelayedUnitActionInstance delayedAction)
        {
            // Other state changes are ignored; the entry is removed only once its action has
            // finished.
            if (delayedAction.action.state.value == UnitActionInstance.State.Finished)
            {
                delayedActions.Remove(delayedAction);
                OnDelayedActionsChanged?.Invoke();
            }
        }

        private void OnUnitDied(Health health, Health.Change change)
        {
            bool removedDelayedAction = false;
            // After RemoveAt, i-- makes the next pass check the same index. For example, with [A,
            // B, C] where A and B belong to the dead unit, A is removed at i=0, i drops to -1 and
            // comes back to 0, B is then checked and removed at 0, and C is kept.
            for (int i = 0; i < delayedActions.Count; i++)
            {
                if (delayedActions[i].action.executor.actor.health == health)
                {
                    delayedActions.RemoveAt(i);
                    i--;
                    removedDelayedAction = true;
                }
            }
            if (removedDelayedAction)
            {
                OnDelayedActionsChanged?.Invoke();
            }
        }

        public Allegiance GetAllegiance(CombatUnit unit)
        {
            // Allegiances are checked in the order Enum.GetValues returns them, and the first list
            // containing the faction wins. A faction listed under two allegiances therefore
            // resolves to the earlier one.
            foreach (Allegiance allegiance in System.Enum.GetValues(typeof(Allegiance)))
            {
                if (allegianceToFactionMap.GetValue(allegiance).list.Contains(unit.faction))
                {
                    return allegiance;
                }
            }
            // A faction found in no list gives Neutral. DebugEnemyTurn compares allegiances for
            // inequality, so it treats Neutral units as opponents of Enemy units.
            return Allegiance.Neutral;
        }

        /// <summary>
        /// The state must be InCombat before the turn order is built and the first turn starts.
        /// Subscribes again, once placement is over, so placed units count too.
        /// </summary>
        public void BeginCombat()
        {
            combatState.value = CombatState.InCombat;
            SubscribeToUnits();
            turnOrder.Initialize();
            turnOrder.AdvanceTurn(false); //Don't end the turn of whoever was last in the queue
            StartCurrentTurn();
        }

        public void EndCombat(CombatOutcome outcome)
        {
            // The outcome is set before the state, so listeners on combatState, such as
            // CombatInitializer, already read the final outcome.
            combatOutcome.value = outcome;
            combatState.value = CombatState.Finished;
        }

        public void AdvanceTurn()
        {
            // No turn starts once the combat is over, or the enemy routine runs on with no one to fight.
            if (combatState.value == CombatState.Finished)
            {
                return;
            }

            // A null activeUnit means the turn that is ending belonged to a delayed action, so
            // that action leaves the pending list here.
            if (activeUnit.value == null)
            {
                if (activeDelayedAction.value != null)
                {
                    delayedActions.Remove(activeDelayedAction.value);
                }
            }

            // Passing true ends the outgoing turn, unlike the first advance in BeginCombat.
            turnOrder.AdvanceTurn(true);
            StartCurrentTurn();
        }

        private void StartCurrentTurn()
        {
            turnOrder.SetUpCurrentForTurn();
            if (!turnOrder.current.TryGet(out TurnOrderable turnOrderable))
            {
                Debug.LogError($"No current turn orderable!");
                return;
            }
            if (turnOrderable.combatUnit != null)
            {
                // Cleared first, so a unit that gets two turns in a row still raises a change.
                activeUnit.value = null;
                activeUnit.value = turnOrderable.combatUnit;
                activeDelayedAction.value = null;
                // Only Enemy units are driven from here. For other allegiances nothing more
                // happens in this method, and the turn is left to whatever listens on activeUnit.
                if (GetAllegiance(activeUnit.value) == Allegiance.Enemy)
                {
                    if (logger.v1)
                    {
                        this.LogVerbose($"Executing turn for {activeUnit.value}");
                    }
                    DebugEnemyTurn();
                }
            }
            else if (turnOrderable.delayedAction != null)
            {
                // A delayed action's turn leaves activeUnit null, which is how AdvanceTurn knows
                // to remove the action afterwards.
                activeUnit.value = null;
                activeDelayedAction.value = turnOrderable.delayedAction;
            }
        }

        /// <summary>
        /// Reused across enemy turns. cachedMovePath is cleared at the start of each
        /// DebugEnemyTurn; cachedValidLocations is filled by the move action's range delegate.
        /// </summary>
        private List<Vector2Int> cachedMovePath = new List<Vector2Int>();
        private HashSet<Vector2Int> cachedValidLocations = new HashSet<Vector2Int>();

        /// <summary>
        /// Counts grid steps without diagonals, so (1,2) and (4,0) give 3 + 2 = 5.
        /// </summary>
        private int ManhattanDistance(Vector2Int a, Vector2Int b)
        {
            return Mathf.Abs(a.x - b.x) + Mathf.Abs(a.y - b.y);
        }

        /// <summary>
        /// Picks one action for the active enemy: a move while hasMovement is set, else an attack
        /// while hasAttack is set, else AdvanceTurn. Every executed action comes back here through
        /// DebugExecuteAction once it finishes, so the unit keeps planning with whatever those
        /// flags hold at that point.
        /// </summary>
        private void DebugEnemyTurn()
        {
            cachedMovePath.Clear();

            UnitAction endTurnAction = activeUnit.value.endTurnAction;
            Vector2Int currentLocation = map.GetCellContainingUnit(activeUnit.value).location;
            if (activeUnit.value.hasMovement)
            {
                if (logger.v1)
                {
                    this.LogVerbose($"{activeUnit} doing movement");
                }
                UnitMoveAction moveAction = activeUnit.value.moveAction as UnitMoveAction;
                // Fills cachedValidLocations with the cells the move's first argument can target
                // this turn. The path below is clipped to these cells.
                moveAction.arguments[0].targetRadius.GetRangeAroundUnit.Invoke(map, cachedValidLocations);

                // Try to find a location to move to that would put activeUnit next to an opposing unit
                Vector2Int? closestToActiveUnit = null;
                foreach (Map.UnitData unit in map.units)
                {
                    // Dead units and units of the mover's own allegiance are not goals.
                    if (unit.unit.actor.health.isDead || GetAllegiance(unit.unit) == GetAllegiance(activeUnit.value))
                    {
                        continue;
                    }
                    Vector2Int[] directions = { Vector2Int.left, Vector2Int.right, Vector2Int.up, Vector2Int.down };
                    foreach (Vector2Int direction in directions)
                    {
                        Vector2Int candidate = unit.location + direction;
                        if (moveAction.IsValidWalkLocation(map, candidate, candidate))
                        {
                            // A candidate replaces the current pick if there is no pick yet, if it
                            // is closer to the mover by Manhattan distance, or if its path tile
                            // status compares higher. For a mover at (0,0) with the pick at (3,0)
                            // (distance 3), a candidate at (1,1) (distance 2) replaces it.
                            if (!closestToActiveUnit.HasValue || (ManhattanDistance(candidate, currentLocation) < ManhattanDistance(closestToActiveUnit.Value, currentLocation))
                                || moveAction.GetPathTileStatus(map, candidate) > moveAction.GetPathTileStatus(map, closestToActiveUnit.Value))
                            {
                                if (logger.v1)
                                {
                                    this.LogVerbose($"Found tile neighboring unit {unit.unit.unitName}, setting move target to {candidate}");
                                }
                                closestToActiveUnit = candidate;
                            }
                        }
                    }
                }
                // No free cell next to any opponent: the unit runs its end-turn action instead of
                // moving.
                if (!closestToActiveUnit.HasValue)
                {
                    if (logger.v1)
                    {
                        this.LogVerbose($"Couldn't find any valid locations near enemies");
                    }
                    DebugExecuteAction(endTurnAction.Create(this));
                    return;
                }

                // Builds the walk path from the mover to the chosen cell, using the move action's
                // own walkability test so the path follows the same rules as the move.
                MapUtilities.GetPath(map, currentLocation, closestToActiveUnit.Value,
                    MapUtilities.TEMP_MAX_JUMP,
                    new MapUtilities.GetIsTraversableDelegate(moveAction.IsValidWalkLocation),
                    cachedMovePath);

                Vector2Int? closestValidMove = null;
                // Later entries overwrite earlier ones, so the kept cell is the last one in the
                // path list that also lies in move range.
                foreach (Vector2Int validMove in cachedMovePath)
                {
                    if (logger.v2)
                    {
                        this.LogVerbose2($"testing location {validMove} {cachedValidLocations.Contains(validMove)}");
                    }
                    if (cachedValidLocations.Contains(validMove))
                    {
                        closestValidMove = validMove;
                    }
                }
                if (!closestValidMove.HasValue)
                {
                    if (logger.v1)
                    {
                        this.LogVerbose($"Couldn't find any tile on path that was a valid move target");
                    }
                    // No path cell is in reach, so movement is switched off and planning reruns.
                    // That falls through to the attack branch or to ending the turn.
                    activeUnit.value.hasMovement = false;
                    DebugEnemyTurn();
                    return;
                }

                if (logger.v1)
                {
                    this.LogVerbose($"Moving to {closestValidMove.Value}");
                }
                // A single target-radius parameter, matching arguments[0] of the move action,
                // whose range was queried above.
                UnitActionInstance instance = moveAction.Create(this, new List<UnitActionParameter>
                {
                    new UnitActionParameter()
                    {
                        type = UnitActionArgument.Type.TargetRadius,
                        targetRadius = new UnitActionParameter.TargetRadius()
                        {
                            target = closestValidMove.Value,
                        },
                    }
                });

                DebugExecuteAction(instance);
            }
            else if (activeUnit.value.hasAttack)
            {
                if (logger.v1)
                {
                    this.LogVerbose($"{activeUnit} doing attack");
                }
                UnitAction attackAction = activeUnit.value.attackAction;
                HashSet<Vector2Int> validTargetLocations = new HashSet<Vector2Int>();
                // A fresh set is filled with the cells the attack's first argument can reach.
                attackAction.arguments[0].targetRadius.GetRangeAroundUnit.Invoke(map, validTargetLocations);

                // randomIndex is not read afterward; the target choice below does not depend on
                // it.
                int randomIndex = Random.Range(0, validTargetLocations.Count);
                Vector2Int? closestValidTarget = null;
                // Each occupied cell holding a unit of another allegiance overwrites the pick, so
                // the last one in the set's enumeration order is attacked, not the nearest one.
                foreach (Vector2Int validTarget in validTargetLocations)
                {
                    Map.Cell cell = map.GetCell(validTarget);
                    if (cell?.unit != null
                        && GetAllegiance(cell.unit) != GetAllegiance(activeUnit.value))
                    {
                        closestValidTarget = validTarget;
                    }
                }
                if (!closestValidTarget.HasValue)
                {
                    if (logger.v1)
                    {
                        this.LogVerbose($"No unit found in valid attack range");
                    }
                    DebugExecuteAction(endTurnAction.Create(this));
                    return;
                }

                if (logger.v1)
                {
                    this.LogVerbose($"Attacking {closestValidTarget.Value}");
                }
                UnitActionInstance instance = attackAction.Create(this, new List<UnitActionParameter>
                {
                    new UnitActionParameter()
                    {
                        type = UnitActionArgument.Type.TargetRadius,
                        targetRadius = new UnitActionParameter.TargetRadius()
                        {
                            target = closestValidTarget.Value,
                        },
                    }
                });

                DebugExecuteAction(instance);
            }
            else
            {
                if (logger.v1)
                {
                    this.LogVerbose($"Ending turn");
                }
                // With no move or attack left, the turn passes directly. If the next unit is also
                // an enemy, StartCurrentTurn re-enters DebugEnemyTurn.
                AdvanceTurn();
            }
        }

        /// <summary>
        /// The handler is subscribed before Execute, so a Finished state raised during Execute is
        /// still seen. The handler removes itself, so it runs at most once.
        /// </summary>
        private void DebugExecuteAction(UnitActionInstance actionInstance)
        {
            UnityAction action = null;
            // The delegate is declared before it is assigned, so the lambda can refer to itself
            // when it unsubscribes.
            action = () =>
            {
                if (actionInstance.state.value == UnitActionInstance.State.Finished)
                {
                    actionInstance.state.OnValueChanged -= action;
                    DebugEnemyTurn();
                }
            };
            actionInstance.state.OnValueChanged += action;
            actionInstance.Execute();
        }
    }

}
