/*
 * Builds an area fire attack that works like the ice attack. The action offers tiles within
 * data.range of the executor and affects every tile within data.radius of the chosen one. The
 * instance spawns a pooled timeline effect on each affected cell in turn, and its "damage"
 * animation event deals random fire damage to the unit then in that cell. Its speed comes from
 * data.speed, and it sets the casting pose and facing in ExecutePreDelay rather than in Execute.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SYVILIO.Meta;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Playables;

namespace SYVILIO.Combat.Actions
{
    [Serializable]
    public class UnitInfernoActionObject : UnitActionObject<UnitInfernoAction, UnitInfernoActionData>
    {
        public override UnitAction Create(Ability ability, CombatUnit executor)
        {
            return new UnitInfernoAction(ability, data, executor);
        }
    }

    [Serializable]
    public class UnitInfernoActionData
    {
        public Poolable spawnOnEachDamagedUnit;
        public float minDamage;
        public float maxDamage;
        public int range;
        public int radius;
        /// <summary>
        /// Copied into the action's speed; the attack, bolt, end-turn, fire and ice actions all
        /// return 0.
        /// </summary>
        public int speed;
    }

    public class UnitInfernoAction : UnitAction<UnitInfernoActionData>
    {
        /// <summary>
        /// Cached from data.speed in the constructor, so later changes to data.speed do not show
        /// here.
        /// </summary>
        public override int speed => _speed;
        private int _speed;

        public override bool canBeUsed => executor.hasAttack;

        public override List<UnitActionArgument> arguments => _arguments;
        private List<UnitActionArgument> _arguments = new List<UnitActionArgument>();

        public UnitInfernoAction(Meta.Ability ability, UnitInfernoActionData data, CombatUnit executor) : base(ability, data, executor)
        {
            _speed = data.speed;
            _arguments.Add(new UnitActionArgument
            {
                type = UnitActionArgument.Type.TargetRadius,
                targetRadius = new UnitActionArgument.TargetRadius
                {
                    GetRangeAroundUnit = GetAttackRange,
                    GetRangeAroundTarget = GetTargetRange
                }
            });
        }

        public void GetAttackRange(Map map, HashSet<Vector2Int> outputRange)
        {
            outputRange.Clear();

            Vector2Int? startLocation = map.GetCellContainingUnit(executor)?.location;
            if (startLocation == null)
            {
                Debug.LogWarning($"Tried to get action range for unit {executor}, but the unit is not on the map");
                return;
            }

            // Results come back through the shared MapUtilities.defaultWalkInfo, which the loop
            // below reads straight away.
            MapUtilities.GetTilesInRange(map, startLocation.Value, data.range, int.MaxValue, MapUtilities.AllTilesValid, MapUtilities.defaultWalkInfo);

            foreach (KeyValuePair<Vector2Int, MapUtilities.TileInfo> pair in MapUtilities.defaultWalkInfo)
            {
                if (pair.Key != startLocation)//don't allow player to target their own tile
                {
                    outputRange.Add(pair.Key);
                }
            }
        }

        public void GetTargetRange(Map map, Vector2Int targetCenter, HashSet<Vector2Int> output)
        {
            output.Clear();
            // The target tile stays in the output, so the preview uses the same tile query the
            // coroutine later runs around the target.
            MapUtilities.GetTilesInRange(map, targetCenter, data.radius, int.MaxValue, MapUtilities.AllTilesValid, MapUtilities.defaultWalkInfo);

            foreach (KeyValuePair<Vector2Int, MapUtilities.TileInfo> pair in MapUtilities.defaultWalkInfo)
            {
                output.Add(pair.Key);
            }
        }

        public override UnitActionInstance Create(CombatEncounterModel combatEncounterModel, List<UnitActionParameter> parameters)
        {
            UnitActionUtility.ValidateParameters(arguments, parameters);
            // Position 0 must be a TargetRadius parameter, and its target is the center of the
            // area.
            return new UnitInfernoActionInstance(this, executor, combatEncounterModel, parameters[0].targetRadius.target);
        }
    }

    public class UnitInfernoActionInstance : UnitActionInstance<UnitInfernoActionData>
    {
        private Vector2Int startLocation;
        private Vector2Int targetLocation;

        private static float animationDelay = 0.25f;
        private static float finalHoldTime = 0.75f;

        public UnitInfernoActionInstance(UnitInfernoAction action, CombatUnit executor, CombatEncounterModel combatEncounterModel, Vector2Int attackLocation) : base(action, executor, combatEncounterModel)
        {
            // Captured once at creation; ExecutePreDelay uses it to turn the executor toward the
            // target.
            startLocation = combatEncounterModel.map.GetCellContainingUnit(executor).location;
            targetLocation = attackLocation;
        }

        /// <summary>
        /// Only the pose and facing are set here; no damage or effects start until Execute runs the
        /// coroutine.
        /// </summary>
        public override void ExecutePreDelay()
        {
            executor.combatDisplay.SetCasting(SYVILIOCastingType.AOE);
            executor.motor.SetFacing(targetLocation - startLocation);
        }

        public override void Execute()
        {
            executor.StartCoroutine(SideEffectsCoroutine());
            state.value = State.Executing;
        }

        /// <summary>
        /// Only the "damage" event hurts. It hits whatever unit is in the effect's cell at that
        /// moment, with the amount rolled per event.
        /// </summary>
        private void OnAnimationEvent(string eventName, Vector2Int cell)
        {
            if (eventName == "damage")
            {
                CombatUnit unit = combatEncounterModel.map.GetCell(cell)?.unit;
                if (unit != null)
                {
                    float damage = UnityEngine.Random.Range(data.minDamage, data.maxDamage);
                    unit.actor.health.DealDamage(damage, executor.actor, executor.gameObject, Health.DamageType.Fire);
                }
            }
        }

        private IEnumerator SideEffectsCoroutine()
        {
            float elapsed = 0;

            // The foreach below reads this shared dictionary across frame yields, so nothing else
            // may refill it before the last cell is handled.
            MapUtilities.GetTilesInRange(combatEncounterModel.map, targetLocation, data.radius, int.MaxValue, MapUtilities.AllTilesValid, MapUtilities.defaultWalkInfo);

            UnitTimelineWaiter timelineWaiter = new UnitTimelineWaiter();

            foreach (KeyValuePair<Vector2Int, MapUtilities.TileInfo> pair in MapUtilities.defaultWalkInfo)
            {
                Map map = combatEncounterModel.map;
                Map.Cell cell = map.GetCell(pair.Key);

                // Cells absent from the map get no effect and add no stagger delay.
                if (cell != null)
                {
                    Vector3 cellPosition = map.CellToWorldCenterLocation(cell.location);
                    Poolable poolable = PoolManager.Instance.GetPool(data.spawnOnEachDamagedUnit).GetDeactivatedObject(null, true);
                    poolable.transform.position = cellPosition + Vector3.up * 0.5f;
                    poolable.gameObject.SetActive(true);

                    AnimationEventReceiver animEventReceiver = poolable.GetComponent<AnimationEventReceiver>();
                    // pair is a fresh variable on each iteration, so each subscription keeps its
                    // own cell.
                    animEventReceiver.OnAnimationEvent += x => OnAnimationEvent(x, pair.Key);

                    timelineWaiter.AddPlayable(poolable.GetComponent<PlayableDirector>());

                    // Restarted for each spawned cell, so effects appear at least animationDelay
                    // apart. With 5 cells in the area, the last one spawns no sooner than 1 second
                    // after the first.
                    elapsed = 0;
                    while (elapsed < animationDelay)
                    {
                        yield return null;
                        elapsed += Time.deltaTime;
                    }
                }
            }

            yield return timelineWaiter;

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

        /// <summary>
        /// Restores the attack flag and the None state only; damage already dealt is not returned.
        /// </summary>
        public override void Undo()
        {
            executor.hasAttack = true;
            state.value = State.None;
        }
    }
}
