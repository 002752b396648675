/*
 * Moves a marker to the selected party member, or to the hovered one when nothing is selected, and
 * deactivates it when there is neither. Changes from the view model set a target just above the
 * unit, and Update glides toward it. The first placement in Start and any placement for a selected
 * unit snap there instead. The corner graphics show only while hovering.
 */
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationOverviewSelectionIndicator : MonoBehaviour
    {
        [SerializeField]
        private PartyConfigurationViewModel viewModel;
        [SerializeField]
        private GameObject cornerContainer;

        /// <summary>
        /// Target set by OnSelectionChanged and chased each frame by Update.
        /// </summary>
        private Vector3 desiredPosition = Vector3.zero;

        /// <summary>
        /// Current speed carried between frames by SmoothDamp; it is cleared on a snap so no old
        /// motion carries over.
        /// </summary>
        private Vector3 velocity = Vector3.zero;

        void OnValidate()
        {
            this.Autofill(ref viewModel, autofillMode: AutofillMode.LookEverywhere);
        }

        private void Start()
        {
            viewModel.state.OnValueChanged += OnSelectionChanged;
            viewModel.selectedPartyMemberIndex.OnValueChanged += OnSelectionChanged;
            viewModel.overview.hoveredPartyMemberIndex.OnValueChanged += OnSelectionChanged;

            OnSelectionChanged(animate: false);
        }

        private void OnSelectionChanged()
        {
            OnSelectionChanged(animate: true);
        }

        private void OnSelectionChanged(bool animate)
        {
            // Stays -1 when neither index is set, which hides the marker below.
            int selectionIndex = -1;
            if (viewModel.selectedPartyMemberIndex.value != null)
            {
                animate = false; //never animate the selection after selecting a unit
                cornerContainer.SetActive(false);
                selectionIndex = viewModel.selectedPartyMemberIndex.value.Value;
            }
            else if (viewModel.overview.hoveredPartyMemberIndex.value != null)
            {
                cornerContainer.SetActive(true);
                selectionIndex = viewModel.overview.hoveredPartyMemberIndex.value.Value;
            }

            if(selectionIndex < 0)
            {
                gameObject.SetActive(false);
                return;
            }
            gameObject.SetActive(true);

            // GetUnitDisplay gives null for an index with no display, which also hides the marker.
            var selectedUnit = viewModel.grid.GetUnitDisplay(selectionIndex);
            if(selectedUnit == null)
            {
                gameObject.SetActive(false);
                return;
            }

            // Lifts the target 0.1 units so the marker sits slightly above the unit's position.
            desiredPosition = selectedUnit.transform.position + (Vector3.up * 0.1f);
            if (!animate)
            {
                transform.position = desiredPosition;
                velocity = Vector3.zero;
            }
        }

        private void Update()
        {
            // 0.04 is SmoothDamp's smooth time in seconds, roughly how long the marker takes to
            // reach its target. Update does not run while the object is inactive, so the marker
            // resumes from its last position when it shows again.
            transform.position = Vector3.SmoothDamp(transform.position, desiredPosition, ref velocity, 0.04f);
        }
    }
}
