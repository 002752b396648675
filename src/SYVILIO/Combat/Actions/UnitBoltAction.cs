/*
 * Builds a straight-line bolt. The action offers tiles up to data.range steps along the four grid
 * axes. After a delay, the instance spawns one pooled bolt effect, aimed and scaled to the line.
 * It then deals random damage between data.minDamage and data.maxDamage to each unit on the line,
 * working outward from the executor with a short gap between tiles. After a final hold it clears
 * the casting pose, spends the attack and reports Finished; Undo restores only the attack flag and
 * the state.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SYVILIO.Meta;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Playables;
using static UnityEngine.ParticleSystem;

namespace SYVILIO.Combat.Actions
{
	[Serializable]
	public class UnitBoltActionObject : UnitActionObject<UnitBoltAction, UnitBoltActionData>
	{
		public override UnitAction Create(Ability ability, CombatUnit executor)
		{
			return new UnitBoltAction(ability, data, executor);
		}
	}

	[Serializable]
	public class UnitBoltActionData
	{
		public Poolable boltPrefab;
		public float minDamage;
		public float maxDamage;
		public int range;
	}

	public class UnitBoltAction : UnitAction<UnitBoltActionData>
	{
		public override int speed => 0;
		public override bool canBeUsed => executor.hasAttack;
		public override List<UnitActionArgument> arguments => _arguments;
		private List<UnitActionArgument> _arguments = new();

		public UnitBoltAction(Ability ability, UnitBoltActionData data, CombatUnit executor) : base(ability, data, executor)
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

			// Example: range 2 from (5,5) offers (6,5), (7,5), (5,6), (5,7), (4,5), (3,5), (5,4)
			// and (5,3), minus any tiles outside the map bounds.
			for (int i = 1; i <= data.range; i++)
			{
				AddIfValidTile(outputRange, map, executorLoc.Value + new Vector2Int(i, 0));
				AddIfValidTile(outputRange, map, executorLoc.Value + new Vector2Int(0, i));
				AddIfValidTile(outputRange, map, executorLoc.Value + new Vector2Int(-i, 0));
				AddIfValidTile(outputRange, map, executorLoc.Value + new Vector2Int(0, -i));
			}
		}

		private void AddIfValidTile(HashSet<Vector2Int> output, Map map, Vector2Int tile)
		{
			if (map.IsInBounds(tile))
			{
				output.Add(tile);
			}
		}

		public void GetTargetRange(Map map, Vector2Int targetCenter, HashSet<Vector2Int> output)
		{
			output.Clear();
			Vector2Int? executorLoc = map.GetCellContainingUnit(executor)?.location;
			if (executorLoc == null)
			{
				Debug.LogWarning($"Tried to get target range for unit {executor}, but the unit is not on the map");
				return;
			}

			// For a target on the same row or column, the sign of each delta component gives a
			// unit step and the larger absolute component gives the count. From (2,2) to (2,5) the
			// delta is (0,3), giving tiles (2,3), (2,4) and (2,5). Tiles are not bounds-checked
			// here.
			int2 delta = Util.ToInt2(targetCenter - executorLoc.Value);
			for (int i = 1; i <= math.cmax(math.abs(delta)); i++)
			{
				var tile = executorLoc.Value + new Vector2Int(math.sign(delta.x) * i, math.sign(delta.y) * i);
				output.Add(tile);
			}
		}

		public override UnitActionInstance Create(CombatEncounterModel combatEncounterModel, List<UnitActionParameter> parameters)
		{
			_ = UnitActionUtility.ValidateParameters(arguments, parameters);
			return new UnitBoltActionInstance(this, executor, combatEncounterModel, parameters[0].targetRadius.target);
		}
	}

	public class UnitBoltActionInstance : UnitActionInstance<UnitBoltActionData>
	{
		/// <summary>
		/// Timings in seconds: the wait before the bolt appears, the gap between damaged tiles, and
		/// the hold after the last tile.
		/// </summary>
		private static float animationDelay = 0.5f;
		private static float damageDelay = 0.05f;
		private static float finalHoldTime = 0.75f;

		private Vector2Int startLocation;
		private Vector2Int targetLocation;

		public UnitBoltActionInstance(UnitBoltAction action, CombatUnit executor, CombatEncounterModel combatEncounterModel, Vector2Int attackLocation)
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

		/// <summary>
		/// Static, so one list is shared by every bolt instance; it is cleared and refilled each
		/// time the coroutine builds its line.
		/// </summary>
		private static List<Vector2Int> tiles = new List<Vector2Int>();
		private IEnumerator SideEffectsCoroutine()
		{
			float elapsed = 0;
			while (elapsed < animationDelay)
			{
				yield return null;
                elapsed += Time.deltaTime;
            }
            // Subtracting, rather than resetting, carries a long frame's overshoot into the next
            // wait, so total timing stays close to the sum of the delays. With 0.2 s frames the
            // first wait ends at 0.6, and the leftover 0.1 lets the first few tiles take damage in
            // the same frame.
            elapsed -= animationDelay;

            // Bolt tiles to check
            int2 delta = Util.ToInt2(targetLocation - startLocation);
            int range = math.cmax(math.abs(delta));
            tiles.Clear();
            for (int i = 1; i <= range; i++)
            {
                var tile = startLocation + new Vector2Int(math.sign(delta.x) * i, math.sign(delta.y) * i);
                tiles.Add(tile);
            }

            // Invoke bolt side effects
            var map = combatEncounterModel.map;
            Vector3 startCellCenter = map.CellToWorldCenterLocation(startLocation);
            var fx = PoolManager.Instance.GetPool(data.boltPrefab).GetDeactivatedObject();
            fx.transform.position = startCellCenter + Vector3.up * 0.5f;
            // atan2 of (x, y) gives the heading about the up axis: a delta of (0,1) yields 0
            // degrees and (1,0) yields 90 degrees.
            fx.transform.rotation = Quaternion.AngleAxis(math.degrees(math.atan2(delta.x, delta.y)), Vector3.up);
            // The effect is scaled by the tile count of the line, so a 3-tile bolt gets
            // SetScale(3).
            fx.GetComponent<ParticleSystemScaler>().SetScale(range);
            fx.gameObject.SetActive(true);

            // Deal damage to all units in bolt range
            foreach (var tileLocation in tiles) {
                var occupyingCell = map.GetCell(tileLocation);
				// Tiles with no cell are skipped without spending a damage delay.
				if (occupyingCell == null)
				{
					continue;
				}
				
				if (occupyingCell.unit != null)
				{
                    // Rolled separately for each unit hit, so units on the same line can take
                    // different damage.
                    var damage = UnityEngine.Random.Range(data.minDamage, data.maxDamage);
                    occupyingCell.unit.actor.health.DealDamage(damage, executor.actor, executor.gameObject, Health.DamageType.Bolt);
                }

				while (elapsed < damageDelay)
				{
					yield return null;
                    elapsed += Time.deltaTime;
                }
                elapsed -= damageDelay;
            }

            // Wait for animations to finish
			while (elapsed < finalHoldTime)
			{
				yield return null;
                elapsed += Time.deltaTime;
            }
            elapsed -= finalHoldTime;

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
