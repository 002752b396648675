/*
 * Serializable weapon data: the weapon's category, its attack power and the visual used in combat;
 * a new weapon starts as a sword with power 1.
 */
using UnityEngine;
using SYVILIO;
using SYVILIO.Combat;

namespace SYVILIO.Meta
{
    [System.Serializable]
    public class Weapon
    {
        [System.Serializable]
        public enum Type
        {
            Fist,
            Sword,
            Dagger,
            Axe,
            Spear,
            Bow,
            /// <summary>
            /// None is the last member and not the default; new weapons start as Sword.
            /// </summary>
            None,
        }

        public VisualWeapon combatVisuals;

        public Type type = Type.Sword;
        public int attackPower = 1;
    }
}
