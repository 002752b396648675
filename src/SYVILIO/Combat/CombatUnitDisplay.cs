/*
 * Drives a combat unit's visuals. Initialize finds the animation controller on the same GameObject
 * and shows the weapon held in the unit's right-hand slot. The later calls are passed straight to
 * that controller. Initialize must run before ExecuteBasicAttack, SetMoving, SetIdle, SetCasting
 * or ResetCasting, because _anim is set only there.
 */
using System;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.Combat
{
    public class CombatUnitDisplay : MonoBehaviour
    {
        public HumanCombatAnimationController humanAnim;
        public VisualWeaponController weaponVis;
        ICombatAnimationController _anim;

        void OnValidate()
        {
            // Runs in the editor; both references are filled only from components on this same
            // GameObject.
            this.Autofill(ref humanAnim, autofillInSelf: true, autofillMode: AutofillMode.LookOnlyInSelf);
            this.Autofill(ref weaponVis, autofillInSelf: true, autofillMode: AutofillMode.LookOnlyInSelf);
        }

        /// <summary>
        /// A null weapon maps to Weapon.Type.None and null visuals; each target is updated only
        /// when its reference is set.
        /// </summary>
        public void SetWeapon(Weapon weapon)
        {
            if(humanAnim != null)
            {
                humanAnim.SetWeaponIndex(weapon?.type ?? Weapon.Type.None);
            }
            if (weaponVis != null)
            {
                weaponVis.SetWeapon(weapon?.combatVisuals);
            }
        }

        public void Initialize(CombatUnit combatUnit)
        {
            _anim = GetComponent<ICombatAnimationController>();
            _anim.Initialize(combatUnit);

            var equippedWeaponItemId = combatUnit.metaUnit.equipmentSlots.GetValue(EquipmentSlot.RightHand);
            // An empty slot clears the weapon; a valid item without a WeaponItemComponent leaves
            // the weapon as it was.
            if (equippedWeaponItemId.IsValid())
            {
                if (SYVILIODatabase.GetItem(equippedWeaponItemId).TryGetComponent<WeaponItemComponent>(out var weaponComponent))
                {
                    SetWeapon(weaponComponent.weapon);
                }
            }
            else
            {
                SetWeapon(null);
            }
        }

        public void ExecuteBasicAttack(Action OnHit)
        {
            _anim.ExecuteBasicAttack(OnHit);
        }

        public void SetMoving(float speed)
        {
            _anim.SetMoving(speed);
        }

        public void SetIdle()
        {
            _anim.SetIdle();
        }

        public void SetCasting(SYVILIOCastingType castType)
        {
            _anim.SetCasting(castType);
        }

        public void ResetCasting()
        {
            _anim.ResetCasting();
        }
    }
}
