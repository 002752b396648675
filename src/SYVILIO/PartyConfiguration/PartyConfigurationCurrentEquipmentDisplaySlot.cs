/*
 * Shows the item that the selected party member has in the equipment slot being edited, or an
 * empty cell when no slot is chosen. The equipment change menu calls Initialize on each refresh
 * and passes the view model's selected slot.
 */
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationCurrentEquipmentDisplaySlot : MonoBehaviour, IPartyConfigurationUnitEquipmentInitializationReceiver
    {
        [SerializeField] private PartyConfigurationViewModel viewModel;
        [SerializeField] private PartyConfigurationPlayerInput playerInput;
        [SerializeField] private PartyConfigurationItemSlot itemSlot;

        public void Initialize(EquipmentSlot? slot)
        {
            if (slot == null)
            {
                itemSlot.InitializeEmpty();
            }
            else
            {
                // Needs a selected party member: calling Value on a null int? throws, so this
                // branch relies on a member being selected whenever a slot is.
                var itemId = viewModel.grid.GetUnitDisplay(viewModel.selectedPartyMemberIndex.value.Value).unit.equipmentSlots.GetValue(slot.Value);
                itemSlot.Initialize(itemId);
            }
        }

        void OnValidate()
        {
            AutofillComponentExtension.Autofill(this, ref viewModel, true, AutofillMode.LookEverywhere);
            AutofillComponentExtension.Autofill(this, ref playerInput, true, AutofillMode.LookEverywhere);
        }
    }
}
