/*
 * Adds up the scaled time it is given and deals poison damage to the actor, with the actor itself
 * as the source, each time a full damage interval has passed. The timer restarts when the status
 * begins.
 */
using SYVILIO;
using SYVILIO.Combat.StatusEffect;
using UnityEngine;

namespace SYVILIO.Combat.StatusEffect
{
    public class PoisonStatusEffect : StatusEffect
    {
        private float timer = 0;

        public PoisonStatusEffect(Actor actor) : base(actor)
        {

        }

        public override void OnStatusBegin()
        {
            timer = 0;
        }

        public override void OnStatusEnd()
        {

        }

        public override void OnUpdate(float deltaTime)
        {
            timer += deltaTime;
            if (timer >= CombatConstants.poisonDamageInterval)
            {
                // Subtracting instead of resetting keeps the leftover time. Each call deals at
                // most one hit, even if deltaTime spans several intervals.
                timer -= CombatConstants.poisonDamageInterval;
                actor.health.DealDamage(CombatConstants.poisonDamage, actor, actor.gameObject, Health.DamageType.Poison);
            }
        }
    }
}
