/*
 * Holds the hovered party member index as a reactive value that starts at null, meaning none.
 */
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationOverviewViewModel : MonoBehaviour
    {
        public Reactable<int?> hoveredPartyMemberIndex { get; private set; } = new Reactable<int?>(null);
    }
}
