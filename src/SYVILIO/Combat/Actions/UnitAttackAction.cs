/*
 * Builds the basic melee attack. The action offers the tiles one step from the executor and
 * affects only the chosen tile. The instance turns the executor, plays the basic attack animation,
 * and deals a fixed 8 damage to a unit on the target tile when the hit callback fires; it finishes
 * after a fixed 1.5 second wait. Undo heals each recorded hit by the same 8 and gives the attack
 * back.
 */
using System.Collections;

using System.Collections.Generic;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.Combat.Actions
{
	[System.Serializable]
	public class UnitAttackActionObject : UnitActionObject
	{
		public override UnitAction Create(Ability ability, CombatUnit executor)
		{
			return new UnitAttackAction(ability, executor);
		}
	}

    public class UnitAttackAction : UnitAction
	{
		public override int speed => 0;
		public override bool canBeUsed => executor.hasAttack;
		public override List<UnitActionArgument> arguments => _arguments;
		private List<UnitActionArgument> _arguments = new();

		public UnitAttackAction(Ability ability, CombatUnit executor) : base(ability, executor)
        {
			_arguments.Add(new()
			{
				type = UnitActionArgument.Type.TargetRadius,
				targetRadius = new()
				{
					GetRangeAroundUnit = GetAttackRange,
					GetRangeAroundTarget = GetTargetRange,
				}
			});
        }

		/// <summary>
		/// Asks MapUtilities for tiles within 1 step of the executor, reads them back from the
		/// shared MapUtilities.defaultWalkInfo, and drops the executor's own tile. If the executor
		/// is not on the map, the set stays empty.
		/// </summary>
		public void GetAttackRange(Map map, HashSet<Vector2Int> output)
		{
			output.Clear();
			Vector2Int? executorLoc = map.GetCellContainingUnit(executor)?.location;
			if (executorLoc == null)
			{
				Debug.LogWarning($"Tried to get action range for unit {executor}, but the unit is not on the map");
				return;
			}
			output.Clear();
			MapUtilities.GetTilesInRange(map, executorLoc.Value, 1, MapUtilities.TEMP_MAX_JUMP, MapUtilities.AllTilesValid, MapUtilities.defaultWalkInfo);
			foreach (var v in MapUtilities.defaultWalkInfo)
			{
				if (v.Key == executorLoc.Value)
				{
					continue;
				}
				output.Add(v.Key);
			}
		}

		public void GetTargetRange(Map map, Vector2Int target, HashSet<Vector2Int> output)
		{
			output.Clear();
			output.Add(target);
		}

        public override UnitActionInstance Create(CombatEncounterModel combatEncounterModel, List<UnitActionParameter> parameters)
        {
			_ = UnitActionUtility.ValidateParameters(arguments, parameters);
			// Reads the first parameter's target directly, so callers must supply a TargetRadius
			// parameter in position 0.
			return new UnitAttackActionInstance(this, executor, combatEncounterModel, parameters[0].targetRadius.target);
		}
	}

    public class UnitAttackActionInstance : UnitActionInstance
    {
        private Vector2Int startLocation;
        private Vector2Int targetLocation;
        private List<CombatUnit> hitUnits = new();

        public UnitAttackActionInstance(UnitAction action, CombatUnit executor, CombatEncounterModel combatEncounterModel, Vector2Int attackLocation) 
			: base(action, executor, combatEncounterModel)
        {
            // The start cell is captured once here and is used only to set the executor's facing
            // in Execute.
            startLocation = combatEncounterModel.map.GetCellContainingUnit(executor).location;
			targetLocation = attackLocation;
		}

		public override void Execute()
		{
			executor.motor.SetFacing(targetLocation - startLocation);
			executor.combatDisplay.ExecuteBasicAttack(OnHit);
			// The finish timer runs apart from OnHit and clears hasAttack when it ends, whenever
			// the hit itself lands.
			executor.display.StartCoroutine(WaitForAnimation());
			state.value = State.Executing;
		}

		private void OnHit()
		{
            var target = combatEncounterModel.map.GetCell(targetLocation)?.unit;
			if (target != null)
			{
                // Damage goes to whatever unit is on the target tile at the moment of the hit, not
                // when the instance was created.
                target.actor.health.DealDamage(8f, executor.actor, executor.gameObject, Health.DamageType.Weapon);
				executor.actor.characterTime.Pause(CombatConstants.Instance.hitPauseTime);
				// Recorded so Undo can return 8 health for each recorded hit.
				hitUnits.Add(target);
			}
		}

		private IEnumerator WaitForAnimation()
        {
			yield return new WaitForSeconds(1.5f);
			executor.hasAttack = false;
			state.value = State.Finished;
		}

		public override void Undo()
		{
			foreach (var hitUnit in hitUnits)
			{
				hitUnit.actor.health.AddHealth(8, executor.actor, executor.gameObject, Health.DamageType.None);
			}

            executor.hasAttack = true;
			state.value = State.None;
		}
    }
}
