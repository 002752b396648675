/*
 * Drives a humanoid character's Animator for combat through parameters and triggers from an
 * animation-pack lookup layer. Initialize wires up the health and animation-event handlers. Taking
 * damage picks a directional hit reaction, and the weapon, attack, cast and movement calls set the
 * matching parameters. Every frame, the animator's speed follows the unit's time multiplier. An
 * attack stores its hit callback until the animator raises a "Hit" event, which runs it once.
 */
using System;
using System.ComponentModel;
using Quaritec.Shared;
using Quaritec.Shared.AnimatorInfo;
using DG.Tweening;
using UnityEngine;
using RPGCharacterAnims.Extensions;
using RPGCharacterAnims.Lookups;
using SYVILIO.Meta;
using Weapon = RPGCharacterAnims.Lookups.Weapon;

namespace SYVILIO.Combat {
    public class HumanCombatAnimationController : MonoBehaviour, ICombatAnimationController {
        public Animator animator;

        public AnimationEventReceiver eventer;

        [AnimationParameter(nameof(animator), AnimatorControllerParameterType.Trigger)]
        public ParameterInfo deadTrigger;

        [AnimationParameter(nameof(animator), AnimatorControllerParameterType.Trigger)]
        public ParameterInfo reviveTrigger;

        private CombatUnit combatUnit;
        private Weapon? _currentWeapon;
        private Action _onHitCallback;

        private void OnValidate() {
            // Both references are filled only from this same GameObject. Initialize later replaces
            // combatUnit with the unit it is given.
            this.Autofill<Animator>(ref animator, true, AutofillMode.LookOnlyInSelf);
            this.Autofill<CombatUnit>(ref combatUnit, true, AutofillMode.LookOnlyInSelf);
        }

        /// <summary>
        /// Must run before the controller is used, because Update does nothing until combatUnit is
        /// set. Each call adds the handlers again, so calling it twice on one unit runs every
        /// handler twice.
        /// </summary>
        public void Initialize(CombatUnit combatUnit) {
            enabled = true;
            this.combatUnit = combatUnit;
            this.combatUnit.actor.health.OnAlive += OnAlive;
            this.combatUnit.actor.health.OnHealthChanged += OnHealthChanged;
            eventer.OnAnimationEvent += OnAnimationEvent;
        }

        private void Update() {
            if (animator.runtimeAnimatorController == null || combatUnit == null) {
                return;
            }

            // Because of the 0.01 floor, a multiplier of zero or below still gives the animator a
            // speed of 0.01.
            var timeMultiplier = Mathf.Max(combatUnit.actor.characterTime.multiplier, 0.01f);
            animator.speed = timeMultiplier;
        }

        private void OnDeath(Health health, Health.Change change) { }

        private void OnAlive(Health health, Health.Change change) {
            animator.SetTrigger(reviveTrigger.name);
        }

        private void OnHealthChanged(Health health, Health.Change change) {
            // diff points from the attacker to this unit, flattened to the XZ plane, and
            // dirToRight is that direction turned a quarter turn. Their dot products with the
            // facing show how the blow lines up with where the unit looks.
            var diff = Vector3.Normalize(transform.position - change.owner.transform.position);
            var dirFromAttacker = new Vector2(diff.x, diff.z);
            var dirToRight = new Vector2(-diff.z, diff.x);

            var infrontness = new Vector2(Vector2.Dot(dirFromAttacker, combatUnit.motor.facing),
                Vector2.Dot(dirToRight, combatUnit.motor.facing));

            // The larger axis of infrontness picks the kind of reaction and its sign picks the
            // side. Example: a unit at the origin facing (0,1), hit from z = 1, gives diff
            // (0,0,-1) and infrontness (-1,0), so the x branch yields Right1. An attacker at the
            // same spot normalizes to zero and falls through to Left1.
            HitType hitType = HitType.Forward2;
            if (Mathf.Abs(infrontness.y) > Mathf.Abs(infrontness.x)) {
                if (infrontness.y < 0) {
                    hitType = HitType.Forward2;
                }
                else {
                    hitType = HitType.Back1;
                }
            }
            else {
                if (infrontness.x < 0) {
                    hitType = HitType.Right1;
                }
                else {
                    hitType = HitType.Left1;
                }
            }

            animator.TriggerGettingHit(hitType);
            // The shake lasts half the hit pause, and the time pause starts on the next frame. A
            // killing blow waits the full pause before firing the death trigger.
            transform.DOShakePosition(CombatConstants.Instance.hitPauseTime / 2f, CombatConstants.Instance.hitShakeAmount, 100);
            this.OnNextFrame(() => {
                combatUnit.actor.characterTime.Pause(CombatConstants.Instance.hitPauseTime);
            });

            if (change.killingBlow) {
                this.ExecuteAfterTime(CombatConstants.Instance.hitPauseTime, () => {
                    animator.SetTrigger(deadTrigger.name);
                });
            }
        }

        /// <summary>
        /// Maps the game's weapon type onto the animation pack's weapons: Axe reuses the mace set,
        /// Fist and None both play unarmed, and any other value throws. Parameters are written only
        /// when the mapped weapon differs from the last one. _currentWeapon starts null, so the
        /// first call always writes.
        /// </summary>
        public void SetWeaponIndex(Meta.Weapon.Type weapon) {
            Weapon newWeapon;
            switch (weapon) {
                case Meta.Weapon.Type.Bow:
                    newWeapon = Weapon.TwoHandBow;
                    break;
                case Meta.Weapon.Type.Axe:
                    newWeapon = Weapon.RightMace;
                    break;
                case Meta.Weapon.Type.Sword:
                    newWeapon = Weapon.RightSword;
                    break;
                case Meta.Weapon.Type.Spear:
                    newWeapon = Weapon.TwoHandSpear;
                    break;
                case Meta.Weapon.Type.Fist:
                case Meta.Weapon.Type.None:
                    newWeapon = Weapon.Unarmed;
                    break;
                case Meta.Weapon.Type.Dagger:
                    newWeapon = Weapon.RightDagger;
                    break;
                default:
                    throw new InvalidEnumArgumentException();
            }

            if (_currentWeapon != newWeapon) {
                animator.SetInteger(AnimationParameters.Weapon, (int) newWeapon.ToAnimatorWeapon());
                animator.SetInteger(AnimationParameters.RightWeapon, (int) newWeapon);
                // Only the right hand is used, so the left weapon slot is cleared to 0 on every
                // switch.
                animator.SetInteger(AnimationParameters.LeftWeapon, 0);
                animator.SetAnimatorTrigger(AnimatorTrigger.InstantSwitchTrigger);
                _currentWeapon = newWeapon;
            }
        }

        public void SetCasting(SYVILIOCastingType castType) {
            animator.SetSide(Side.Dual);

            // AOE casts use the cast trigger, and every other cast type uses the attack-cast
            // trigger.
            if (castType == SYVILIOCastingType.AOE) {
                animator.TriggerCast(CastType.AOE1);
            }
            else {
                animator.TriggerAttackCast(AttackCastType.Cast1);
            }
        }

        public void ResetCasting() {
            animator.SetActionTrigger(AnimatorTrigger.CastEndTrigger, 0);
        }

        public void ExecuteBasicAttack(Action OnHit) {
            Side side = Side.Right;
            // The range test relies on the enum placing two-handed weapons between TwoHandSword
            // and TwoHandStaff. With no weapon set yet, both lifted comparisons are false, so the
            // side stays Right and the attack number is drawn for Relax.
            if (_currentWeapon >= Weapon.TwoHandSword && _currentWeapon <= Weapon.TwoHandStaff) {
                side = Side.Dual;
            }

            animator.SetSide(side);
            animator.SetActionTrigger(AnimatorTrigger.AttackTrigger, AnimationData.RandomAttackNumber(side, _currentWeapon ?? Weapon.Relax));
            // A second attack before the "Hit" event replaces the stored callback, so only the
            // newest one runs.
            _onHitCallback = OnHit;
        }

        private void OnAnimationEvent(string ev) {
            if (ev == "Hit") {
                _onHitCallback?.Invoke();
                _onHitCallback = null;
            }
        }

        /// <summary>
        /// The speed is doubled into Velocity Z. Root motion is off while moving, and SetIdle turns
        /// it back on.
        /// </summary>
        public void SetMoving(float speed) {
            animator.SetBool("Moving", true);
            animator.SetFloat("Velocity Z", speed * 2f);
            animator.applyRootMotion = false;
        }

        public void SetIdle() {
            animator.SetBool("Moving", false);
            animator.SetFloat("Velocity Z", 0f);
            animator.applyRootMotion = true;
        }
    }
}
