/*
 * Keeps a stack of states and notifies them as the top changes. OnExitState gets true when a state
 * is removed and false when it is only covered; OnEnterState gets true on a push and false when a
 * pop uncovers it.
 */
using System.Collections.Generic;

namespace Quaritec.StateMachine
{
    /// <summary>
    /// A simple implementation of a stack of states
    /// </summary>
    public class StateStack<T> where T : IState
    {
        public Stack<T> stack { get; private set; } = new Stack<T>();
        public int Count => stack.Count;

        public T Peek()
        {
            // Throws InvalidOperationException when the stack is empty, as Stack<T>.Peek does.
            return stack.Peek();
        }

        public void Push(T state)
        {
            if(stack.Count > 0) stack.Peek().OnExitState(false);
            stack.Push(state);
            state.OnEnterState(true);
        }

        public void FlushAllStates()
        {
            // Exits states from top to bottom, and none of them is re-entered while the stack
            // empties.
            while(stack.Count > 0)
            {
                stack.Peek().OnExitState(true);
                stack.Pop();
            }
        }

        public void PopState()
        {
            if(stack.Count > 0)
            {
                stack.Peek().OnExitState(true);
                stack.Pop();
            }
            // The newly uncovered state is told that it was revealed, not pushed.
            if (stack.Count > 0)
                stack.Peek().OnEnterState(false);
        }
    }
}
