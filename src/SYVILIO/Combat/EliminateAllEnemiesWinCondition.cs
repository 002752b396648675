using UnityEngine;

namespace SYVILIO.Combat {
    /// <summary>
    /// Wins the combat once no unit of faction "enemy" is left alive.
    /// </summary>
    [RequireComponent(typeof(CombatEncounterModel))]
    public class EliminateAllEnemiesWinCondition : IWinLossCondition {
        private CombatEncounterModel model;
        public void Initialize(CombatEncounterModel model) {
            this.model = model;
            // Runs again once placement is over; unsubscribing first keeps each unit subscribed once.
            foreach (var unitData in model.map.units) {
                unitData.unit.actor.health.OnDeath -= OnUnitDied;
                unitData.unit.actor.health.OnDeath += OnUnitDied;
            }
        }

        /// <summary>
        /// Runs on every unit death, friend or foe, and rescans all units each time.
        /// </summary>
        private void OnUnitDied(Health health, Health.Change change) {
            bool anyEnemyStillAlive = false;
            foreach (var unitData in model.map.units) { // this is not fast, but it's fine for now
                // Faction is matched by the exact string "enemy".
                if (unitData.unit.faction == "enemy" && !unitData.unit.actor.health.isDead) {
                    anyEnemyStillAlive = true;
                    break;
                }
            }

            if (!anyEnemyStillAlive) {
                model.EndCombat(CombatOutcome.Won);
            }
        }
    }
}
