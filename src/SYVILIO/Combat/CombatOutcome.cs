/*
 * Result of a combat encounter: still undetermined, won or lost.
 */
namespace SYVILIO.Combat
{
    public enum CombatOutcome
    {
        Undetermined,
        Won,
        Lost
    }
}
