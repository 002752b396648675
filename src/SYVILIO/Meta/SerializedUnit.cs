/*
 * Asset wrapper that holds one Unit, so units can be authored as project assets.
 */
using UnityEngine;

namespace SYVILIO.Meta
{
    [CreateAssetMenu(menuName = "SYVILIO/Meta Unit")]
    public class SerializedUnit : ScriptableObject
    {
        public Unit unit = new Unit();
    }
}
