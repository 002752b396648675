/*
 * Connects every equipment slot under this object to the player input, so clicking a slot pushes
 * the equipment state for that slot's EquipmentSlot value.
 */
using Quaritec.StateMachine;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationUnitOverviewMenu : MonoBehaviour
    {
        [SerializeField] private PartyConfigurationPlayerInput playerInput;

        void OnValidate()
        {
            AutofillComponentExtension.Autofill(this, ref playerInput, true, AutofillMode.LookEverywhere);
        }

        private void Start()
        {
            // Slots are found once in Start; slots added afterwards are not wired.
            var equipmentSlots = GetComponentsInChildren<PartyConfigurationEquipmentSlot>();
            foreach(var equipmentSlot in equipmentSlots)
            {
                equipmentSlot.OnClick += OnEquipmentSlotClick;
            }
        }

        private void OnEquipmentSlotClick(PartyConfigurationEquipmentSlot equipmentSlot)
        {
            playerInput.OnEquipmentSlotSelected(equipmentSlot.slot);
        }
    }
}
