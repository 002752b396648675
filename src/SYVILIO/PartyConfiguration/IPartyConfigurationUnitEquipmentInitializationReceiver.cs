using SYVILIO.Meta;

namespace SYVILIO.PartyConfiguration
{
    /// <summary>
    /// A part of the equipment menu that is told which slot is being changed; null means none.
    /// </summary>
    public interface IPartyConfigurationUnitEquipmentInitializationReceiver
    {
        void Initialize(EquipmentSlot? slot);
    }
}
