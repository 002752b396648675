/*
 * Builds an area ice attack. The action offers tiles within data.range of the executor and affects
 * every tile within data.radius of the chosen one. The instance spawns a pooled timeline effect on
 * each affected cell in turn, and each effect's "damage" animation event deals random damage to
 * whatever unit then stands in that cell. Once the timeline waiter completes and a final hold
 * passes, it clears the casting pose, spends the attack and reports Finished. Undo restores only
 * the attack flag and the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Playables;

namespace SYVILIO.Combat.Actions
{
	[Serializable]
	public class UnitIceActionObject : UnitActionObject<UnitIceAction, UnitIceActionData>
	{
		public override UnitAction Create(Ability ability, CombatUnit executor)
		{
			return new UnitIceAction(ability, data, executor);
		}
	}

	[Serializable]
	public class UnitIceActionData
	{
		public Poolable spawnOnEachDamagedUnit;
		public float minDamage;
		public float maxDamage;
		public int range;
		public int radius;
	}

	public class UnitIceAction : UnitAction<UnitIceActionData>
	{
		public override int speed => 0;
		public override bool canBeUsed => executor.hasAttack;
		public override List<UnitActionArgument> arguments => _arguments;
		private List<UnitActionArgument> _arguments = new();

		public UnitIceAction(Ability ability, UnitIceActionData data, CombatUnit executor) : base(ability, data, executor)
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
			// Passes int.MaxValue where the attack and fire actions pass
			// MapUtilities.TEMP_MAX_JUMP. The result is read from the shared
			// MapUtilities.defaultWalkInfo before the executor's tile is excluded.
			MapUtilities.GetTilesInRange(map, executorLoc.Value, data.range, int.MaxValue, MapUtilities.AllTilesValid, MapUtilities.defaultWalkInfo);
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
			// Unlike GetAttackRange, nothing is excluded here, so the returned tiles match the
			// tile query the coroutine later runs around the target.
			MapUtilities.GetTilesInRange(map, targetCenter, data.radius, int.MaxValue, MapUtilities.AllTilesValid, MapUtilities.defaultWalkInfo);
			foreach (var v in MapUtilities.defaultWalkInfo)
			{
				output.Add(v.Key);
			}
		}

		public override UnitActionInstance Create(CombatEncounterModel combatEncounterModel, List<UnitActionParameter> parameters)
		{
			_ = UnitActionUtility.ValidateParameters(arguments, parameters);
			return new UnitIceActionInstance(this, executor, combatEncounterModel, parameters[0].targetRadius.target);
		}
	}

	public class UnitIceActionInstance : UnitActionInstance<UnitIceActionData>
	{
		/// <summary>
		/// Seconds between spawning effects on successive cells, and seconds held after the
		/// timeline waiter completes.
		/// </summary>
		private static float animationDelay = 0.25f;
		private static float finalHoldTime = 0.75f;

		private Vector2Int startLocation;
		private Vector2Int targetLocation;

		public UnitIceActionInstance(UnitIceAction action, CombatUnit executor, CombatEncounterModel combatEncounterModel, Vector2Int attackLocation)
			: base(action, executor, combatEncounterModel)
		{
			this.startLocation = combatEncounterModel.map.GetCellContainingUnit(executor).location;
			this.targetLocation = attackLocation;
		}

		public override void Execute()
		{
			executor.combatDisplay.SetCasting(SYVILIOCastingType.AOE);
			executor.motor.SetFacing(targetLocation - startLocation);
			executor.StartCoroutine(SideEffectsCoroutine());
            state.value = State.Executing;
		}

		/// <summary>
		/// Each effect's animation events arrive here. Only "damage" acts: the cell is fixed per
		/// effect, while the unit is looked up and the amount rolled at event time.
		/// </summary>
		private void OnAnimationEvent(string eventName, Vector2Int cell)
		{
			if (eventName == "damage")
			{
				var target = combatEncounterModel.map.GetCell(cell)?.unit;
				if (target != null)
				{
					var damage = UnityEngine.Random.Range(data.minDamage, data.maxDamage);
					target.actor.health.DealDamage(damage, executor.actor, executor.gameObject, Health.DamageType.Ice);
				}
			}
		}

		private IEnumerator SideEffectsCoroutine()
        {
			float elapsed = 0;

			// Ice tiles to check
			MapUtilities.GetTilesInRange(combatEncounterModel.map, targetLocation, data.radius, int.MaxValue, MapUtilities.AllTilesValid, MapUtilities.defaultWalkInfo);
			UnitTimelineWaiter timelineWaiter = new();
			foreach (var pair in MapUtilities.defaultWalkInfo)
			{
                // Invoke ice side effects
                var map = combatEncounterModel.map;
                var occupyingCell = map.GetCell(pair.Key);
                if (occupyingCell == null)
                {
                    // Cells missing from the map are skipped without waiting, so only real cells
                    // add to the stagger.
                    continue;
                }

                Vector3 targetCellCenter = map.CellToWorldCenterLocation(occupyingCell.location);
                var fx = PoolManager.Instance.GetPool(data.spawnOnEachDamagedUnit).GetDeactivatedObject();
                fx.transform.position = targetCellCenter + Vector3.up * 0.5f;
                fx.gameObject.SetActive(true);

				// Deal damage when animation event triggers
				var animEventReceiver = fx.GetComponent<AnimationEventReceiver>();
				// The foreach variable is fresh on each iteration, so each lambda captures its own
				// pair.Key and every effect damages its own cell.
				animEventReceiver.OnAnimationEvent += x => OnAnimationEvent(x, pair.Key);

				// Wait for end of timeline to signal the end of the side effects
				var director = fx.GetComponent<PlayableDirector>();
				timelineWaiter.AddPlayable(director);

                // The timer is reset per cell, so effects spawn at least animationDelay apart and
                // no overshoot is carried over.
                elapsed = 0;
                while (elapsed < animationDelay)
                {
                    yield return null;
                    elapsed += Time.deltaTime;
                }
            }

            yield return timelineWaiter;
            elapsed = 0;
			while (elapsed < finalHoldTime)
			{
				yield return null;
                elapsed += Time.deltaTime;
            }

            // Set action as complete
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
