/*
 * Runs one action: on entry it takes the supplied instance or creates one from the selected action
 * and the gathered parameters, executes it and publishes it as the executing instance. Each Update
 * then checks that instance's state, popping back on cancel and finishing the action once it is
 * done.
 */
using System.Collections.Generic;
using SYVILIO.Combat.Actions;
using UnityEngine;

namespace SYVILIO.Combat {
public class PlayerInputActionExecutionState : PlayerInputState
{
    public override bool allowCellSelection
    {
        get
        {
            return false;
        }
    }

    List<UnitActionParameter> parameters;
    UnitActionInstance actionInstance;
	/// <summary>
	/// The parameter list is kept until entry, when it is used to create the instance.
	/// </summary>
	public PlayerInputActionExecutionState(PlayerInputController playerInputController, CombatEncounterModel combatEncounterModel, List<UnitActionParameter> parameters)
        : base(playerInputController, combatEncounterModel)
    {
        this.parameters = parameters;
    }

    public PlayerInputActionExecutionState(PlayerInputController playerInputController, CombatEncounterModel combatEncounterModel, UnitActionInstance actionInstance)
        : base(playerInputController, combatEncounterModel)
    {
        this.actionInstance = actionInstance;
    }

    public override void OnEnterState(bool pushed)
    {
        // Only the parameter constructor leaves the instance null, so creation happens on first
        // entry, while Execute runs on every entry.
        if (actionInstance == null)
        {
            actionInstance = playerInputModel.selectedAction.value.Create(combatEncounterModel, parameters);
        }
        actionInstance.Execute();
        playerInputModel.state.value = PlayerInputModel.State.AwaitingActionExecution;
        playerInputModel.executingActionInstance.value = actionInstance;
    }
    
    public override void Update()
    {
        // On cancel this pops back.
        if (playerInputModel.executingActionInstance.value.state.value == UnitActionInstance.State.Canceled)
        {
            playerInputController.PopState();
            return;
        }
        
        if (playerInputModel.executingActionInstance.value.state.value == UnitActionInstance.State.Finished)
        {
            playerInputController.FinishExecutingAction();
        }
    }
    public override void OnExitState(bool popped)
    {
        if (popped)
        {
            // Only a pop clears the executing instance; a state pushed above leaves it published.
            playerInputModel.executingActionInstance.value = null;
        }
    }
}
}
