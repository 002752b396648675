using UnityEngine;

namespace SYVILIO.Combat
{
    /// <summary>
    /// Where a Map reads its grid from. StaticMapData implements these members explicitly, so the
    /// interface must hold exactly these.
    /// </summary>
    public interface IMapDataSource
    {
        Vector2Int size { get; }
        Vector2 cellSize { get; }
        int maximumPlayerUnitsAllowed { get; }

        bool IsCellTraversable(Vector2Int cellLocation);
        bool CanPlaceInitialUnitOnCell(Vector2Int cellLocation);
        int HeightAtCell(Vector2Int cellLocation);
    }
}
