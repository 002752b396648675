/*
 * Serializable player progress: whether the map has been seen, one phase for each story line, and
 * the party.
 */
using UnityEngine;

namespace SYVILIO.Meta
{
    [System.Serializable]
    public class PlayerData
    {
        public bool hasSeenMap;
        public GuardsPhase guardsPhase;
        public ThymeriaPhase thymeriaPhase;
        public BlackMarketPhase blackMarketPhase;
        public MagesPhase magesPhase;
        public Party party = new Party();
    }
}
