/*
 * Builds a single-target fire attack. The action offers tiles reachable within data.range of the
 * executor and affects only the chosen tile. After a short delay, the instance spawns a pooled
 * effect at the target unit and deals random damage between data.minDamage and data.maxDamage. It
 * then holds, clears the casting pose, spends the attack and reports Finished; Undo restores only
 * the attack flag and the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.Combat.Actions
{
	[Serializable]
	public class UnitFireActionObject : UnitActionObject<UnitFireAction, UnitFireActionData>
	{
		public override UnitAction Create(Ability ability, CombatUnit executor)
		{
			return new UnitFireAction(ability, data, executor);
		}
	}

	[Serializable]
	public class UnitFireActionData
	{
		public Poolable spawnOnEachTile;
		public float minDamage;
		public float maxDamage;
		public int range;
	}

	public class UnitFireAction : UnitAction<UnitFireActionData>
	{
		public override int speed => 0;
		public override bool canBeUsed => executor.hasAttack;
		public override List<UnitActionArgument> arguments => _arguments;
		private List<UnitActionArgument> _arguments = new();

		public UnitFireAction(Ability ability, UnitFireActionData data, CombatUnit executor) : base(ability, data, executor)
		{
			arguments.Add(new()
			{
				type = UnitActionArgument.Type.TargetRadius,
				targetRadius = new()
				{
					GetRangeAroundUnit = GetAttackRange,
					GetRangeAroundTarget = GetTargetRange,
				}
			});
		}

		public void GetAttackRange(Map map, HashSet<Vector2Int> outputRange)
		{
			outputRange.Clear();
			Vector2Int? executorLoc = map.GetCellContainingUnit(executor)?.location;
			if (executorLoc == null)
			{
				Debug.LogWarning($"Tried to get action range for unit {executor}, but the unit is not on the map");
				return;
			}
			// Tiles within data.range come back through the shared MapUtilities.defaultWalkInfo,
			// so they are read straight away, before anything else can refill it; the executor's
			// own tile is dropped.
			MapUtilities.GetTilesInRange(map, executorLoc.Value, data.range, MapUtilities.TEMP_MAX_JUMP, MapUtilities.AllTilesValid, MapUtilities.defaultWalkInfo);
			foreach (var v in MapUtilities.defaultWalkInfo)
			{
				if (v.Key == executorLoc.Value)
				{
					continue;
				}
				outputRange.Add(v.Key);
			}
		}

		public void GetTargetRange(Map map, Vector2Int targetCenter, HashSet<Vector2Int> output)
		{
			output.Clear();
			output.Add(targetCenter);
		}

		public override UnitActionInstance Create(CombatEncounterModel combatEncounterModel, List<UnitActionParameter> parameters)
		{
			_ = UnitActionUtility.ValidateParameters(arguments, parameters);
			// Position 0 must be a TargetRadius parameter, and its target becomes the attacked
			// tile.
			return new UnitFireActionInstance(this, executor, combatEncounterModel, parameters[0].targetRadius.target);
		}
	}

	public class UnitFireActionInstance : UnitActionInstance<UnitFireActionData>
	{
		/// <summary>
		/// Seconds before the hit lands, and seconds held afterwards before the action finishes.
		/// </summary>
		private static float initialDelayTime = 0.35f;
		private static float finalHoldTime = 0.75f;

		private Vector2Int startLocation;
		private Vector2Int targetLocation;

		public UnitFireActionInstance(UnitFireAction action, CombatUnit executor, CombatEncounterModel combatEncounterModel, Vector2Int attackLocation)
			: base(action, executor, combatEncounterModel)
		{
			this.startLocation = combatEncounterModel.map.GetCellContainingUnit(executor).location;
			this.targetLocation = attackLocation;
		}

		public override void Execute()
		{
            executor.combatDisplay.SetCasting(SYVILIOCastingType.Attack);
			executor.motor.SetFacing(targetLocation - startLocation);
			executor.StartCoroutine(SideEffectsCoroutine());
			state.value = State.Executing;
		}

		private IEnumerator SideEffectsCoroutine()
		{
			float elapsed = 0;
			while (elapsed < initialDelayTime)
			{
				yield return null;
                elapsed += Time.deltaTime;
            }
            elapsed -= initialDelayTime;

            // The unit is looked up only when the delay ends, so it counts by where units stand at
            // that moment. With no unit on the tile, neither the effect nor the damage happens.
            var target = combatEncounterModel.map.GetCell(targetLocation)?.unit;
			if (target != null)
			{
                var obj = PoolManager.Instance.GetPool(data.spawnOnEachTile).GetDeactivatedObject();
				obj.transform.position = target.transform.position;
				obj.gameObject.SetActive(true);

                var damage = UnityEngine.Random.Range(data.minDamage, data.maxDamage);
                target.actor.health.DealDamage(damage, executor.actor, executor.gameObject, Health.DamageType.Fire);
			}

            // The timer restarts from zero here, so overshoot from the first wait is dropped
            // rather than carried over.
            elapsed = 0;
            while (elapsed < finalHoldTime)
            {
                yield return null;
                elapsed += Time.deltaTime;
            }
            executor.combatDisplay.ResetCasting();
            executor.hasAttack = false;
			state.value = State.Finished;
		}

		public override void Undo()
		{
            executor.hasAttack = true;
			state.value = State.None;
		}
	}
}
