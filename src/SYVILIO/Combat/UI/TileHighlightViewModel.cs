using System;
using UnityEngine;

namespace SYVILIO.Combat.UI
{
    /// <summary>
    /// One cell to highlight and how. Compared by value, so a set holds each cell and type once.
    /// </summary>
    public struct TileHighlightViewModel : IEquatable<TileHighlightViewModel>
    {
        public Vector2Int cellLocation;
        public TileHighlight.Type highlightType;

        public bool Equals(TileHighlightViewModel other)
        {
            return cellLocation == other.cellLocation && highlightType == other.highlightType;
        }

        public override bool Equals(object obj)
        {
            return obj is TileHighlightViewModel other && Equals(other);
        }

        public override int GetHashCode()
        {
            return HashCode.Combine(cellLocation, highlightType);
        }
    }
}
