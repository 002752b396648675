/*
 * Wraps a Party with a unit querier and an inventory querier, each built on the party's own lists,
 * and moves items between inventory and equipment.
 */
using UnityEngine;
using UnityEngine.Events;

namespace SYVILIO.Meta
{
    public class PartyQuerier
    {

        public UnitQuerier unitQuerier;
        public InventoryQuerier inventoryQuerier;
        public Party party;
        
        public PartyQuerier(Party party)
        {
            this.party = party;
            this.unitQuerier = new UnitQuerier(this.party.units);
            this.inventoryQuerier = new InventoryQuerier(this.party.inventory);
        }

        public void EquipFromInventory(int unitIndex, EquipmentSlot slot, ItemId itemId)
        {
            // Any item already in the slot goes back to the inventory first, then the new item is
            // taken out of the inventory and equipped. Example: equipping an axe over a sword adds
            // one sword and removes one axe.
            ItemId oldItemForSlot = this.unitQuerier.GetUnit(unitIndex).equipmentSlots.GetValue(slot);
            if (oldItemForSlot.IsValid())
            {
                this.inventoryQuerier.AddItem(oldItemForSlot,1);
            }
            this.inventoryQuerier.RemoveItem(itemId, 1);
            this.unitQuerier.Equip(unitIndex, slot, itemId);
        }
    }
}
