using System;

namespace SYVILIO.Combat
{
    /// <summary>
    /// Animation calls CombatUnitDisplay passes on to the unit's model.
    /// </summary>
    public interface ICombatAnimationController
    {
        void Initialize(CombatUnit combatUnit);
        void ExecuteBasicAttack(Action OnHit);
        void SetMoving(float speed);
        void SetIdle();
        void SetCasting(SYVILIOCastingType castType);
        void ResetCasting();
    }
}
