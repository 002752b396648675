/*
 * Asset wrapper that lets a PlayerData be created and edited as a project asset.
 */
using UnityEngine;

namespace SYVILIO.Meta
{
    [CreateAssetMenu(menuName = "SYVILIO/Player Data")]
    public class PlayerDataAsset : ScriptableObject
    {
        public PlayerData playerData = new PlayerData();
    }
}
