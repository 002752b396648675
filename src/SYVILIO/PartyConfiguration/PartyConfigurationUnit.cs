/*
 * Represents one party member slot in the overview. Initialize looks up the unit by index,
 * instantiates its display model under unitDisplayContainer, fills the attached HP label and
 * subscribes to the view model's hovered and selected indexes. Selection decides visibility, and
 * hover or selection decides the look: white and animating versus grey and frozen.
 */
using SYVILIO.Meta;
using SYVILIO.Shared;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationUnit : MonoBehaviour
    {
        public enum State
        {
            Unhovered,
            Hovered,
        }

        [SerializeField]
        private PartyConfigurationUnitAttachedInfo infoDisplay;
        [SerializeField]
        private Transform unitDisplayContainer;

        private PartyConfigurationViewModel viewModel;
        public Unit unit { get; private set; }
        public int unitIndex { get; private set; }
        public UnitDisplay unitDisplay { get; private set; }

        /// <summary>
        /// The last look applied by SetState.
        /// </summary>
        public State state { get; private set; }

        void OnValidate()
        {
            this.Autofill(ref infoDisplay);
        }
        
        public void Initialize(PartyConfigurationViewModel viewModel, int unitIndex)
        {
            unit = viewModel.unitQuerier.GetUnit(unitIndex);
            this.viewModel = viewModel;
            this.unitIndex = unitIndex;
            var prefab = UnitUtility.GetUnitDisplayForUnit(unit);
            unitDisplay = Instantiate(prefab, unitDisplayContainer);
            unitDisplay.transform.localPosition = Vector3.zero;
            infoDisplay.Initialize(unit);

            viewModel.overview.hoveredPartyMemberIndex.OnValueChanged += OnHoveredUnitChanged;
            viewModel.selectedPartyMemberIndex.OnValueChanged += OnSelectedUnitChanged;
            // Applies both handlers once so the slot matches the view model at the time it is
            // created.
            OnSelectedUnitChanged();
            OnHoveredUnitChanged();
        }

        private void OnSelectedUnitChanged()
        {
            // Once a member is selected, only that member's slot stays active; with no selection,
            // all slots show.
            if(viewModel.selectedPartyMemberIndex.value != null)
            {
                gameObject.SetActive(viewModel.selectedPartyMemberIndex.value == unitIndex);
            }
            else
            {
                gameObject.SetActive(true);
            }
            // The HP label shows only while nothing is selected.
            infoDisplay.gameObject.SetActive(viewModel.selectedPartyMemberIndex.value == null);
        }

        private void OnHoveredUnitChanged()
        {
            // Comparing an int? with an int is false when the index is null, so a null index never
            // matches.
            if(viewModel.selectedPartyMemberIndex.value == unitIndex || viewModel.overview.hoveredPartyMemberIndex.value == unitIndex)
            {
                SetState(State.Hovered);
            }
            else
            {
                SetState(State.Unhovered);
            }
        }

        private void SetState(State newState)
        {
            switch (newState)
            {
                case State.Unhovered:
                    unitDisplay.colorModifier.SetColor(Color.grey);
                    // Speed 0 freezes the animation on its current frame rather than resetting it.
                    unitDisplay.animator.speed = 0;
                    break;
                // Any other value falls through to the hovered look.
                default:
                case State.Hovered:
                    unitDisplay.colorModifier.SetColor(Color.white);
                    unitDisplay.animator.speed = 1;
                    break;

            }

            state = newState;
        }
    }
}
