/*
 * Tracks a build-up value from 0 to its maximum for each status type, with every enum value
 * registered in Awake at a maximum of 100 and a decay of 10 per second. ModifyStatusAmount clamps
 * changes, marks a status afflicted when it reaches its maximum, refuses further increases while
 * afflicted, and clears the flag once the value falls back to 0. FixedUpdate lets values decay
 * after half a second without an increase. It then creates, updates or ends each StatusEffect
 * object to match the afflicted flag. On death every value is drained to 0.
 */
using System.Collections.Generic;
using SYVILIO;
using SYVILIO.Combat.StatusEffect;
using UnityEngine;
using UnityEngine.Events;

namespace SYVILIO.Combat.StatusEffect
{
    public class StatusEffectHandler : MonoBehaviour
    {
        [SerializeField]
        private Actor actor;
        /// <summary>
        /// Filled in Awake, so a lookup by type before Awake finds no entry.
        /// </summary>
        public Dictionary<StatusEffect.Type, Status> statuses { get; private set; } = new Dictionary<StatusEffect.Type, Status>();

        public UnityAction<StatusEffect.Type> OnStatusChanged;

        public class Status
        {
            public StatusEffect.Type type;
            public bool afflicted;
            public float currentValue;
            /// <summary>
            /// Set to 0 whenever the value rises; decay starts once this passes 0.5.
            /// </summary>
            public float timeSinceLastAdd;
            public float maximumValue;
            public float reductionOverTime;

            /// <summary>
            /// Created in FixedUpdate when the status becomes afflicted, and set back to null when
            /// it ends.
            /// </summary>
            public StatusEffect effectObject;
        }

        private void OnValidate()
        {
            this.Autofill(ref actor, true, AutofillMode.LookOnlyInSelf);
        }

        private void Awake()
        {
            foreach(StatusEffect.Type status in System.Enum.GetValues(typeof(StatusEffect.Type)))
            {
                statuses.Add(status, new Status
                {
                    type = status,
                    afflicted = false,
                    currentValue = 0,
                    maximumValue = 100,
                    reductionOverTime = 10
                });
            }
        }

        private void Start()
        {
            actor.health.OnDeath += OnDead;
        }

        private void OnDead(Health health, Health.Change change)
        {
            foreach(KeyValuePair<StatusEffect.Type, Status> status in statuses)
            {
                // Subtracting the maximum always clamps to 0, which clears the afflicted flag; the
                // effect object itself ends on the next FixedUpdate.
                ModifyStatusAmount(status.Value.type, -status.Value.maximumValue);
            }
        }

        public void ModifyStatusAmount(StatusEffect.Type statusEffect, float amount)
        {
            Status status = statuses[statusEffect];
            bool invokeEvents = false;

            float oldValue = status.currentValue;
            // Example: value 95 with 20 added clamps to 100, a gain of 5. The value is stored and
            // the decay timer restarts, and since it now equals the maximum the status becomes
            // afflicted. A later increase is refused until the value has decayed back to 0.
            float expectedNewValue = Mathf.Clamp(status.currentValue + amount, 0, status.maximumValue);

            if (expectedNewValue - oldValue > 0 && status.afflicted)
            {
                this.LogVerbose2($"Not allowing any more value to be added to status {statusEffect} because we're afflicted with it already");
            }
            else if (!Mathf.Approximately(expectedNewValue - oldValue, 0))
            {
                status.currentValue = expectedNewValue;
                invokeEvents = true;

                if (expectedNewValue - oldValue > 0)
                {
                    status.timeSinceLastAdd = 0;
                }

                this.LogVerbose2($"Added {amount} to {statusEffect}");
            }

            if (Mathf.Approximately(status.currentValue, 0) && status.afflicted)
            {
                this.LogVerbose($"No longer afflicted with status effect {statusEffect}");
                status.afflicted = false;
                invokeEvents = true;
            }
            else if (Mathf.Approximately(status.currentValue, status.maximumValue) && !status.afflicted)
            {
                this.LogVerbose($"Afflicted with status effect {statusEffect}");
                status.afflicted = true;
                invokeEvents = true;
            }

            // The event fires at most once per call, even when both the value and the afflicted
            // flag changed.
            if (invokeEvents)
            {
                OnStatusChanged?.Invoke(statusEffect);
            }
        }

        private void FixedUpdate()
        {
            // Scaled by the global character time multiplier, which affects both decay and effect
            // updates.
            float deltaTime = Time.fixedDeltaTime * CharacterTime.globalCharacterTimeMultiplier.GetValue();
            foreach (KeyValuePair<StatusEffect.Type, Status> status in statuses)
            {
                Status statusValue = status.Value;
                if (statusValue.timeSinceLastAdd > .5f)
                {
                    // Example: a decay of 10 per second at a 0.02 step with a multiplier of 1
                    // removes 0.2 per step, so a full 100 drains in 10 seconds.
                    ModifyStatusAmount(statusValue.type, -statusValue.reductionOverTime * deltaTime);
                }
                statusValue.timeSinceLastAdd += deltaTime;

                if (statusValue.afflicted)
                {
                    if (statusValue.effectObject == null)
                    {
                        // On the step the effect is created only OnStatusBegin runs; OnUpdate
                        // calls begin on the next step.
                        statusValue.effectObject = StatusEffect.Create(statusValue.type, actor);
                        statusValue.effectObject.OnStatusBegin();
                    }
                    else
                    {
                        statusValue.effectObject.OnUpdate(deltaTime);
                    }
                    
                }
                else if(!statusValue.afflicted && statusValue.effectObject != null)
                {
                    statusValue.effectObject.OnStatusEnd();
                    statusValue.effectObject = null;
                }
            }
        }
    }
}
