/*
 * A settings asset, loaded on first use from a Resources asset named PartyConfigurationResources
 * and then cached, that gives static access to the inventory slot prefab.
 */
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    [CreateAssetMenu(menuName = "SYVILIO/Resources/PartyConfiguration Resources")]
    public class PartyConfigurationResources : ScriptableObject
    {
        [SerializeField]
        private Poolable _inventorySlotPrefab;
        public static Poolable inventorySlotPrefab => Instance._inventorySlotPrefab;

        private static PartyConfigurationResources _instance;

        public static PartyConfigurationResources Instance
        {
            get
            {
                // Unity's bool check also treats a destroyed asset as missing, so the asset is
                // loaded again.
                if (!_instance)
                {
                    _instance = Resources.Load<PartyConfigurationResources>("PartyConfigurationResources");
                }
                return _instance;
            }
        }
    }
}
