using UnityEngine;

namespace SYVILIO.Combat {
    /// <summary>
    /// Loses the combat once no unit of faction "player" is left alive.
    /// </summary>
    [RequireComponent(typeof(CombatEncounterModel))]
    public class LoseAllUnitsLossCondition : IWinLossCondition {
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
        /// Runs on every unit death and rescans all units, so the order of deaths doesn't matter.
        /// </summary>
        private void OnUnitDied(Health health, Health.Change change) {
            bool anyHeroStillAlive = false;
            bool anyHero = false;
            foreach (var unitData in model.map.units) { // this is not fast, but it's fine for now
                // Faction is matched by the exact string "player".
                anyHero |= unitData.unit.faction == "player";
                if (unitData.unit.faction == "player" && !unitData.unit.actor.health.isDead) {
                    anyHeroStillAlive = true;
                    break;
                }
            }

            // With no player unit on the map yet (during placement) there is no one to lose.
            if (anyHero && !anyHeroStillAlive) {
                model.EndCombat(CombatOutcome.Lost);
            }
        }
    }
}
