/*
 * Casting pose a unit's animation controller is told to play through SetCasting.
 */
namespace SYVILIO.Combat
{
    public enum SYVILIOCastingType
    {
        Attack,
        AOE
    }
}
