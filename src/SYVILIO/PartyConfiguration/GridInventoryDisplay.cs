/*
 * Shows a sequence of item stacks as a grid of slot objects and reports which stack was clicked.
 * Awake gathers the slots already under this object and subscribes to their clicks. Initialize
 * binds items to slots by position, takes extra slots from a pool when there are more items than
 * slots, hides the rest, and then Layout places every slot in rows. Slots and itemStacks are both
 * filled in the same order from index 0, so a slot's list index is also the index of its item.
 */
using System;
using System.Collections;
using System.Collections.Generic;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class GridInventoryDisplay : MonoBehaviour
    {
        [SerializeField]
        private int columns = 5;
        [SerializeField]
        private float rowPadding = 16;

        public Action<ItemStack> OnItemSelected;

        /// <summary>
        /// Grows but never shrinks: slots beyond the current item count stay in the list,
        /// deactivated, for reuse.
        /// </summary>
        private List<PartyConfigurationItemSlot> slots = new List<PartyConfigurationItemSlot>();
        private List<ItemStack> itemStacks = new List<ItemStack>();

        private void Awake()
        {
            // The true argument includes inactive children, so slots hidden in the scene are
            // collected too.
            GetComponentsInChildren(true, slots);

            foreach(var slot in slots)
            {
                slot.OnButtonClick += OnItemSelectedInternal;
            }
        }

        public void Initialize(IEnumerable<ItemStack> itemsToDisplay)
        {
            int itemSlotIndex = 0;
            itemStacks.Clear();
            foreach(var item in itemsToDisplay)
            {
                PartyConfigurationItemSlot slot = null;
                if(itemSlotIndex < slots.Count)
                {
                    slot = slots[itemSlotIndex];
                }
                else
                {
                    // Pooled slots are subscribed here because Awake only subscribed the slots
                    // that existed at that time.
                    slot = PoolManager.Instance.GetPool(PartyConfigurationResources.inventorySlotPrefab).GetDeactivatedObject(transform, false).GetComponent<PartyConfigurationItemSlot>();
                    slot.OnButtonClick += OnItemSelectedInternal;

                    slots.Add(slot);
                }
                slot.Initialize(item);
                slot.gameObject.name = $"ItemSlot {itemSlotIndex}";
                slot.gameObject.SetActive(true);

                itemStacks.Add(item);

                itemSlotIndex++;
            }

            // Continues from the first unused index and deactivates every leftover slot.
            for (; itemSlotIndex < slots.Count; itemSlotIndex++)
            {
                slots[itemSlotIndex].gameObject.SetActive(false);
            }

            Layout();
        }

        private void OnItemSelectedInternal(PartyConfigurationItemSlot slot)
        {
            // Maps the clicked slot to its item through the shared index.
            var index = slots.IndexOf(slot);
            OnItemSelected?.Invoke(itemStacks[index]);
        }

        private void Layout()
        {
            var slotSize = (PartyConfigurationResources.inventorySlotPrefab.transform as RectTransform).rect.size;
            // Spreads the leftover width evenly between columns: a 600-wide panel with 100-wide
            // slots and 5 columns gives (600 - 500) / 4 = 25 between slots.
            var columnPadding = ((transform as RectTransform).rect.size.x - slotSize.x * columns) / (columns - 1);

            for (int index = 0; index < slots.Count; index++)
            {
                var rect = slots[index].transform as RectTransform;
                // Fills rows left to right: with 5 columns, index 7 lands in column 2 of row 1,
                // inset (100 + 25) * 2 = 250 from the left and one slot height plus rowPadding
                // from the top.
                var columnIndex = index % columns;
                var rowIndex = index / columns;

                rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Left, (slotSize.x + columnPadding) * columnIndex, slotSize.x);
                rect.SetInsetAndSizeFromParentEdge(RectTransform.Edge.Top, (slotSize.y + rowPadding) * rowIndex, slotSize.y);
            }
        }
    }
}
