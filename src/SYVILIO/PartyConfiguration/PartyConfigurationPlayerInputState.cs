/*
 * Base for the input states kept on PartyConfigurationPlayerInput's stack. Each state holds the
 * owning input component, so it can push or pop states, and the shared view model it writes
 * selections to.
 */
using Quaritec.StateMachine;

namespace SYVILIO.PartyConfiguration
{
    public abstract class PartyConfigurationPlayerInputState : IState
    {
        protected PartyConfigurationViewModel viewModel;
        protected PartyConfigurationPlayerInput playerInput;

        public PartyConfigurationPlayerInputState(PartyConfigurationPlayerInput playerInput, PartyConfigurationViewModel viewModel)
        {
            this.playerInput = playerInput;
            this.viewModel = viewModel;
        }

        public abstract void OnEnterState(bool pushed);

        public abstract void Update();

        public abstract void OnExitState(bool popped);
    }
}
