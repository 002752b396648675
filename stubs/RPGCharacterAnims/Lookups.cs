// Stand-in for RPGCharacterAnims.Lookups (RPG Character Mecanim Animation Pack): the enums and animator parameter ids the game uses, written from the game's callers.
using UnityEngine;

namespace RPGCharacterAnims.Lookups
{
    /// <summary>Ids of the animator parameters, hashed from the controller's parameter names.</summary>
    public class AnimationParameters
    {
        public static readonly int Action = Animator.StringToHash("Action");
        public static readonly int LeftWeapon = Animator.StringToHash("LeftWeapon");
        public static readonly int RightWeapon = Animator.StringToHash("RightWeapon");
        public static readonly int Side = Animator.StringToHash("Side");
        public static readonly int Talking = Animator.StringToHash("Talking");
        public static readonly int Trigger = Animator.StringToHash("Trigger");
        public static readonly int TriggerNumber = Animator.StringToHash("TriggerNumber");
        public static readonly int Weapon = Animator.StringToHash("Weapon");
        public static readonly int WeaponSwitch = Animator.StringToHash("WeaponSwitch");
    }

    /// <summary>
    /// Value of the TriggerNumber parameter that goes with the one "Trigger" trigger. The values
    /// of AttackTrigger, CastEndTrigger and InstantSwitchTrigger are the package's; the others are
    /// this stand-in's own.
    /// </summary>
    public enum AnimatorTrigger
    {
        NoTrigger = 0,
        ActionTrigger = 2,
        AttackTrigger = 4,
        AttackCastTrigger = 5,
        CastTrigger = 9,
        CastEndTrigger = 11,
        GetHitTrigger = 12,
        InstantSwitchTrigger = 25,
    }

    /// <summary>Value of the Weapon parameter (the stance).</summary>
    public enum AnimatorWeapon
    {
        RELAX = -1,
        UNARMED = 0,
        TWOHANDSWORD = 1,
        TWOHANDSPEAR = 2,
        TWOHANDAXE = 3,
        TWOHANDBOW = 4,
        TWOHANDCROSSBOW = 5,
        STAFF = 6,
        ARMED = 7,
        RIFLE = 18,
    }

    /// <summary>
    /// Value of the LeftWeapon/RightWeapon parameters; two-handed weapons are 1..6. Only the
    /// members the game names are declared.
    /// </summary>
    public enum Weapon
    {
        Relax = -1,
        Unarmed = 0,
        TwoHandSword = 1,
        TwoHandSpear = 2,
        TwoHandBow = 4,
        TwoHandStaff = 6,
        RightSword = 9,
        RightMace = 11,
        RightDagger = 13,
    }

    /// <summary>Value of the Side parameter; Unchanged leaves it as it is.</summary>
    public enum Side
    {
        Unchanged = -1,
        None = 0,
        Left = 1,
        Right = 2,
        Dual = 3,
    }

    // The enums below are Action values; only the members the game names (and TalkType.Stop, the
    // default of the serialized talk field) are declared. The game names no emote: EmoteType is
    // only the type of a serialized field.
    public enum AttackCastType
    {
        Cast1 = 1,
    }

    public enum CastType
    {
        AOE1 = 1,
    }

    public enum EmoteType
    {
    }

    public enum HitType
    {
        Forward2 = 2,
        Back1 = 3,
        Left1 = 4,
        Right1 = 5,
    }

    public enum TalkType
    {
        Stop = 0,
        Talk = 1,
    }

    /// <summary>
    /// Attack animations per side and weapon. In the package this class sits in namespace
    /// RPGCharacterAnims; here it is in Lookups, which HumanCombatAnimationController imports.
    /// </summary>
    public static class AnimationData
    {
        /// <summary>
        /// A random attack number (1-based) valid for the weapon held on that side; 1 with a
        /// warning when the weapon has no attacks (Relax).
        /// </summary>
        public static int RandomAttackNumber(Side sideType, Weapon weapon)
        {
            int count = AttackCount(sideType, weapon);
            if (count == 0)
            {
                Debug.LogWarning($"RPGCharacterAnims: no attack animations for side {sideType} with weapon {weapon}");
                return 1;
            }

            return UnityEngine.Random.Range(1, count + 1);
        }

        private static int AttackCount(Side sideType, Weapon weapon)
        {
            if (weapon == Weapon.Relax)
            {
                return 0;
            }

            if (weapon >= Weapon.TwoHandSword && weapon <= Weapon.TwoHandStaff)
            {
                return 6;
            }

            // Unarmed or one-handed: three attacks for each hand, one pair for both.
            return sideType == Side.Dual ? 1 : 3;
        }
    }
}
