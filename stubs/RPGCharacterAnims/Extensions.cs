// Stand-in for RPGCharacterAnims.Extensions (RPG Character Mecanim Animation Pack): Animator and Weapon helpers that set the controller's parameters and fire its trigger, written from the game's callers.
using RPGCharacterAnims.Lookups;
using UnityEngine;

namespace RPGCharacterAnims.Extensions
{
    /// <summary>
    /// Every action is the one "Trigger" trigger with TriggerNumber (and Action, Side ...) set
    /// first, so a clip started by "Trigger" while TriggerNumber has a given value plays.
    /// </summary>
    public static class AnimatorExtensions
    {
        public static void SetAnimatorTrigger(this Animator animator, AnimatorTrigger trigger)
        {
            animator.SetInteger(AnimationParameters.TriggerNumber, (int)trigger);
            animator.SetTrigger(AnimationParameters.Trigger);
        }

        public static void SetActionTrigger(this Animator animator, AnimatorTrigger trigger, int actionNumber)
        {
            animator.SetInteger(AnimationParameters.Action, actionNumber);
            animator.SetAnimatorTrigger(trigger);
        }

        public static void SetSide(this Animator animator, Side side)
        {
            animator.SetInteger(AnimationParameters.Side, (int)side);
        }

        public static void TriggerCast(this Animator animator, CastType castType)
        {
            animator.SetActionTrigger(AnimatorTrigger.CastTrigger, (int)castType);
        }

        public static void TriggerAttackCast(this Animator animator, AttackCastType castType)
        {
            animator.SetActionTrigger(AnimatorTrigger.AttackCastTrigger, (int)castType);
        }

        public static void TriggerGettingHit(this Animator animator, HitType hitType)
        {
            animator.SetActionTrigger(AnimatorTrigger.GetHitTrigger, (int)hitType);
        }

        public static void TriggerEmote(this Animator animator, EmoteType emote)
        {
            animator.SetActionTrigger(AnimatorTrigger.ActionTrigger, (int)emote);
        }

        public static void TriggerTalking(this Animator animator, TalkType talkType)
        {
            animator.SetInteger(AnimationParameters.Talking, (int)talkType);
        }

        /// <summary>
        /// Sets the stance and the weapons; weaponSwitch -2 leaves WeaponSwitch, a Relax hand leaves
        /// that hand, Side.Unchanged leaves Side.
        /// </summary>
        public static void SetWeapons(this Animator animator, AnimatorWeapon animatorWeapon, int weaponSwitch, Weapon leftWeapon, Weapon rightWeapon, Side weaponSide)
        {
            animator.SetInteger(AnimationParameters.Weapon, (int)animatorWeapon);
            if (weaponSwitch != -2)
            {
                animator.SetInteger(AnimationParameters.WeaponSwitch, weaponSwitch);
            }

            if (leftWeapon != Weapon.Relax)
            {
                animator.SetInteger(AnimationParameters.LeftWeapon, (int)leftWeapon);
            }

            if (rightWeapon != Weapon.Relax)
            {
                animator.SetInteger(AnimationParameters.RightWeapon, (int)rightWeapon);
            }

            if (weaponSide != Side.Unchanged)
            {
                animator.SetInteger(AnimationParameters.Side, (int)weaponSide);
            }
        }
    }

    public static class WeaponExtensions
    {
        /// <summary>Unarmed and two-handed map one to one; Relax to RELAX; one-handed to ARMED.</summary>
        public static AnimatorWeapon ToAnimatorWeapon(this Weapon weapon)
        {
            if (weapon == Weapon.Relax)
            {
                return AnimatorWeapon.RELAX;
            }

            if (weapon == Weapon.Unarmed || (weapon >= Weapon.TwoHandSword && weapon <= Weapon.TwoHandStaff))
            {
                return (AnimatorWeapon)(int)weapon;
            }

            return AnimatorWeapon.ARMED;
        }
    }
}
