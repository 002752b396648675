/*
 * Serializable unit data kept between battles: name, level and base stats, experience per job,
 * learned abilities with their levels, job and special-unit ids, and the item in each equipment
 * slot. Ids are plain strings that are resolved elsewhere.
 */
using System.Collections.Generic;
using UnityEngine.Events;
using UnityEngine;

namespace SYVILIO.Meta
{
    [System.Serializable]
    public class Unit
    {
        [System.Serializable]
        public struct JobXP
        {
            /// <summary>
            /// Experience earned toward one job, which is identified by its id.
            /// </summary>
            public string jobId;
            public int xp;
        }

        
        [System.Serializable]
        public struct LearnedAbility
        {
            public string abilityId;
            public int level;
        }
        
        public int xp;

        public override string ToString()
        {
            return "meta unit: " + this.name;
        }
        
        public string name = "Unit";
        public bool canAttack = true;

        [Header("Stats")]
        public int level = 1;
        public List<JobXP> jobExperience = new List<JobXP>();
        public int health = 32;
        public int mana = 32;
        public int physicalPower = 10;
        public int physicalDefense = 10;
        public int magicPower = 10;
        public int magicDefense = 10;
        public int move = 3;
        public int speed = 10;
        /// <summary>
        /// Special unit id; an empty value means none. When this id resolves, UnitUtility uses the
        /// special unit's display model instead of the job's.
        /// </summary>
        public string specialUnit = "";

        /// <summary>
        /// Job ids are resolved through SYVILIODatabase. An empty string means no job.
        /// </summary>
        public string primaryJobId = "";
        public string secondaryJobId = "";
        public List<LearnedAbility> learnedAbilities = new List<LearnedAbility>();
        
        [System.Serializable]
        public class EquipmentSlotMap : EnumMap<EquipmentSlot, ItemId>
        {
        }
        
        /// <summary>
        /// The empty subclass fixes the generic map's type arguments, so the field has a plain
        /// non-generic type.
        /// </summary>
        public EquipmentSlotMap equipmentSlots = new EquipmentSlotMap();
    }
}
