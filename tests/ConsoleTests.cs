/*
 * Drives the in-game developer console through a text-command Session. Each test opens a scene,
 * waits, presses BackQuote to show the console, types lines into it, then compares the console's
 * output and the game state. The commands covered are skip, which ends the shown story, and win,
 * which ends a combat; unknown or empty lines only print errors.
 */
using Host;
using SYVILIO.Console;
using SYVILIO.Exploration.Dialogue;
using Xunit;

namespace Tests
{
    public class ConsoleTests
    {
        /// <summary>
        /// The console's whole text is read, so endings and full matches cover everything written
        /// since it opened.
        /// </summary>
        static string Output => DevConsole.Instance.output.text;

        // Opens a scene with the console shown.
        static Session OpenConsole(string scene)
        {
            var session = new Session();
            session.Start(scene);
            session.Do("wait 1.5");
            session.Do("key BackQuote");
            return session;
        }

        [Fact]
        public void BackQuoteShowsAndHidesTheConsole()
        {
            var session = new Session();
            session.Start("Main");
            Assert.DoesNotContain("ConsoleInput", session.Do("show"));
            session.Do("key BackQuote");
            Assert.Contains("ConsoleInput [input \"\"]", session.Do("show"));
            session.Do("key BackQuote");
            Assert.DoesNotContain("ConsoleInput", session.Do("show"));
        }

        [Fact]
        public void SkipEndsTheShownStoryOrSaysThereIsNone()
        {
            Session session = OpenConsole("Empty");
            int completed = 0;
            StoryUi.Instance.OnStoryComplete += () => completed++;
            // Typing into the console submits the line, which is echoed after "> " before the
            // command's reply.
            Assert.Equal("typed into ConsoleInput", session.Do("type skip"));
            Assert.EndsWith("> skip\nSkipping to next scene\n", Output);
            Assert.False(StoryUi.Instance.IsShown);
            Assert.DoesNotContain("Panel", session.Do("show"));
            Assert.Empty(DialogueStage.Instance.actorsOnStage);
            // The completion event fires exactly once.
            Assert.Equal(1, completed);

            // The opening's choices are passed with their first option, so its scene tag reaches the map.
            session.Do("wait 1");
            Assert.Equal("TownMap", UnityEngine.SceneManagement.SceneManager.GetActiveScene().name);

            // With the story UI inactive, skip finds no story and prints an error instead.
            StoryUi.Instance.gameObject.SetActive(false);
            session.Do("type skip");
            Assert.EndsWith("> skip\nError: Story not found!\n", Output);
        }

        [Fact]
        public void WinKillsEveryNonPlayerUnitAndTheCombatIsWonEvenDuringPlacement()
        {
            Session session = OpenConsole("academy-1");
            session.Do("type win");
            Assert.EndsWith("> win\nKilled all non-player enemies\n", Output);
            var combat = UnityEngine.Object.FindObjectOfType<SYVILIO.Combat.CombatEncounterModel>();
            foreach (var unit in combat.map.units)
            {
                // Each unit's death matches its faction: every non-player unit is dead and every
                // player unit alive.
                Assert.Equal(unit.unit.faction != "player", unit.unit.actor.health.isDead);
            }
            // The outcome is Won at once, even though the encounter is still in placement.
            Assert.Equal(SYVILIO.Combat.CombatOutcome.Won, combat.combatOutcome.value);
        }

        [Fact]
        public void WinOutsideACombatSaysNotInCombat()
        {
            Session session = OpenConsole("Main");
            session.Do("type win");
            Assert.Equal("> win\nError: Not in combat!\n", Output);
        }

        [Fact]
        public void UnknownOrEmptyLinesReportAnErrorAndChangeNothing()
        {
            Session session = OpenConsole("Empty");
            string line = StoryUi.Instance.text.text;
            session.Do("type dance now");
            session.Do("type");
            // Each line, the empty one included, gets its own echo and error, in order.
            Assert.Equal("> dance now\nError: Unknown command: dance\n> \nError: No command given\n", Output);
            Assert.True(StoryUi.Instance.IsShown);
            Assert.Equal(line, StoryUi.Instance.text.text);
            // The story line is left as it was, and the input field is cleared after each submit.
            Assert.Equal("", DevConsole.Instance.input.text);
        }
    }
}
