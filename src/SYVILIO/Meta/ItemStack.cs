/*
 * A serializable item id with a count that defaults to 1. It reports whether the item is
 * stackable, and returns false for invalid ids or when the database lookup gives null.
 */
using System;

using UnityEngine;

namespace SYVILIO.Meta {
    [Serializable]
    public class ItemStack {
        public ItemId itemId;
        public int itemCount = 1;

        public bool ItemIsStackable() {
            if (itemId.IsValid()) {
                var item = SYVILIODatabase.GetItem(itemId);
                if (item != null && item.isStackable) return true;
            }

            return false;
        }
    }
}
