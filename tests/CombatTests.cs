/*
 * Combat-flow tests for two battles: thymeria-1, where the party already stands in its slots, and
 * academy-1, where the player first places at most two units. Each test starts a fresh Session,
 * drives it with text commands and reads the model's state, selection, highlights, units, health
 * and turn order. Together they check setup, placement, player and enemy turns, unit selection,
 * the win and loss scene changes, turn-order rules and pathing. Unlike the ability tests' helper,
 * Play ignores replies; tests that care about a reply check the result of session.Do directly.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using SYVILIO.Combat;
using SYVILIO.Combat.Actions;
using SYVILIO.Combat.UI;
using SYVILIO.Exploration.Dialogue;
using SYVILIO.Shared;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;
using Status = SYVILIO.Combat.MapUtilities.PathTileStatus;

namespace Tests
{
    public class CombatTests
    {
        /// <summary>
        /// Looked up again on each use, so it follows the scene of the current session.
        /// </summary>
        static CombatEncounterModel Model => Object.FindObjectOfType<CombatEncounterModel>();

        static PlayerInputModel Input => Model.playerInputModel;

        /// <summary>
        /// Passing false skips the 1.5 s wait, so a test can look at the battle while the intro is
        /// still playing.
        /// </summary>
        static Session Open(string scene, bool waitIntro = true)
        {
            var session = new Session();
            session.Start(scene);
            if (waitIntro)
            {
                session.Do("wait 1.5");
            }

            return session;
        }

        static void Play(Session session, params string[] lines)
        {
            foreach (string line in lines)
            {
                session.Do(line);
            }
        }

        // A unit by its party name, or by its object name for the enemies ("Thug 1").
        static CombatUnit Unit(string name) =>
            Model.map.units.Select(u => u.unit).First(u => u.name == name || (u.metaUnit != null && u.unitName == name));

        /// <summary>
        /// The map location of the cell the unit stands on.
        /// </summary>
        static Vector2Int Cell(string name) => Model.map.GetCellContainingUnit(Unit(name)).location;

        static float Hp(string name) => Unit(name).actor.health.currentHealth;

        /// <summary>
        /// A null tileHighlights reads as an empty set, so tests can compare against a set either
        /// way.
        /// </summary>
        static HashSet<Vector2Int> Highlighted() =>
            new HashSet<Vector2Int>((Input.tileHighlights ?? new HashSet<TileHighlightViewModel>()).Select(h => h.cellLocation));

        static Vector2Int V(int x, int y) => new Vector2Int(x, y);

        // academy-1 (at most two placed units): Aria on (1,1), Bram on (1,3).
        static Session PlaceAriaAndBram()
        {
            Session session = Open("academy-1");
            // Each unit takes a hover, a click to place it and a click to confirm its facing; once
            // the second unit is down the battle begins.
            Play(session, "cell 1 1", "click", "click", "cell 1 3", "click", "click");
            return session;
        }

        /// <summary>
        /// Ending a turn asks for a facing, which the click confirms.
        /// </summary>
        static void EndTurn(Session session) => Play(session, "press EndTurn", "click");

        [Fact]
        public void Setup_SlotsTakeThePartyEnemiesLoadThemselvesAndInputStartsAfterTheIntro()
        {
            // Opened without waiting, so the checks before the next wait see the intro running and
            // no unit active yet.
            Session session = Open("thymeria-1", false);
            Assert.True(DialogueTests.Loaded("Main"));
            Assert.True(CinematicManager.Instance.IsPlayingCinematic);
            Assert.Null(Model.activeUnit.value);

            Map map = Model.map;
            // thymeria-1 is 10 by 8; (5,5) is blocked and (3,5) is 3 high.
            Assert.Equal(V(10, 8), map.size);
            Assert.False(map.GetCell(V(5, 5)).isTraversable);
            Assert.Equal(3, map.GetCell(V(3, 5)).height);
            Assert.Contains(V(0, 5), map.validInitialUnitLocations);
            // The four party members fill the slots (0,1)–(0,4) and no unit is made for "Slot 5",
            // leaving seven units: the party, Thug 1 and the two guards.
            Assert.Equal(new[] { V(0, 1), V(0, 2), V(0, 3), V(0, 4) }, new[] { "Aria", "Bram", "Cora", "Dax" }.Select(Cell));
            Assert.DoesNotContain(Object.FindObjectsByType<CombatUnit>(FindObjectsSortMode.None), u => u.name == "Slot 5");
            Assert.Equal(7, map.units.Count);
            // Enemies load their own data: Guard 1 has 16 health, the enemy faction and the
            // special unit "guard".
            Assert.Equal((16f, "enemy", "guard"), (Hp("Guard 1"), Unit("Guard 1").faction, Unit("Guard 1").metaUnit.specialUnit));

            // One second into the battle the intro is over, and Aria, first in the turn order, can
            // act.
            session.Do("wait 1");
            Assert.Equal(Unit("Aria"), Model.activeUnit.value);
            Assert.Equal(PlayerInputModel.State.SelectingAction, Input.state.value);
        }

        [Fact]
        public void Placement_ScrollPlaceFaceTakeBackAndBeginAtTheMapMaximum()
        {
            Session session = Open("academy-1");
            // Placement begins with Aria and highlights exactly the valid starting cells.
            Assert.Equal(PlayerInputModel.State.PlacingUnit, Input.state.value);
            Assert.Equal("Aria", Input.unitToBePlaced.value.name);
            Assert.Equal(Model.map.validInitialUnitLocations, Highlighted());

            // Scrolling moves on to the next party member.
            session.Do("scroll");
            Assert.Equal("Bram", Input.unitToBePlaced.value.name);
            Play(session, "cell 3 4", "click");
            Assert.Equal(2, Model.map.units.Count);

            // Hovering after a placement turns the placed unit: (0,5) lies above (0,4), so Bram
            // faces up, and (1,4), to his right, turns him right.
            Play(session, "cell 0 4", "click", "cell 0 5");
            Assert.Equal(PlayerInputModel.State.SelectingPlacedUnitFacing, Input.state.value);
            Assert.Equal(Vector2.up, Unit("Bram").motor.facing);
            session.Do("cell 1 4");
            Assert.Equal(Vector2.right, Unit("Bram").motor.facing);

            // A right-click takes the unit back off the map and makes it the one to place again.
            session.Do("click right");
            Assert.Null(Model.map.GetCell(V(0, 4)).unit);
            Assert.Equal("Bram", Input.unitToBePlaced.value.name);

            Play(session, "cell 0 4", "click", "click");
            Assert.Equal("Aria", Input.unitToBePlaced.value.name);
            // With Bram at (0,4) and Aria at (1,1), the map's maximum of two is placed and combat
            // starts.
            Play(session, "cell 1 1", "click", "click");
            Assert.Equal(CombatState.InCombat, Model.combatState.value);
            Assert.Equal((V(0, 4), V(1, 1)), (Cell("Bram"), Cell("Aria")));
        }

        [Fact]
        public void PlayerTurn_MoveWalksTheRangeAttackShowsReachFacingEndsTheTurn()
        {
            Session session = Open("thymeria-1");
            Assert.Equal("pressed Move", session.Do("press Move"));
            // From (0,1), (3,1) and (2,0) are in reach but (1,0) is not;
            // MapUtilities_PathsGoAroundWithinJumpHeight shows it needs a four-step detour at jump
            // height 2. Bram occupies (0,2).
            HashSet<Vector2Int> range = Highlighted();
            Assert.Contains(V(3, 1), range);
            Assert.Contains(V(2, 0), range);
            Assert.DoesNotContain(V(1, 0), range);
            Assert.DoesNotContain(V(0, 2), range);
            // Exactly one TileHighlight object exists per highlighted cell.
            Assert.Equal(range.Count, Object.FindObjectsByType<TileHighlight>(FindObjectsSortMode.None).Length);

            // A click outside the range is ignored and leaves target selection open.
            Play(session, "cell 7 7", "click");
            Assert.Equal(PlayerInputModel.State.SelectingTargets, Input.state.value);

            // Half a second after the click Aria is mid-walk; a second later she stands at the
            // centre of (3,1), x = 3 + 0.5, and Move can't be used again.
            Play(session, "cell 3 1", "click", "wait 0.5");
            Assert.InRange(Unit("Aria").transform.position.x, 0.6f, 3.4f);
            session.Do("wait 1");
            Assert.Equal(3.5f, Unit("Aria").transform.position.x, 3);
            Assert.Equal(V(3, 1), Cell("Aria"));
            Assert.Equal("Move is not interactable", session.Do("press Move"));

            session.Do("press Attack");
            // Attack reaches the four neighbours of (3,1).
            Assert.Equal(new HashSet<Vector2Int> { V(2, 1), V(4, 1), V(3, 0), V(3, 2) }, Highlighted());
            // A right-click cancels back to action selection.
            session.Do("click right");
            Assert.Equal(PlayerInputModel.State.SelectingAction, Input.state.value);

            // EndTurn asks for a facing; hovering (3,0), the cell below, turns Aria down, and the
            // click hands the turn to Thug 1.
            Play(session, "press EndTurn", "cell 3 0");
            Assert.Equal(PlayerInputModel.State.SelectingFacing, Input.state.value);
            Assert.Equal(Vector2.down, Unit("Aria").motor.facing);
            session.Do("click");
            Assert.Equal(Unit("Thug 1"), Model.activeUnit.value);
        }

        [Fact]
        public void EnemyTurns_MoveTowardTheNearestAndAttackInReachByThemselves()
        {
            // Aria is on (1,1) and Bram on (1,3); ending Aria's turn hands over to the thugs.
            Session session = PlaceAriaAndBram();
            EndTurn(session);
            Assert.Equal(Unit("Thug 1"), Model.activeUnit.value);

            // Eight seconds lets both thugs act. Thug 1 walks next to Aria and hits her from 24
            // down to 16, while Thug 2 stops at (2,4), diagonal to Bram, so he keeps his 28.
            session.Do("wait 8");
            Assert.Equal((V(2, 1), 16f), (Cell("Thug 1"), Hp("Aria")));
            Assert.Equal((V(2, 4), 28f), (Cell("Thug 2"), Hp("Bram")));
            Assert.Equal(Unit("Bram"), Model.activeUnit.value);
            Assert.Equal(PlayerInputModel.State.SelectingAction, Input.state.value);
        }

        [Fact]
        public void OtherUnit_ClickShowsItAndRightClicksReturn()
        {
            Session session = Open("thymeria-1");
            // A right-click in action selection opens unit selection; clicking Thug 1's cell shows
            // it without giving control, with its outline on.
            session.Do("click right");
            Assert.Equal(PlayerInputModel.State.SelectingUnit, Input.state.value);
            Play(session, "cell 8 4", "click");
            Assert.Equal(PlayerInputModel.State.NonActionableUnitSelected, Input.state.value);
            Assert.Equal(V(8, 4), Input.unitSelection.value);
            Assert.True(Unit("Thug 1").GetComponent<cakeslice.Outline>().enabled);

            // Two right-clicks step back to action selection and clear the selection.
            Play(session, "click right", "click right");
            Assert.Equal(PlayerInputModel.State.SelectingAction, Input.state.value);
            Assert.Null(Input.unitSelection.value);
        }

        [Fact]
        public void Win_HitsLandOnTheAnimationThenTheWinSceneTellsTheKnot()
        {
            Session session = PlaceAriaAndBram();
            EndTurn(session);
            Play(session, "wait 8");
            EndTurn(session);
            // With Bram's turn ended, Aria attacks Thug 1 at (2,1); the damage follows the
            // animation, so 0.2 s in it is at 12 and by 0.7 s at 4.
            Play(session, "press Attack", "cell 2 1", "click", "wait 0.2");
            Assert.Equal(12f, Hp("Thug 1"));
            session.Do("wait 0.5");
            Assert.Equal(4f, Hp("Thug 1"));

            // Further attacks on (2,1) and (2,3), ended turns and waited-out enemy turns finish
            // the battle.
            Play(session, "wait 1.5", "press EndTurn", "click", "wait 8",
                "press Attack", "cell 2 3", "click", "wait 2", "press EndTurn", "click",
                "press Attack", "cell 2 1", "click", "wait 2", "press EndTurn", "click", "wait 8",
                // Aria, the fastest, comes round once more before Bram.
                "press EndTurn", "click", "press Attack", "cell 2 3", "click", "wait 1");
            // A win starts a cinematic; two seconds later academy-1 is unloaded, "Empty" is loaded
            // and the story text is shown.
            Assert.Equal(CombatOutcome.Won, Model.combatOutcome.value);
            Assert.True(CinematicManager.Instance.IsPlayingCinematic);

            session.Do("wait 2");
            Assert.False(DialogueTests.Loaded("academy-1"));
            Assert.True(DialogueTests.Loaded("Empty"));
            Assert.Equal("The gate is open and the students are safe.", StoryUi.Instance.text.text);
        }

        [Fact]
        public void Loss_PlacedUnitsAllDownLoadsTheLossScene()
        {
            Session session = PlaceAriaAndBram();
            // The players only end turns, for up to 20 rounds, until the battle is lost and
            // academy-1 unloads.
            for (int i = 0; i < 20 && DialogueTests.Loaded("academy-1"); i++)
            {
                Play(session, "press EndTurn", "click", "wait 4");
            }

            // A loss returns to the map scene.
            Assert.True(DialogueTests.Loaded(Scenes.MapSceneName));
            Assert.False(DialogueTests.Loaded("academy-1"));
        }

        [Fact]
        public void TurnOrder_ByTimeToFillThenFasterFirstThenLevelTiesInInsertionOrder()
        {
            Open("thymeria-1");
            TurnOrder turnOrder = Model.turnOrder;
            // Thug 1 and Cora share speed 11: the level decides.
            Assert.Equal(new[] { "Aria", "Thug 1", "Cora", "Dax", "Bram", "Guard 1", "Guard 2" },
                turnOrder.order.Select(o => o.combatUnit.name));
            // Aria leads with a full meter.
            Assert.Equal(1f, Unit("Aria").atbMeter, 3);

            CombatUnit aria = Unit("Aria");
            // With Aria empty, Bram's 0.25 head start still leaves him behind her, while 0.3 puts
            // him ahead; 0.2 checks the lower side again.
            CombatUnit bram = Unit("Bram");
            (aria.atbMeter, bram.atbMeter) = (0f, 0.25f);
            Assert.True(new TurnOrderable(aria).CompareTo(new TurnOrderable(bram)) < 0);
            bram.atbMeter = 0.3f;
            Assert.True(new TurnOrderable(bram).CompareTo(new TurnOrderable(aria)) < 0);
            bram.atbMeter = 0.2f;
            Assert.True(new TurnOrderable(aria).CompareTo(new TurnOrderable(bram)) < 0);
            // The guards compare as equal, so between them only their place in the list decides.
            Assert.Equal(0, new TurnOrderable(Unit("Guard 1")).CompareTo(new TurnOrderable(Unit("Guard 2"))));
        }

        [Fact]
        public void TurnOrder_FinishedTurnRotatesAndDeadUnitsLeave()
        {
            Session session = Open("thymeria-1");
            // With an empty meter Guard 2 needs longer than Aria after her turn: she goes back in before it.
            Unit("Guard 2").atbMeter = 0f;
            // After Aria's turn the current entry is Thug 1 with a full meter, and of the seven
            // entries the last two are Aria, then Guard 2.
            EndTurn(session);
            TurnOrder turnOrder = Model.turnOrder;
            Assert.Equal("Thug 1", turnOrder.current.Value.combatUnit.name);
            Assert.Equal(new[] { "Aria", "Guard 2" }, turnOrder.order.Skip(5).Select(o => o.combatUnit.name));
            Assert.Equal(1f, Unit("Thug 1").atbMeter, 3);

            // A dead unit leaves the order at once.
            Unit("Guard 1").actor.health.DealDebugDamage(99f);
            Assert.DoesNotContain(turnOrder.order, o => o.combatUnit.name == "Guard 1");

            // A lone entry finishes its turn and stays current.
            turnOrder.order.RemoveRange(1, turnOrder.order.Count - 1);
            turnOrder.AdvanceTurn();
            Assert.Equal("Thug 1", turnOrder.current.Value.combatUnit.name);
        }

        [Fact]
        public void MapUtilities_PathsGoAroundWithinJumpHeight()
        {
            Open("thymeria-1");
            Map map = Model.map;
            var path = new List<Vector2Int>();
            var move = (UnitMoveAction)Unit("Aria").moveAction;
            // At jump height 2 the path goes round through (2,1) and (2,0); at 3 it steps straight
            // from (1,1) to (1,0). Paths list every cell from the start to the goal.
            MapUtilities.GetPath(map, V(0, 1), V(1, 0), 2, move.IsValidWalkLocation, path);
            Assert.Equal(new[] { V(0, 1), V(1, 1), V(2, 1), V(2, 0), V(1, 0) }, path);
            MapUtilities.GetPath(map, V(0, 1), V(1, 0), 3, move.IsValidWalkLocation, path);
            Assert.Equal(new[] { V(0, 1), V(1, 1), V(1, 0) }, path);
            // The same list is reused; the empty result after a five-cell path shows that GetPath
            // clears it when the goal can't be reached.
            MapUtilities.GetPath(map, V(0, 1), V(0, 5), 2, move.IsValidWalkLocation, path);
            Assert.Equal(5, path.Count);
            MapUtilities.GetPath(map, V(0, 1), V(2, 2), 2, move.IsValidWalkLocation, path);
            Assert.Empty(path);
        }

        [Fact]
        public void UnitMoveAction_TileStatusAndTheWalkRangeItGives()
        {
            Open("thymeria-1");
            Map map = Model.map;
            var move = (UnitMoveAction)Unit("Thug 1").moveAction;
            // For Thug 1, its own cell and an empty one can be stood on and (8,2) can be crossed
            // but not ended on. Aria's cell, the blocked (5,4) and (10,4), beyond the 10-wide map,
            // can't be entered.
            Assert.Equal(Status.Traversable, move.GetPathTileStatus(map, V(8, 4)));
            Assert.Equal(Status.Traversable, move.GetPathTileStatus(map, V(7, 4)));
            Assert.Equal(Status.TraversableNoStopping, move.GetPathTileStatus(map, V(8, 2)));
            Assert.Equal(Status.NotTraversable, move.GetPathTileStatus(map, V(0, 1)));
            Assert.Equal(Status.NotTraversable, move.GetPathTileStatus(map, V(5, 4)));
            Assert.Equal(Status.NotTraversable, move.GetPathTileStatus(map, V(10, 4)));
            Unit("Aria").actor.health.DealDebugDamage(99f);
            // Once Aria is dead her cell may be crossed but still not stopped on.
            Assert.Equal(Status.TraversableNoStopping, move.GetPathTileStatus(map, V(0, 1)));

            var guardRange = new HashSet<Vector2Int>();
            ((UnitMoveAction)Unit("Guard 1").moveAction).GetWalkRange(map, guardRange);
            // Guard 1 can't end on Thug 1's cell (8,4) but can reach (8,5).
            Assert.DoesNotContain(V(8, 4), guardRange);
            Assert.Contains(V(8, 5), guardRange);
        }
    }
}
