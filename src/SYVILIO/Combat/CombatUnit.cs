using SYVILIO.Combat.Actions;
using SYVILIO.Combat.UI;
using SYVILIO.Meta;
using SYVILIO.Shared;
using UnityEngine;

namespace SYVILIO.Combat
{
    /// <summary>
    /// A unit on the battlefield: its meta unit, stats, display model and actions. Initialize
    /// sets it up; a unit with unitToLoad sets itself up on Awake.
    /// </summary>
    public class CombatUnit : MonoBehaviour
    {
        public bool preinitialized;
        public SerializedUnit unitToLoad;
        public string _faction;
        public Actor actor;
        public CombatUnitMotor motor;

        [SerializeField] private Vector3 damageNumberOffset = new Vector3(0, 2, 0);
        [Tooltip("Seconds a damage number stays out of the pool; it outlasts the number's tweens.")]
        [SerializeField] private float damageNumberLifetime = 2;

        public string faction => _faction;
        public string unitName => metaUnit.name;
        public Unit metaUnit { get; private set; }
        public CombatUnitStats stats { get; private set; }
        public UnitDisplay display { get; private set; }
        public CombatUnitDisplay combatDisplay { get; private set; }

        public float atbMeter { get; set; }
        public bool hasMovement { get; set; }
        public bool hasAttack { get; set; }

        public UnitAction moveAction { get; private set; }
        public UnitAction attackAction { get; private set; }
        public UnitAction endTurnAction { get; private set; }

        private void OnValidate()
        {
            this.Autofill(ref actor, true, AutofillMode.LookOnlyInSelf);
            this.Autofill(ref motor, true, AutofillMode.LookOnlyInSelf);
        }

        private void Awake()
        {
            if (unitToLoad != null)
            {
                Initialize(unitToLoad.unit, _faction);
            }
        }

        /// <summary>
        /// Health is set before the display model subscribes to it, so setting it plays no hit
        /// reaction and shows no damage number.
        /// </summary>
        public void Initialize(Unit unit, string faction)
        {
            metaUnit = unit;
            _faction = faction;
            stats = new CombatUnitStats
            {
                speed = new ModifiedFloat(unit.speed, UpgradeHub.CharacterSpeedIdentifier),
                move = new ModifiedFloat(unit.move, UpgradeHub.MoveSpeedIdentifier),
                level = unit.level
            };

            actor.health.SetMaxHealth(unit.health);
            actor.health.OnHealthChanged += OnHealthChanged;

            display = Instantiate(UnitUtility.GetUnitDisplayForUnit(unit), transform);
            combatDisplay = display.GetComponent<CombatUnitDisplay>();
            combatDisplay.Initialize(this);

            moveAction = SYVILIODatabase.GetAbility(CombatResources.moveAbilityId).CreateCombatAction(this);
            attackAction = SYVILIODatabase.GetAbility(CombatResources.attackAbilityId).CreateCombatAction(this);
            endTurnAction = SYVILIODatabase.GetAbility(CombatResources.endTurnAbilityId).CreateCombatAction(this);
        }

        /// <summary>
        /// Shows the amount over the unit with a pooled damage number, which goes back to the
        /// pool once it has played.
        /// </summary>
        private void OnHealthChanged(Health health, Health.Change change)
        {
            DamageNumber damageNumber = PoolManager.GetDeactivatedObject<DamageNumber>(CombatResources.damageNumberPrefab);
            damageNumber.transform.position = transform.position + damageNumberOffset;
            damageNumber.gameObject.SetActive(true);
            damageNumber.Initialize(Mathf.RoundToInt(change.amount));
            damageNumber.ExecuteAfterTime(damageNumberLifetime, () => damageNumber.GetComponent<Poolable>().Free());
        }
    }
}
