/*
 * Collects an action's arguments one at a time through a stack of argument sub-states: one per
 * argument already chosen, plus the one being chosen. Each sub-state reports through
 * OnArgGathered, which records the parameter and either pushes the next sub-state or hands off the
 * finished action. An action with positive speed is created, run up to its delay and queued on the
 * encounter, and the active unit loses its attack; otherwise the parameters go to the controller
 * to start execution. Backing out drops the top sub-state with the last parameter, and an empty
 * stack pops this state from the controller.
 */
using System;
using System.Collections.Generic;
using SYVILIO.Combat.Actions;

namespace SYVILIO.Combat {
public class PlayerInputActionArgGatheringState : PlayerInputState
{
    /// <summary>
    /// With no sub-state active, as for an action with no arguments, no cell can be selected.
    /// </summary>
    public override bool allowCellSelection
    {
        get
        {
            return stateStack.Count > 0 && stateStack.Peek().allowCellSelection;
        }
    }

    public UnitAction unitAction { get; private set; }
    
    /// <summary>
    /// While a sub-state waits for input, this list holds one entry fewer than stateStack; PopState
    /// and re-entry both rely on that count.
    /// </summary>
    private List<UnitActionParameter> gatheredParameters = new List<UnitActionParameter>();
    public Stack<PlayerInputActionArgState> stateStack = new Stack<PlayerInputActionArgState>();

    private Logger logger;
    
    public PlayerInputActionArgGatheringState(PlayerInputController playerInputController, CombatEncounterModel combatEncounterModel, UnitAction unitAction)
        : base(playerInputController, combatEncounterModel)
    {
        this.unitAction = unitAction;

        logger = new Logger(playerInputController, "PlayerInputActionArgGatheringState");
    }

    public override void OnEnterState(bool pushed)
    {
        // PushNextOrFinish reads selectedAction back, so it is set before any sub-state is pushed.
        playerInputModel.selectedAction.value = unitAction;
        playerInputModel.state.value = PlayerInputModel.State.SelectingTargets;
        
        // Sub-states are pushed only when this state is first pushed. When it is re-entered after
        // a state above it pops, the top sub-state is entered again and its argument is chosen anew.
        if (pushed)
        {
            PushNextOrFinish();
        }
        else if (stateStack.Count > 0)
        {
            // The top sub-state had already reported before a state was pushed above, so its
            // parameter is dropped to restore the one-fewer count and let it report again.
            gatheredParameters.RemoveAt(gatheredParameters.Count - 1);
            stateStack.Peek().OnEnterState();
        }
    }

    public override void Update()
    {
        // With no arguments, no sub-state is ever pushed and Peek would find nothing, so the state
        // backs itself out instead.
        if (unitAction.arguments == null || unitAction.arguments.Count == 0)
        {
            if (logger.v1)
            {
                logger.LogVerbose($"In action arg gathering state with no action args, backing out");
            }
            playerInputController.PopState();
            return;
        }

        if (logger.v3)
        {
            logger.LogVerbose3($"Update state {stateStack.Peek()}");
        }
        stateStack.Peek().Update();
    }

    public void OnArgGathered(UnitActionParameter unitActionParameter, PlayerInputActionArgState state)
    {
        gatheredParameters.Add(unitActionParameter);

        if (logger.v1)
        {
            logger.LogVerbose($"Gathered parameter {gatheredParameters.Count}: {unitActionParameter.type}");
        }
        
        PushNextOrFinish();
    }

    private void PushNextOrFinish()
    {
        // Null arguments count as zero. Example: with two arguments and one gathered, arguments[1]
        // is pushed next.
        if (gatheredParameters.Count < (unitAction.arguments?.Count ?? 0))
        {
            var nextParameter = unitAction.arguments[gatheredParameters.Count];
            if (logger.v1)
            {
                logger.LogVerbose($"Pushing state for next parameter {nextParameter.type}");
            }
            PushStateFor(nextParameter);
        }
        else
        {
            // A positive speed queues the action instead of running it now: ExecutePreDelay runs
            // immediately, and the instance is stored with that speed for the encounter to run
            // later.
            if (playerInputModel.selectedAction.value.speed > 0)
            {
                if (logger.v1)
                {
                    logger.LogVerbose($"All parameters gathered, action has delay - queueing action");
                }
                
                UnitActionInstance actionInstance = playerInputModel.selectedAction.value.Create(
                    combatEncounterModel,
                    gatheredParameters
                );
                actionInstance.ExecutePreDelay();

                DelayedUnitActionInstance delayedUnitActionInstance = new DelayedUnitActionInstance();
                delayedUnitActionInstance.action = actionInstance;
                delayedUnitActionInstance.speed = playerInputModel.selectedAction.value.speed;
                combatEncounterModel.AddDelayedAction(delayedUnitActionInstance);
                combatEncounterModel.activeUnit.value.hasAttack = false;
                
                playerInputController.FinishExecutingAction();
            }
            else
            {
                if (logger.v1)
                {
                    logger.LogVerbose($"All parameters gathered, finishing action execution");
                }
                playerInputController.StartExecutingAction(gatheredParameters);
            }
        }
    }

    /// <summary>
    /// Called by a sub-state to back out. With two arguments, the first chosen and the second
    /// pending, the stack drops from 2 to 1 and the parameters from 1 to 0, then the first
    /// sub-state is entered again. With one sub-state, the whole gathering state is popped.
    /// </summary>
    public void PopState()
    {
        if (stateStack.Count > 0)
        {
            stateStack.Peek().OnExitState();
            stateStack.Pop();
            if (gatheredParameters.Count > 0)
                gatheredParameters.RemoveAt(gatheredParameters.Count - 1);
        }
        if (stateStack.Count > 0)
        {
            stateStack.Peek().OnEnterState();
        }
        else
        {
            playerInputController.PopState();
        }
    }

    /// <summary>
    /// Only TargetRadius arguments have a sub-state; any other type pushes nothing.
    /// </summary>
    private void PushStateFor(UnitActionArgument unitActionArgument)
    {
        switch (unitActionArgument.type)
        {
            case UnitActionArgument.Type.TargetRadius:
                PushState(new PlayerInputTargetSelectionState(this, unitActionArgument, combatEncounterModel));
                break;
        }
    }
    
    /// <summary>
    /// The outgoing top is exited before the new state is entered, so its hover handler and
    /// highlights are removed first.
    /// </summary>
    private void PushState(PlayerInputActionArgState state)
    {
        if (stateStack.Count > 0)
        {
            stateStack.Peek().OnExitState();
        }
        state.OnEnterState();
        stateStack.Push(state);
    }

    /// <summary>
    /// A pop exits and discards all sub-states and clears the selected action. When a state is
    /// pushed above, only the top sub-state is exited, and the stack is kept so OnEnterState can
    /// resume it.
    /// </summary>
    public override void OnExitState(bool popped)
    {
        if (popped)
        {
            while (stateStack.Count > 0)
            {
                stateStack.Peek().OnExitState();
                stateStack.Pop();
            }
            
            playerInputModel.selectedAction.value = null;
        }
        else
        {
            if (stateStack.Count > 0)
            {
                stateStack.Peek().OnExitState();
            }
        }
    }
}
}
