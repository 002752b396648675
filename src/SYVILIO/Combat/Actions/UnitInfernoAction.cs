using System;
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

    /// <summary>
    /// Serialized settings: damage roll range, targeting range, effect radius and a speed value.
    /// </summary>
    [Serializable]
    public class UnitInfernoActionData
    {
        public Poolable spawnOnEachDamagedUnit;
        public float minDamage;
        public float maxDamage;
        public int range;
        public int radius;
        public int speed;
    }
}
