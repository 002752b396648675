/*
 * Gives static access to combat prefabs and ability ids stored in one ScriptableObject. The asset
 * is loaded lazily from Resources under the name "CombatResources" on first use and cached after
 * that.
 */
using UnityEngine;

namespace SYVILIO.Combat
{
    [CreateAssetMenu(menuName = "SYVILIO/Resources/Combat Resources")]
    public class CombatResources : ScriptableObject
    {
        [SerializeField] private Poolable _damageNumberPrefab;
        [SerializeField] private CombatUnit _combatUnitPrefab;
        /// <summary>
        /// Ids of the default move, attack and end-turn abilities, exposed below as moveAbilityId,
        /// attackAbilityId and endTurnAbilityId.
        /// </summary>
        [SerializeField] private string _moveAbility;
        [SerializeField] private string _attackAbility;
        [SerializeField] private string _endTurnAbility;

        private static CombatResources _instance;

        public static Poolable damageNumberPrefab => Instance._damageNumberPrefab;

        public static CombatUnit combatUnitPrefab => Instance._combatUnitPrefab;

        public static string moveAbilityId => Instance._moveAbility;
        public static string attackAbilityId => Instance._attackAbility;
        public static string endTurnAbilityId => Instance._endTurnAbility;

        public static CombatResources Instance
        {
            get
            {
                // Uses Unity's object null check, so an unloaded asset is loaded again. If no
                // asset exists at that path, Resources.Load returns null and every static accessor
                // throws.
                if (!_instance)
                {
                    _instance = Resources.Load<CombatResources>("CombatResources");
                }
                return _instance;
            }
        }
    }

}
