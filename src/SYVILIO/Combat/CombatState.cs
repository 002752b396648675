/*
 * Phase of combat: uninitialized, not in combat, in combat or finished.
 */
namespace SYVILIO.Combat
{
    public enum CombatState
    {
        Uninitialized,
        NotInCombat,
        InCombat,
        Finished
    }
}
