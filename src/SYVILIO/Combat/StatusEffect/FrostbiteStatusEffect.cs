/*
 * While the status is active, the actor's character time multiplier is scaled by 0.7. When it
 * ends, the same factor is divided back out. Nothing happens on each update.
 */
using SYVILIO;
using SYVILIO.Combat.StatusEffect;
using UnityEngine;

namespace SYVILIO.Combat.StatusEffect
{
    public class FrostbiteStatusEffect : StatusEffect
    {
        public FrostbiteStatusEffect(Actor actor) : base(actor)
        {

        }

        public override void OnStatusBegin()
        {
            actor.characterTime.characterTimeMultiplier.MultiplyMultiplier(0.7f);
        }

        public override void OnStatusEnd()
        {
            actor.characterTime.characterTimeMultiplier.UnmultiplyMultiplier(0.7f);
        }

        public override void OnUpdate(float deltaTime)
        {

        }
    }
}
