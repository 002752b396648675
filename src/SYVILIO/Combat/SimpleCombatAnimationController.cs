/*
 * Drives combat animation by jumping straight to named Animator states instead of setting
 * parameters. It offers the same calls as the humanoid controller. Damage plays the hit state with
 * a shake and a short time pause, and a killing blow then plays the dead state. An attack holds
 * its hit callback until a "Hit" animation event runs it once.
 */
using System;
using Quaritec.Shared;
using Quaritec.Shared.AnimatorInfo;
using DG.Tweening;
using UnityEngine;

namespace SYVILIO.Combat {
    public class SimpleCombatAnimationController : MonoBehaviour, ICombatAnimationController {
        public Animator animator;

        [AnimationState(nameof(animator))]
        public StateInfo moveState;

        [AnimationState(nameof(animator))]
        public StateInfo idleState;

        [AnimationState(nameof(animator))]
        public StateInfo attackState;

        [AnimationState(nameof(animator))]
        public StateInfo hitState;

        [AnimationState(nameof(animator))]
        public StateInfo deadState;
        
        [AnimationState(nameof(animator))]
        public StateInfo reviveState;
        
        [AnimationState(nameof(animator))]
        public StateInfo castingState;

        public AnimationEventReceiver eventer;


        private CombatUnit combatUnit;
        private Action _onHitCallback;

        private void OnValidate() {
            this.Autofill<Animator>(ref animator, true, AutofillMode.LookOnlyInSelf);
            this.Autofill<AnimationEventReceiver>(ref eventer, true, AutofillMode.LookOnlyInSelf);
        }

        /// <summary>
        /// Needed before any handler plays through this controller, since Update stays idle while
        /// combatUnit is null.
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

            // The same 0.01 floor applies: a multiplier of zero still leaves the animator at speed
            // 0.01.
            var timeMultiplier = Mathf.Max(combatUnit.actor.characterTime.multiplier, 0.01f);
            animator.speed = timeMultiplier;
        }

        private void OnAlive(Health health, Health.Change change) {
            animator.Play(reviveState.stateName);
        }

        private void OnHealthChanged(Health health, Health.Change change) {
            animator.Play(hitState.stateName);
            // This shake runs for the whole hit pause, and the dead state is played only after
            // that pause.
            transform.DOShakePosition(CombatConstants.Instance.hitPauseTime, CombatConstants.Instance.hitShakeAmount, 100);
            this.OnNextFrame(() => {
                combatUnit.actor.characterTime.Pause(CombatConstants.Instance.hitPauseTime);
            });
            
            if (change.killingBlow) {
                this.ExecuteAfterTime(CombatConstants.Instance.hitPauseTime, () => {
                    animator.Play(deadState.stateName);
                });
            }
        }

        /// <summary>
        /// Calling again before "Hit" arrives replaces the callback.
        /// </summary>
        public void ExecuteBasicAttack(Action OnHit) {
            animator.Play(attackState.stateName);
            _onHitCallback = OnHit;
        }

        private void OnAnimationEvent(string ev) {
            if (ev == "Hit") {
                _onHitCallback?.Invoke();
                _onHitCallback = null;
            }
        }

        /// <summary>
        /// speed is ignored, and only the move state is played.
        /// </summary>
        public void SetMoving(float speed) {
            animator.Play(moveState.stateName);
        }

        public void SetIdle() {
            animator.Play(idleState.stateName);
        }

        /// <summary>
        /// Every cast type plays the same state, and ResetCasting simply returns to idle.
        /// </summary>
        public void SetCasting(SYVILIOCastingType castType) {
            animator.Play(castingState.stateName);
        }

        public void ResetCasting() {
            animator.Play(idleState.stateName);
        }
    }
}
