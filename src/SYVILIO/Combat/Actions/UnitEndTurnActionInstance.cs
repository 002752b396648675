/*
 * Ends a unit's turn as an undoable action by clearing its movement and attack flags, keeping
 * their earlier values so Undo can restore them.
 */
using UnityEngine;

namespace SYVILIO.Combat.Actions
{
    public class UnitEndTurnActionInstance : UnitActionInstance
    {
        private bool hadMovement;
        private bool hadAttack;

        public UnitEndTurnActionInstance(UnitAction action, CombatUnit executor, CombatEncounterModel combatEncounterModel) : base(action, executor, combatEncounterModel)
        {
        }

        public override void Execute()
        {
            // Captured before clearing, because the flags are overwritten below; Undo before
            // Execute would restore false for both.
            hadMovement = executor.hasMovement;
            hadAttack = executor.hasAttack;
            executor.hasMovement = false;
            executor.hasAttack = false;
            state.value = State.Finished;
        }

        public override void Undo()
        {
            executor.hasMovement = hadMovement;
            executor.hasAttack = hadAttack;
            // Resetting to None marks the action as not run.
            state.value = State.None;
        }
    }
}
