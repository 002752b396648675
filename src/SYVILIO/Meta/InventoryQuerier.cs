/*
 * Tracks counts for an inventory list that it shares with the caller, and keeps an index from each
 * item id to the positions of that item's stacks. Adding fills stacks up to a cap of 99 and
 * creates new stacks as needed. Removing drains stacks and deletes any that become empty. Every
 * change to the list goes through AddNewItemStack or RemoveItemStack so that the index stays
 * correct. The public add and remove methods raise OnInventoryChanged.
 */
using System.Collections;
using System.Collections.Generic;
using System;
using Sirenix.OdinInspector;
using UnityEngine;
using UnityEngine.Events;

namespace SYVILIO.Meta {
    public class InventoryQuerier {
        public const int MaxStackSize = 99;

        public delegate bool ItemFilterDelegate(ItemId itemId);
        public UnityAction OnInventoryChanged;

        Logger logger;

        List<ItemStack> inventory = new List<ItemStack>();
        /// <summary>
        /// Invariant: each list holds the positions in inventory of the stacks with that id, in the
        /// order the stacks were added.
        /// </summary>
        Dictionary<ItemId, List<int>> itemIdToStacks = new Dictionary<ItemId, List<int>>();

        /// <summary>
        /// The list passed in is kept by reference, so changes made here show up in the caller's
        /// list.
        /// </summary>
        public InventoryQuerier(List<ItemStack> inventory) {
            logger = new Logger(null, "InventoryQuerier");
            this.inventory = inventory;

            for (int i = 0; i < inventory.Count; i++) {
                ItemStack itemStack = inventory[i];
                List<int> stacksForItem;
                if (!itemIdToStacks.TryGetValue(itemStack.itemId, out stacksForItem)) {
                    stacksForItem = new List<int>();
                    itemIdToStacks.Add(itemStack.itemId, stacksForItem);
                }
                stacksForItem.Add(i);
            }
        }

        /// <summary>
        /// Sums itemCount over every stack of the id, and returns 0 for ids that have no entry.
        /// </summary>
        public int GetCountOfItem(ItemId itemId) {
            int count = 0;
            List<int> stacksOfItem;
            if (!itemIdToStacks.TryGetValue(itemId, out stacksOfItem)) {
                return count;
            }

            foreach (int idx in stacksOfItem) {
                count += inventory[idx].itemCount;
            }
            return count;
        }

        public void AddItem(ItemId itemId, int amountToAdd) {
            logger.LogVerbose($"Add {amountToAdd} of {itemId}");
            // The event fires only when the first step of the add reports true.
            if(AddItem(itemId, amountToAdd, 0)) {
                OnInventoryChanged?.Invoke();
            }
        }

        /// <summary>
        /// Each call fills one stack and then recurses with the remainder, and depth limits the
        /// recursion to 1000 levels.
        /// </summary>
        public bool AddItem(ItemId itemId, int amountToAdd, int depth = 0) {
            if (depth > 1000) {
                Debug.LogError("Max depth exceeded");
                return false;
            }

            if (amountToAdd == 0) {
                return false;
            }

            if(!itemId.IsValid()) {
                logger.LogError("Null itemId passed to AddItem!");
                return false;
            }

            bool stackable = SYVILIODatabase.GetItem(itemId).isStackable;
            
            ItemStack destinationStack = null;
            if (stackable) {
                List<int> stacksForItem;
                if (!itemIdToStacks.TryGetValue(itemId, out stacksForItem)) {
                    // Item doesn't exist in inventory
                    destinationStack = AddNewItemStack(itemId);
                } else {
                    // Find a stack with enough space
                    for (int i = 0; i < stacksForItem.Count; i++) {
                        ItemStack stack = inventory[stacksForItem[i]];
                        // Check if can accept
                        if (stack.itemCount < MaxStackSize) {
                            destinationStack = stack;
                        }
                    }

                    // Create new stack
                    if (destinationStack == null) {
                        destinationStack = AddNewItemStack(itemId);
                    }
                }
            } else {
                destinationStack = AddNewItemStack(itemId);
            }

            // Example: a stack holding 95 receives 10, so it takes 4 and the remaining 6 recurse
            // into a new stack. A non-stackable item gets one new stack per unit, so adding 3
            // creates three stacks.
            int amountForStack = stackable ? Mathf.Min(MaxStackSize - destinationStack.itemCount, amountToAdd) : 1;
            destinationStack.itemCount += amountForStack;

            if (amountForStack < amountToAdd) {
                AddItem(itemId, amountToAdd - amountForStack, depth + 1);
            }
            
            return true;
        }

        /// <summary>
        /// Takes from the newest stack first and removes stacks that reach zero. Asking for more
        /// than is held stops once the id's list is empty.
        /// </summary>
        public void RemoveItem(ItemId itemId, int amountToRemove) {
            logger.LogVerbose($"Remove {amountToRemove} of {itemId}");
            List<int> stacksForItem;
            if (!itemIdToStacks.TryGetValue(itemId, out stacksForItem) || stacksForItem.Count == 0) {
                Debug.LogError($"Tried to remove items of type {itemId} but there are no such items in the inventory");
                return;
            }
            int depth = 0;
            // Starts from the last index in the list, which is the newest stack, and moves to
            // earlier stacks as each one empties.
            while (amountToRemove > 0 && stacksForItem.Count > 0) {
                int stackIdx = stacksForItem[stacksForItem.Count - 1];
                ItemStack stack = inventory[stackIdx];
                int stackAmountToRemove = Mathf.Min(stack.itemCount, amountToRemove);

                stack.itemCount -= stackAmountToRemove;

                if (stack.itemCount <= 0) {
                    RemoveItemStack(stackIdx);
                }

                amountToRemove -= stackAmountToRemove;

                depth++;
                if (depth > 1000) {
                    Debug.LogError("Infinite loop detected, breaking out");
                    break;
                }
            }

            OnInventoryChanged?.Invoke();
        }

        /// <summary>
        /// Deleting a stack shifts every later stack down by one place, so the stored positions
        /// must move with it.
        /// </summary>
        void RemoveItemStack(int index) {
            ItemStack stack = inventory[index];
            itemIdToStacks.TryGetValue(stack.itemId, out List<int> stacksForItem);

            inventory.RemoveAt(index);
            // Remove takes out the stored value that equals index, not the entry at that position.
            stacksForItem.Remove(index);

            // Every id's positions above the removed slot are reduced by one, e.g. after removing
            // slot 2, slot 5 becomes 4.
            foreach(var kvp in itemIdToStacks) {
                for (int i = 0; i < kvp.Value.Count; i++) {
                    if(kvp.Value[i] > index) {
                        kvp.Value[i] -= 1;
                    }
                }
            }
        }

        /// <summary>
        /// The new stack starts at count 0 and is appended, so its position is inventory.Count
        /// before the Add.
        /// </summary>
        ItemStack AddNewItemStack(ItemId itemId) {
            ItemStack stack = new ItemStack();
            stack.itemId = itemId;
            stack.itemCount = 0;
            
            List<int> stacksForItem;
            if(!itemIdToStacks.TryGetValue(itemId, out stacksForItem)) {
                stacksForItem = new List<int>();
                itemIdToStacks.Add(itemId, stacksForItem);
            }
            stacksForItem.Add(inventory.Count);
            inventory.Add(stack);
            
            return stack;
        }

        /// <summary>
        /// Evaluated lazily: the filter runs only as the caller enumerates, and the stacks are the
        /// same objects that are in the inventory.
        /// </summary>
        public IEnumerable<ItemStack> GetAllItemsMatching(ItemFilterDelegate filter) {
            foreach (ItemStack stack in inventory) {
                if (filter(stack.itemId)) {
                    yield return stack;
                }
            }
        }
    }
}
