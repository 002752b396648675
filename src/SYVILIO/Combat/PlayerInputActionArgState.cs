/*
 * Base for an input sub-state that picks one action argument. PlayerInputActionArgGatheringState
 * calls its OnEnterState, Update and OnExitState, and gets the result back through OnArgGathered
 * or a PopState request.
 */
using SYVILIO.Combat.Actions;

namespace SYVILIO.Combat {
public abstract class PlayerInputActionArgState
{
    protected CombatEncounterModel combatEncounterModel;
    protected UnitActionArgument argument;
    protected PlayerInputActionArgGatheringState actionArgGatherer;
    
    /// <summary>
    /// Read through the encounter model on every access, not stored.
    /// </summary>
    protected PlayerInputModel playerInputModel 
        => combatEncounterModel.playerInputModel;

    public abstract bool allowCellSelection { get; }
    
    public abstract void OnEnterState();
    public abstract void Update();
    public abstract void OnExitState();
    
    public PlayerInputActionArgState(PlayerInputActionArgGatheringState actionArgGatherer, UnitActionArgument argument, CombatEncounterModel combatEncounterModel)
    {
        this.actionArgGatherer = actionArgGatherer;
        this.argument = argument;
        this.combatEncounterModel = combatEncounterModel;
    }
}
}
