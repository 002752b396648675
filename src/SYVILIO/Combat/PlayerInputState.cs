/*
 * Base for every player input state. It keeps the controller and the encounter model and declares
 * the IState enter, update and exit hooks. It also states whether the controller should track the
 * hovered cell while this state is on top.
 */
using Quaritec.StateMachine;

namespace SYVILIO.Combat
{
    public abstract class PlayerInputState : IState
    {
        public abstract bool allowCellSelection { get; }
        protected CombatEncounterModel combatEncounterModel;
        protected PlayerInputController playerInputController;
        protected PlayerInputModel playerInputModel => combatEncounterModel.playerInputModel;

        public PlayerInputState(
            PlayerInputController playerInputController,
            CombatEncounterModel combatEncounterModel
            )
        {
            this.playerInputController = playerInputController;
            this.combatEncounterModel = combatEncounterModel;
        }

        public abstract void OnEnterState(bool pushed);
        public abstract void Update();
        public abstract void OnExitState(bool popped);
    }
}
