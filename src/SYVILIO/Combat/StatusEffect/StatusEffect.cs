/*
 * Abstract base for effects bound to one Actor, with begin, per-tick update and end hooks, plus a
 * factory mapping each Type to its subclass.
 */
using UnityEngine;

namespace SYVILIO.Combat.StatusEffect
{
    public abstract class StatusEffect
    {
        public enum Type
        {
            Poison,
            Frostbite,
        }

        protected Actor actor;

        public abstract void OnStatusBegin();
        public abstract void OnUpdate(float deltaTime);
        public abstract void OnStatusEnd();

        public StatusEffect(Actor actor)
        {
            this.actor = actor;
        }

        /// <summary>
        /// Returns null for a Type value with no case, such as an out-of-range cast integer.
        /// </summary>
        public static StatusEffect Create(Type type, Actor actor) => type switch
        {
            Type.Poison => new PoisonStatusEffect(actor),
            Type.Frostbite => new FrostbiteStatusEffect(actor),
            _ => null,
        };
    }
}
