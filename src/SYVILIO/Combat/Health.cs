using SYVILIO.Combat.StatusEffect;
using UnityEngine;
using UnityEngine.Events;

namespace SYVILIO.Combat
{
    /// <summary>
    /// A unit's health. Every change raises OnHealthChanged; reaching 0 raises OnDeath, and
    /// healing a dead unit raises OnAlive. A dead unit takes no more damage.
    /// </summary>
    public class Health : MonoBehaviour
    {
        public enum DamageType
        {
            None,
            Weapon,
            Fire,
            Ice,
            Bolt,
            Poison
        }

        /// <summary>
        /// One change of health. owner is the actor that caused it, amount the damage or healing
        /// that was applied before clamping.
        /// </summary>
        public struct Change
        {
            public Actor owner;
            public float amount;
            public bool killingBlow;
        }

        public event UnityAction<Health, Change> OnHealthChanged;
        public event UnityAction<Health, Change> OnDeath;
        public event UnityAction<Health, Change> OnAlive;
        public event UnityAction<Health, float, float> OnMaxHealthChanged;

        [SerializeField] private float _maxHealth = 10;
        [SerializeField] private float _currentHealth = 10;

        public float maxHealth => _maxHealth;
        public float currentHealth => _currentHealth;
        public bool isDead => _currentHealth <= 0;

        /// <summary>
        /// Raises OnMaxHealthChanged, then sets the current health (full when refilling, else
        /// clamped to the new maximum) as a change caused by this unit itself.
        /// </summary>
        public void SetMaxHealth(float max, bool refill = true)
        {
            float oldMaxHealth = _maxHealth;
            _maxHealth = max;
            OnMaxHealthChanged?.Invoke(this, oldMaxHealth, max);

            float newHealth = refill ? max : Mathf.Min(_currentHealth, max);
            SetHealth(newHealth, newHealth - _currentHealth, GetComponent<Actor>());
        }

        /// <summary>
        /// While frostbite is afflicted, the damage is multiplied by
        /// CombatConstants.frostbiteDamageMultiplier.
        /// </summary>
        public void DealDamage(float amount, Actor owner, GameObject source, DamageType type)
        {
            if (isDead)
            {
                return;
            }

            StatusEffectHandler statusEffectHandler = GetComponent<StatusEffectHandler>();
            if (statusEffectHandler != null && statusEffectHandler.statuses[StatusEffect.StatusEffect.Type.Frostbite].afflicted)
            {
                amount *= CombatConstants.frostbiteDamageMultiplier;
            }
            SetHealth(Mathf.Max(_currentHealth - amount, 0), amount, owner);
        }

        public void AddHealth(float amount, Actor owner, GameObject source, DamageType type)
        {
            SetHealth(Mathf.Min(_currentHealth + amount, _maxHealth), amount, owner);
        }

        /// <summary>
        /// With no owner the damage counts as dealt by this unit's own actor, because hit
        /// reactions read the owner's position.
        /// </summary>
        public void DealDebugDamage(float amount, Actor owner = null)
        {
            DealDamage(amount, owner != null ? owner : GetComponent<Actor>(), gameObject, DamageType.None);
        }

        private void SetHealth(float newHealth, float amount, Actor owner)
        {
            bool wasDead = isDead;
            Change change = new Change
            {
                owner = owner,
                amount = amount,
                killingBlow = !wasDead && newHealth <= 0
            };
            _currentHealth = newHealth;

            OnHealthChanged?.Invoke(this, change);
            if (change.killingBlow)
            {
                OnDeath?.Invoke(this, change);
            }
            else if (wasDead && !isDead)
            {
                OnAlive?.Invoke(this, change);
            }
        }
    }
}
