/*
 * Declares a component with no fields or methods, so it adds no behavior.
 */
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class HoverTooltip : MonoBehaviour
    {
        
    }
}
