/*
 * Keeps combat units and delayed actions in a list sorted by how many time units each needs to
 * fill its ATB meter, with the entry whose turn it is at index 0. Initialize subscribes to unit
 * deaths and revivals and to delayed-action changes, and each of these rebuilds the list.
 * AdvanceTurn can first take the front entry off the list: a unit gets an empty meter and is
 * inserted again, while a delayed action is simply dropped. It then moves every meter forward by
 * the time the new front needs. OnTurnOrderChanged fires after every rebuild and after every
 * AdvanceTurn that found entries.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SYVILIO.Combat.Actions
{
    /// <summary>
    /// Determines the order in which combat units and delayed actions take their turns,
    /// based on how long each one needs to fill its ATB meter at its speed.
    /// </summary>
    public class TurnOrder
    {
        /// <summary>
        /// Null when the list is empty; other methods unwrap it with TryGet or Value.
        /// </summary>
        public TurnOrderable? current
        {
            get
            {
                if (order.Count > 0)
                {
                    return order[0];
                }
                else
                {
                    return null;
                }
            }
        }
        /// <summary>
        /// Sorted only at insertion time through InsertNewTurnOrderable, so entries added directly
        /// from outside are not put in order.
        /// </summary>
        public List<TurnOrderable> order = new List<TurnOrderable>();
        public CombatEncounterModel model;
        public UnityAction<TurnOrder> OnTurnOrderChanged;
        public Logger logger;

        public TurnOrder(CombatEncounterModel model)
        {
            this.model = model;
            // No events are subscribed here; the list stays empty until Initialize runs.
            logger = new Logger(model, "TurnOrder");
        }


        public void Initialize()
        {
            // Only the units on the map at this call get the death and revival handlers; a unit
            // placed later still joins the list at the next rebuild.
            foreach (Map.UnitData unitData in model.map.units)
            {
                unitData.unit.actor.health.OnDeath += OnUnitDied;
                unitData.unit.actor.health.OnAlive += OnUnitAlive;
            }

            model.OnDelayedActionsChanged += RebuildTurnOrder;
            // The first build inserts every living unit and every queued delayed action.
            RebuildTurnOrder();
        }

        private void OnUnitDied(Health health, Health.Change change)
        {
            // The event arguments are ignored; the rebuild removes the dead unit, and a revival
            // inserts the unit again at the spot its current meter earns.
            RebuildTurnOrder();
        }

        private void OnUnitAlive(Health health, Health.Change change)
        {
            RebuildTurnOrder();
        }

        /// <summary>
        /// Rebuilds the turn order based on the units and delayed unit actions that are in it.
        /// </summary>
        private void RebuildTurnOrder()
        {
            //remove any orderable that isn't supposed to be in the list anymore
            for (int i = 0; i < order.Count; i++)
            {
                // The index is stepped back after RemoveAt so that the entry shifted into slot i
                // is checked too.
                if (!TurnOrderableStillPresent(order[i]))
                {
                    TurnOrderable orderable = order[i];
                    order.RemoveAt(i);
                    i--;
                    logger.LogVerbose($"Removed turn orderable {orderable} from turn order at index {i}");
                }
            }

            //add any new combat units
            foreach (Map.UnitData unitData in model.map.units)
            {
                // Entries already in the list keep their place; a rebuild never sorts them again,
                // it only removes entries and inserts new ones.
                if (!Contains(unitData.unit))
                {
                    // Dead units are skipped here, which matches the removal rule in
                    // TurnOrderableStillPresent.
                    if (!unitData.unit.actor.health.isDead)
                    {
                        int insertPosition = InsertNewTurnOrderable(new TurnOrderable(unitData.unit));
                        logger.LogVerbose($"Inserted new unit {unitData.unit} into turn order at index {insertPosition}");
                    }
                }
            }

            //add new delayed actions
            foreach (DelayedUnitActionInstance delayedAction in model.delayedActions)
            {
                // Delayed actions are inserted whatever their meter value, as long as they are not
                // already listed.
                if (!Contains(delayedAction))
                {
                    int insertPosition = InsertNewTurnOrderable(new TurnOrderable(delayedAction));
                    logger.LogVerbose($"Inserted new delayed action {delayedAction} into turn order at index {insertPosition}");
                }
            }

            OnTurnOrderChanged?.Invoke(this);
        }

        private bool TurnOrderableStillPresent(TurnOrderable orderable)
        {
            // A unit stays listed only while it is alive and still among the map's units.
            if (orderable.combatUnit != null)
            {
                if (orderable.combatUnit.actor.health.isDead)
                {
                    return false;
                }

                foreach (Map.UnitData unitData in model.map.units)
                {
                    if (orderable.combatUnit == unitData.unit)
                    {
                        return true;
                    }
                }

                return false;
            }
            else
            {
                // The running delayed action stays until AdvanceTurn finishes it, or the unit after it loses its turn.
                return model.delayedActions.Contains(orderable.delayedAction) || model.activeDelayedAction.value == orderable.delayedAction;
            }
        }

        private bool Contains(CombatUnit unit)
        {
            // Linear scan that matches entries with ==; the Contains overload for delayed actions
            // works the same way.
            for (int i = 0; i < order.Count; i++)
            {
                if (order[i].combatUnit == unit)
                {
                    return true;
                }
            }

            return false;
        }

        private bool Contains(DelayedUnitActionInstance delayedAction)
        {
            for (int i = 0; i < order.Count; i++)
            {
                if (order[i].delayedAction == delayedAction)
                {
                    return true;
                }
            }

            return false;
        }

        private int InsertNewTurnOrderable(TurnOrderable newOrderable)
        {
            for (int i = 0; i < order.Count; i++)
            {
                logger.LogVerbose3($"Compare {newOrderable} ({newOrderable.GetTimeUnitsUntilActivation()}) to {order[i]} ({order[i].GetTimeUnitsUntilActivation()}): {newOrderable.CompareTo(order[i])}");
                // Only a strictly smaller result places the new entry, so on a full tie it goes
                // after the equal entries. Example: times [1, 2, 3] with a new entry at 2 that
                // ties the second one gives index 2, just before the 3.
                if (newOrderable.CompareTo(order[i]) < 0)
                {
                    order.Insert(i, newOrderable);
                    return i;
                }
            }

            order.Add(newOrderable);
            return order.Count - 1;
        }

        /// <summary>
        /// Optionally finishes the current orderable's turn, putting a CombatUnit back into the
        /// order by its time to activation, then advances all ATB meters by the time until the next orderable activates.
        /// </summary>
        /// <returns>Time units to pass for this turn advancement</returns>
        public float AdvanceTurn(bool finishCurrent = true)
        {
            // With an empty list nothing is finished or advanced, no event fires, and the call
            // returns 0.
            if (order.Count == 0)
            {
                Debug.LogError("No orderables in turn order!");
                return 0;
            }

            logger.LogVerbose("[TurnOrder.AdvanceTurn] Advancing turn");

            // With finishCurrent false the front entry keeps its place and only the meters move.
            if (finishCurrent)
            {
                FinishCurrentTurn();
            }
            // Time is advanced after the finish, so the delta is measured to whatever is now at
            // the front.
            float timeDelta = AdvanceAllAtb();

            OnTurnOrderChanged?.Invoke(this);
            return timeDelta;
        }

        private void FinishCurrentTurn()
        {
            if (!current.TryGet(out TurnOrderable orderable))
            {
                return;
            }

            logger.LogVerbose($"[TurnOrder.FinishCurrentTurn] Removing orderable at top of stack: {order[0]}");
            order.RemoveAt(0);
            logger.LogVerbose($"[TurnOrder.FinishCurrentTurn] New current: {current}");

            // Only units come back. Example: a unit at speed 50 starts from an empty meter and
            // needs (1 - 0) / (50 / 100) = 2 time units. A delayed action is not inserted again.
            if (orderable.combatUnit != null)
            {
                logger.LogVerbose2($"[TurnOrder.FinishCurrentTurn] Restting ATB for unit {orderable.combatUnit}");
                orderable.combatUnit.atbMeter = 0;

                InsertNewTurnOrderable(orderable);
            }
        }

        public float AdvanceAllAtb()
        {
            // Each entry's time to activation drops by exactly this delta, so their relative order
            // stays the same and the front entry ends on a full meter. Example: the front entry
            // has meter 0.5 at speed 100, so the delta is 0.5; another entry at meter 0.2 with
            // speed 50 moves to 0.45.
            float timeDelta = current.Value.GetTimeUnitsUntilActivation();
            foreach (TurnOrderable orderable in order)
            {
                // The struct copy made by foreach holds the same unit or action reference, so the
                // meter change reaches the real object.
                orderable.AdvanceAtb(timeDelta);
            }

            return timeDelta;
        }

        public void SetUpCurrentForTurn()
        {
            if (!current.TryGet(out TurnOrderable orderable))
            {
                return;
            }

            // A delayed action at the front needs no setup; only a unit gets its movement and
            // attack flags back.
            if (orderable.combatUnit != null)
            {
                logger.LogVerbose($"[TurnOrder.SetUpCurrentForTurn] Resetting combat unit has-flags {orderable.combatUnit}");
                orderable.combatUnit.hasMovement = true;
                orderable.combatUnit.hasAttack = true;
            }
        }
    }

    /// <summary>
    /// Holds a unit or a delayed action, depending on which constructor made it. It only holds
    /// references, so copies of it all act on the same meter. Two values are equal only when both
    /// fields match.
    /// </summary>
    public struct TurnOrderable : System.IComparable<TurnOrderable>, System.IEquatable<TurnOrderable>
    {
        public CombatUnit combatUnit;
        public DelayedUnitActionInstance delayedAction;

        /// <summary>
        /// At speed 100 a meter fills from 0 to 1 in one time unit; at speed 50 it takes two.
        /// </summary>
        public const float SPEED_PER_TIME_UNIT = 100;

        public TurnOrderable(CombatUnit combatUnit)
        {
            this.combatUnit = combatUnit;
            delayedAction = null;
        }

        public TurnOrderable(DelayedUnitActionInstance delayedAction)
        {
            combatUnit = null;
            this.delayedAction = delayedAction;
        }

        /// <summary>
        /// True when either a unit or a delayed action is set; the constructors set one of them.
        /// </summary>
        public bool IsValid()
        {
            return combatUnit != null
                || delayedAction != null;
        }

        public float GetTimeUnitsUntilActivation()
        {
            float atb;
            float speed;
            if (combatUnit != null)
            {
                atb = combatUnit.atbMeter;
                speed = combatUnit.stats.speed.GetValue(combatUnit.actor.upgradeHub);
            }
            else if (delayedAction != null)
            {
                atb = delayedAction.atbMeter;
                speed = delayedAction.speed;
            }
            else
            {
                // Entries with neither field set get the largest float, so they sort after every
                // valid entry.
                return float.MaxValue;
            }

            // Example: meter 0.5 at speed 50 gives (1 - 0.5) / 0.5 = 1 time unit. A speed of 0
            // makes the float division return infinity while the meter is below 1.
            return (1 - atb) / (speed / SPEED_PER_TIME_UNIT);
        }

        public void AdvanceAtb(float time)
        {
            if (combatUnit != null)
            {
                // The meter grows by time × speed / 100 and is not clamped.
                combatUnit.atbMeter += time * combatUnit.stats.speed.GetValue(combatUnit.actor.upgradeHub) / SPEED_PER_TIME_UNIT;
            }
            else if (delayedAction != null)
            {
                delayedAction.atbMeter += time * delayedAction.speed / SPEED_PER_TIME_UNIT;
            }
        }

        public CombatUnit? GetCombatUnit()
        {
            // For a delayed action this is the executor of its action, and null if the action or
            // its executor is missing.
            return combatUnit ?? delayedAction?.action?.executor;
        }

        /// <summary>
        /// Orders first by ATB value, then by unit speed, then by unit level, comparing
        /// the initiator of a delayed action rather than the action itself.
        /// </summary>
        public int CompareTo(TurnOrderable other)
        {
            // The first key is the time to activation, not the raw meter. Mathf.Approximately
            // counts nearly equal times as a tie, and the stat checks below then break that tie.
            float timeUnitsToActivationThis = GetTimeUnitsUntilActivation();
            float timeUnitsToActivationOther = other.GetTimeUnitsUntilActivation();

            if (!Mathf.Approximately(timeUnitsToActivationThis, timeUnitsToActivationOther))
            {
                return timeUnitsToActivationThis.CompareTo(timeUnitsToActivationOther);
            }

            // For a delayed action, its executor's speed and level are compared, not the action's
            // own speed.
            CombatUnit? thisCombatUnit = GetCombatUnit();
            CombatUnit? otherCombatUnit = other.GetCombatUnit();

            //Order nonexistent units last
            if (thisCombatUnit == null || otherCombatUnit == null)
            {
                if (thisCombatUnit == null && otherCombatUnit == null)
                {
                    return 0;
                }
                else if (thisCombatUnit == null)
                {
                    return 1;
                }
                else
                {
                    return -1;
                }
            }

            // The faster unit sorts first; equal speeds go on to the level.
            float thisSpeed = thisCombatUnit.stats.speed.GetValue(thisCombatUnit.actor.upgradeHub);
            float otherSpeed = otherCombatUnit.stats.speed.GetValue(otherCombatUnit.actor.upgradeHub);
            if (thisSpeed != otherSpeed)
            {
                return otherSpeed.CompareTo(thisSpeed);
            }

            if (thisCombatUnit.stats.level != otherCombatUnit.stats.level)
            {
                // The lower level sorts first: at equal time and speed, a level 3 unit goes before
                // a level 5 unit.
                return thisCombatUnit.stats.level.CompareTo(otherCombatUnit.stats.level);
            }

            return 0;
        }

        public bool Equals(TurnOrderable other)
        {
            return combatUnit == other.combatUnit && delayedAction == other.delayedAction;
        }

        public override string ToString()
        {
            if (combatUnit != null)
            {
                return "TurnOrderable CombatUnit " + combatUnit.name;
            }
            else if (delayedAction != null)
            {
                return $"TurnOrderable DelayedAction {delayedAction.action}";
            }
            else
            {
                return $"TurnOrderable invalid";
            }
        }
    }
}
