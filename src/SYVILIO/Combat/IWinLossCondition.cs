namespace SYVILIO.Combat
{
    /// <summary>
    /// Decides the outcome of an encounter by calling EndCombat on the model it is given.
    /// </summary>
    public interface IWinLossCondition
    {
        void Initialize(CombatEncounterModel model);
    }
}
