/*
 * Routes player input on the party configuration screen through a stack of input states, where
 * only the top state gets Update each frame. Start pushes the party overview state.
 * GoToUnitOverview and OnEquipmentSlotSelected push deeper states, and PopState goes back to the
 * state beneath.
 */
using Quaritec.StateMachine;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationPlayerInput : MonoBehaviour
    {
        private StateStack<PartyConfigurationPlayerInputState> stack = new StateStack<PartyConfigurationPlayerInputState>();

        [SerializeField] PartyConfigurationViewModel viewModel;
        public Camera mainCamera { get; private set; }

        void OnValidate()
        {
            AutofillComponentExtension.Autofill(this, ref viewModel, true, AutofillMode.LookEverywhere);
        }

        private void Awake()
        {
            // Cached once in Awake, so a camera that becomes main later is not picked up.
            mainCamera = Camera.main;
        }

        private void Start()
        {
            stack.Push(new PartyConfigurationPlayerInputPartyOverviewState(this, viewModel));
        }

        private void Update()
        {
            if (stack.Count > 0)
            {
                stack.Peek().Update();
            }
        }

        public void GoToUnitOverview()
        {
            stack.Push(new PartyConfigurationPlayerInputUnitOverviewState(this, viewModel));
        }

        public void OnEquipmentSlotSelected(EquipmentSlot slot)
        {
            stack.Push(new PartyConfigurationPlayerInputUnitEquipmentState(this, viewModel, slot));
        }

        public void PopState()
        {
            stack.PopState();
        }
    }
}
