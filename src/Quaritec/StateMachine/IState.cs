namespace Quaritec.StateMachine
{
    /// <summary>
    /// A state of a StateStack. pushed is true when first pushed and false when uncovered again;
    /// popped is true when removed and false when only covered by another state.
    /// </summary>
    public interface IState
    {
        void OnEnterState(bool pushed);
        void OnExitState(bool popped);
    }
}
