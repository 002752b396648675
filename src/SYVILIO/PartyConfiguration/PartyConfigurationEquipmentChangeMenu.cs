/*
 * Drives the equipment change panel. When a slot is selected in the view model, it shows the
 * selected member's current item for that slot, fills the inventory grid with the items that fit
 * it, and equips an inventory item when the player clicks it. While a slot is selected, inventory
 * and party changes redraw the panel; clearing the slot detaches those handlers. Receivers are
 * collected once in Start from the children, so any receiver added later is not refreshed.
 */
using System.Collections.Generic;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationEquipmentChangeMenu : MonoBehaviour
    {
        [SerializeField] private PartyConfigurationViewModel viewModel;
        [SerializeField] GridInventoryDisplay inventoryDisplay;
        private List<IPartyConfigurationUnitEquipmentInitializationReceiver> _initReceivers = new List<IPartyConfigurationUnitEquipmentInitializationReceiver>();

        void OnValidate()
        {
            AutofillComponentExtension.Autofill(this, ref viewModel, true, AutofillMode.LookEverywhere);
        }

        void Start()
        {
            viewModel.selectedEquipmentSlot.OnValueChanged += OnSelectedEquipmentSlot;
            inventoryDisplay.OnItemSelected += OnItemSelected;
            GetComponentsInChildren(_initReceivers);
        }

        private void OnSelectedEquipmentSlot()
        {
            // A selected slot subscribes RefreshAll to inventory and party changes so edits
            // elsewhere redraw the panel; a null selection removes those handlers.
            if (viewModel.selectedEquipmentSlot.value != null)
            {
                viewModel.inventoryQuerier.OnInventoryChanged += RefreshAll;
                viewModel.unitQuerier.OnPartyChanged += RefreshAll;
            }
            else
            {
                viewModel.inventoryQuerier.OnInventoryChanged -= RefreshAll;
                viewModel.unitQuerier.OnPartyChanged -= RefreshAll;
            }

            // Runs for both branches, so a cleared selection also sends null to every receiver,
            // which then shows an empty cell.
            RefreshAll();
        }

        private void RefreshAll()
        {
            foreach(var initReceiver in _initReceivers)
            {
                initReceiver.Initialize(viewModel.selectedEquipmentSlot.value);
            }

            // The inventory grid is refilled only while a slot is selected; with no slot, this
            // method leaves its contents untouched.
            if (viewModel.selectedEquipmentSlot.value != null)
            {
                InventoryQuerier.ItemFilterDelegate filter = GetEquipmentSlotFilter(viewModel.selectedEquipmentSlot.value.Value);
                inventoryDisplay.Initialize(viewModel.inventoryQuerier.GetAllItemsMatching(filter));
            }

            
        }

        private void OnItemSelected(ItemStack itemStack)
        {
            // Equips only when both a member and a slot are selected; either nullable being null
            // makes its pattern fail and skips the call. Example: member 2 with Armor selected
            // equips the clicked stack's item id into that member's armor slot.
            if (viewModel.selectedPartyMemberIndex.value is int unitIndex)
            {
                if(viewModel.selectedEquipmentSlot.value is EquipmentSlot slot)
                {
                    viewModel.partyQuerier.EquipFromInventory(unitIndex, slot, itemStack.itemId);
                }
            }
        }

        /// <summary>
        /// Maps a slot to an item-id predicate. Both hand slots share IsWeaponOrShield and both
        /// accessory slots share IsAccessory. Any other slot value yields a null filter.
        /// </summary>
        private InventoryQuerier.ItemFilterDelegate GetEquipmentSlotFilter(EquipmentSlot slot)
        {
            switch (slot)
            {
                case EquipmentSlot.RightHand:
                case EquipmentSlot.LeftHand:
                    return IsWeaponOrShield;

                case EquipmentSlot.Armor:
                    return IsArmor;

                case EquipmentSlot.Accessory1:
                case EquipmentSlot.Accessory2:
                    return IsAccessory;
            }

            return null;
        }

        private bool IsWeaponOrShield(ItemId itemId)
        {
            // Items without an EquippableItemComponent, such as consumables, fit no slot.
            var eItem = SYVILIODatabase.GetItem(itemId).GetComponent<EquippableItemComponent>();
            return eItem?.equipmentType is EquipmentType.Weapon or EquipmentType.Shield;
        }

        private bool IsArmor(ItemId itemId)
        {
            var eItem = SYVILIODatabase.GetItem(itemId).GetComponent<EquippableItemComponent>();
            return eItem?.equipmentType is EquipmentType.Armor;
        }

        private bool IsAccessory(ItemId itemId)
        {
            var eItem = SYVILIODatabase.GetItem(itemId).GetComponent<EquippableItemComponent>();
            return eItem?.equipmentType is EquipmentType.Accessory;
        }
    }
}
