/*
 * Points a focus camera at the selected party member. Whenever the view model's state changes, it
 * moves the cameraFocus transform to the selected unit's display and enables the camera; when
 * nothing is selected, it disables the camera. It listens only to state changes, so the selection
 * is read at the moment the state changes.
 */
using Unity.Cinemachine;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationCameraController : MonoBehaviour
    {
        [SerializeField]
        private PartyConfigurationViewModel viewModel;
        [SerializeField]
        private CinemachineVirtualCameraBase unitFocusCamera;
        [SerializeField]
        private Transform cameraFocus;

        void OnValidate()
        {
            this.Autofill(ref viewModel, autofillMode: AutofillMode.LookEverywhere);
        }

        private void Start()
        {
            viewModel.state.OnValueChanged += OnStateChanged;
            // Runs once at start so the camera matches the initial state without waiting for a
            // change.
            OnStateChanged();
        }

        private void OnStateChanged()
        {
            PartyConfigurationUnit focus = null;
            if (viewModel.selectedPartyMemberIndex.value != null)
            {
                focus = viewModel.grid.GetUnitDisplay(viewModel.selectedPartyMemberIndex.value.Value);
                cameraFocus.transform.position = focus.transform.position;
            }
            unitFocusCamera.enabled = focus != null;
        }
    }
}
