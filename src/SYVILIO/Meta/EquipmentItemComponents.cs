/*
 * Two item components: one marks an equipment type, the other carries a weapon.
 */
using UnityEngine;

namespace SYVILIO.Meta {
    public class EquippableItemComponent : IItemComponent {
        public EquipmentType equipmentType;
    }

    public class WeaponItemComponent : IItemComponent {
        public Weapon weapon;
    }
}
