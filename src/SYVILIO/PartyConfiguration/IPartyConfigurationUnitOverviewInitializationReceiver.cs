namespace SYVILIO.PartyConfiguration
{
    /// <summary>
    /// A part of the unit overview that is told which unit it shows; null means none.
    /// </summary>
    public interface IPartyConfigurationUnitOverviewInitializationReceiver
    {
        void Initialize(PartyConfigurationUnit unitDisplay);
    }
}
