/*
 * Rebuilds the action menu whenever the input state, the open submenu or the active unit changes,
 * and once at Start. With no active unit, or outside the two action-selecting states, every button
 * is cleared; otherwise the fixed buttons are bound to the unit's actions and job slots. In the
 * submenu state the unit's learned abilities of the chosen job become fresh combat actions, one
 * ability button each. Clicks go to the player input controller: an action button starts gathering
 * that action's requirements, and a job button asks the input state on top of the controller's
 * stack to open its submenu.
 */
using System.Collections.Generic;
using SYVILIO.Combat.Actions;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.Combat.UI
{
    /// <summary>
    /// The active unit's action menu, shown while the player picks an action: move, attack, one
    /// submenu per job and end turn. An open submenu adds a button for each ability the unit has
    /// learned of that job. A button is disabled while its action can't be used.
    /// </summary>
    public class UnitActionMenu : MonoBehaviour
    {
        [SerializeField] private CombatEncounterModel combatEncounterModel;
        [SerializeField] private PlayerInputController playerInputController;

        [SerializeField] private UnitActionButton moveButton;
        [SerializeField] private UnitActionButton attackButton;
        [SerializeField] private UnitActionButton primaryJobButton;
        [SerializeField] private UnitActionButton secondaryJobButton;
        [SerializeField] private UnitActionButton endTurnButton;

        [Tooltip("Instantiated under abilityButtonContainer, one per ability in the open submenu.")]
        [SerializeField] private UnitActionButton abilityButtonPrefab;
        [SerializeField] private Transform abilityButtonContainer;

        private List<UnitActionButton> abilityButtons = new List<UnitActionButton>();

        private PlayerInputModel playerInputModel => combatEncounterModel.playerInputModel;

        private void Start()
        {
            playerInputModel.state.OnValueChanged += Refresh;
            playerInputModel.subMenu.OnValueChanged += Refresh;
            combatEncounterModel.activeUnit.OnValueChanged += Refresh;
            // Draws the menu once for the values already standing, since the callbacks only fire
            // on later changes.
            Refresh();
        }

        private void Refresh()
        {
            CombatUnit unit = combatEncounterModel.activeUnit.value;
            PlayerInputModel.State state = playerInputModel.state.value;
            // Stays empty unless a submenu is open, which makes the loop below hide every ability
            // button.
            List<UnitAction> abilities = new List<UnitAction>();

            // Outside SelectingAction and SelectingActionSubmenu, or with no active unit, every
            // fixed button is cleared.
            if (unit == null || (state != PlayerInputModel.State.SelectingAction && state != PlayerInputModel.State.SelectingActionSubmenu))
            {
                moveButton.InitializeNone();
                attackButton.InitializeNone();
                primaryJobButton.InitializeNone();
                secondaryJobButton.InitializeNone();
                endTurnButton.InitializeNone();
            }
            else
            {
                // A job button hides itself when the unit has no job in that slot.
                moveButton.Initialize(unit.moveAction, OnActionClicked);
                attackButton.Initialize(unit.attackAction, OnActionClicked);
                primaryJobButton.Initialize(ActionSubmenuMode.PrimaryJob, SYVILIODatabase.GetJob(unit.metaUnit.primaryJobId), OnSubmenuClicked);
                secondaryJobButton.Initialize(ActionSubmenuMode.SecondaryJob, SYVILIODatabase.GetJob(unit.metaUnit.secondaryJobId), OnSubmenuClicked);
                endTurnButton.Initialize(unit.endTurnAction, OnActionClicked);

                if (state == PlayerInputModel.State.SelectingActionSubmenu)
                {
                    // Any subMenu value other than PrimaryJob counts as the secondary job slot.
                    string jobId = playerInputModel.subMenu.value == ActionSubmenuMode.PrimaryJob
                        ? unit.metaUnit.primaryJobId
                        : unit.metaUnit.secondaryJobId;
                    // Learned abilities are scanned in stored order and kept when their job
                    // matches; for learned A (job X), B (job Y), C (job X) with X open, the
                    // buttons are A then C. Each Refresh makes new UnitAction objects through
                    // CreateCombatAction.
                    foreach (Unit.LearnedAbility learnedAbility in unit.metaUnit.learnedAbilities)
                    {
                        Ability ability = SYVILIODatabase.GetAbility(learnedAbility.abilityId);
                        if (ability.job == jobId)
                        {
                            abilities.Add(ability.CreateCombatAction(unit));
                        }
                    }
                }
            }

            // Ability buttons are made as needed and kept for later submenus; the spare ones hide.
            while (abilityButtons.Count < abilities.Count)
            {
                // Buttons are never destroyed: with 3 made and a submenu of 2 abilities, buttons 0
                // and 1 are rebound and button 2 gets InitializeNone.
                abilityButtons.Add(Instantiate(abilityButtonPrefab, abilityButtonContainer));
            }
            for (int i = 0; i < abilityButtons.Count; i++)
            {
                if (i < abilities.Count)
                {
                    abilityButtons[i].name = abilities[i].ability.name;
                    abilityButtons[i].Initialize(abilities[i], OnActionClicked);
                }
                else
                {
                    abilityButtons[i].InitializeNone();
                }
            }
        }

        private void OnActionClicked(UnitActionButton button)
        {
            // The clicked button supplies its own bound action, so one handler serves the move,
            // attack, end turn and ability buttons.
            playerInputController.GatherActionRequirements(button.action);
        }

        /// <summary>
        /// The clicked button's mode says which job slot's submenu the action selection state on
        /// top of the controller's stack opens.
        /// </summary>
        private void OnSubmenuClicked(UnitActionButton button)
        {
            (playerInputController.stateStack.Peek() as PlayerInputActionSelectionState).OpenActionSubmenu(button.mode);
        }
    }
}
