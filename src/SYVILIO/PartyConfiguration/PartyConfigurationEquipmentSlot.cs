/*
 * Shows what the selected unit holds in one fixed equipment slot and reports clicks on it. The
 * unit overview initializer hands the selected unit display to Initialize; while one is set,
 * change events for that same unit redraw the item. Clicks on the inner item cell are passed on
 * through OnClick with this component, which the unit overview menu turns into a slot selection.
 */
using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;
using UnityEngine.UI;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationEquipmentSlot : MonoBehaviour, IPartyConfigurationUnitOverviewInitializationReceiver
    {
        [SerializeField] private PartyConfigurationItemSlot itemSlot;
        [SerializeField] private PartyConfigurationViewModel viewModel;
        /// <summary>
        /// FormerlySerializedAs keeps values that scenes and prefabs saved under the old field name
        /// slot.
        /// </summary>
        [SerializeField, FormerlySerializedAs("slot")] private EquipmentSlot _slot;
        [SerializeField] private Button button;
        public UnityAction<PartyConfigurationEquipmentSlot> OnClick;

        public EquipmentSlot slot => _slot;

        void OnValidate()
        {
            AutofillComponentExtension.Autofill(this, ref itemSlot, true, AutofillMode.LookOnlyInSelf);
            AutofillComponentExtension.Autofill(this, ref button, true, AutofillMode.LookOnlyInSelf);
            AutofillComponentExtension.Autofill(this, ref viewModel, true, AutofillMode.LookEverywhere);
        }

        private PartyConfigurationUnit _unitDisplay;

        public void Initialize(PartyConfigurationUnit unitDisplay)
        {
            _unitDisplay = unitDisplay;
            if (unitDisplay != null)
            {
                viewModel.unitQuerier.OnUnitChanged += OnUnitChanged;
                RefreshItem();
            }
            else
            {
                viewModel.unitQuerier.OnUnitChanged -= OnUnitChanged;
            }
        }

        private void OnUnitChanged(int unitIndex)
        {
            // Unit change events carry only an index, so the slot redraws only when that index
            // resolves to the unit it is showing.
            if(_unitDisplay.unit == viewModel.unitQuerier.GetUnit(unitIndex))
            {
                RefreshItem();
            }
        }

        private void RefreshItem()
        {
            var id = _unitDisplay.unit.equipmentSlots.GetValue(_slot);
            Logger.LogVerbose($"{_unitDisplay.unit.name} has {id} equipped in {_slot}",this);
            itemSlot.Initialize(id);
            // Removing before adding leaves exactly one OnClickInternal handler, however often
            // RefreshItem runs.
            itemSlot.OnButtonClick -= OnClickInternal;
            itemSlot.OnButtonClick += OnClickInternal;
        }

        private void OnClickInternal(PartyConfigurationItemSlot slot)
        {
            OnClick?.Invoke(this);
        }
    }
}
