/*
 * Reads and edits a list of units held by reference, and notifies listeners after each equip.
 * GetUnit indexes the list directly, so an index out of range throws.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

namespace SYVILIO.Meta
{
    public class UnitQuerier
    {
        public UnityAction<int> OnUnitChanged;
        public UnityAction OnPartyChanged;

        public int unitCount
        {
            get
            {
                return this.party.Count;
            }
        }

        /// <summary>
        /// The constructor replaces this initial empty list with the caller's list, so edits made
        /// here change the caller's units.
        /// </summary>
        List<Unit> party = new List<Unit>();

        public UnitQuerier(List<Unit> party)
        {
            this.party = party;
        }

        public Unit GetUnit(int index)
        {
            return this.party[index];
        }

        public void Equip(int unitIndex, EquipmentSlot slot, ItemId itemId)
        {
            this.GetUnit(unitIndex).equipmentSlots.SetValue(slot, itemId);
            // The per-unit event fires before the party-wide one; either event may have no
            // listeners.
            this.OnUnitChanged?.Invoke(unitIndex);
            this.OnPartyChanged?.Invoke();
        }
    }
}
