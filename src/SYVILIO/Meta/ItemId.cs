/*
 * A serializable item key wrapping a string id. Equality and hashing use that string, and a null
 * id equals another null id and hashes to 0. Ordering uses string.Compare, which is
 * culture-sensitive. ToString shows the item's name from SYVILIODatabase when one exists.
 */
using System;

namespace SYVILIO.Meta
{
    [Serializable]
    public struct ItemId : IEquatable<ItemId>, IComparable<ItemId>
    {
        public string id;
        
        public bool IsValid()
        {
            // Null and empty ids both count as invalid.
            return !string.IsNullOrEmpty(id);
        }
        
        public bool Equals(ItemId other)
        {
            return string.Equals(id, other.id);
        }
        
        public int CompareTo(ItemId other)
        {
            return string.Compare(id, other.id);
        }
        
        public override int GetHashCode()
        {
            return id?.GetHashCode() ?? 0;
        }
        
        public override bool Equals(object obj)
        {
            if (obj is ItemId casted) return Equals(casted);
            return false;
        }

        public override string ToString()
        {
            if (SYVILIODatabase.Instance != null) return $"ItemId {SYVILIODatabase.GetItem(id)?.name ?? "<none>"}";
            return $"ItemId {id}";
        }
    }
}
