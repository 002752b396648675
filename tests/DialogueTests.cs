/*
 * Plays the dialogue flow through Session commands and checks scenes, story lines and stage
 * actors. Loaded maps a scene name to its build index and asks whether that scene is loaded, since
 * dialogue loads and unloads backgrounds and maps additively. RunInk swaps a new Story built from
 * the given text into the story UI's _story field. It also records each tag the UI raises as
 * name=value and gathers every message logged while the knot starts and 1.5 s pass, so tests can
 * drive tag handling without the game's own story.
 */
using System.Collections.Generic;
using Host;
using Ink.Runtime;
using SYVILIO.Exploration.Dialogue;
using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class DialogueTests
    {
        static StoryUi Story => StoryUi.Instance;
        static string Line => StoryUi.Instance.text.text;
        internal static bool Loaded(string scene) =>
            SceneManager.GetSceneByBuildIndex(SYVILIO.Game.SYVILIOSceneUtility.GetBuildIndexBySceneName(scene)).isLoaded;

        static Session Open(string scene)
        {
            var session = new Session();
            session.Start(scene);
            return session;
        }

        // Opens the master scene alone and runs the given ink from knot start, recording tags and errors.
        static Session RunInk(string ink, string start, List<string> tags, List<string> errors)
        {
            Session session = Open("Main");
            EngineHost.SetField(Story, "_story", new Story(ink));
            Story.OnHandleTag += (name, value) => tags.Add($"{name}={value}");
            // Only the knot start and the first 1.5 s run inside Logged, so errors holds just what
            // the first line's tags caused.
            errors.AddRange(LibraryTests.Logged(() =>
            {
                Story.SetPathString(start);
                session.Do("wait 1.5");
            }));
            return session;
        }

        [Fact]
        public void StartButtonLoadsTheMasterSceneThenTheOpeningInTheEmptyScene()
        {
            Session session = Open("Title");
            var start = Session.FindActive<UnityEngine.UI.Button>("StartButton");
            Assert.Equal("pressed StartButton", session.Do("press StartButton"));
            session.Do("wait 0.5");

            Assert.False(start.interactable);
            // Title is unloaded while Main and Empty stay loaded with Empty active, and
            // directSceneLoad is false because the load came from the start button.
            Assert.True(Loaded("Main") && Loaded("Empty") && !Loaded("Title"));
            Assert.Equal("Empty", SceneManager.GetActiveScene().name);
            Assert.False(GameSessionManager.Instance.directSceneLoad);
            Assert.True(Story.IsShown);
            Assert.Equal("Rain drums on the cobbles of the lower town.", Line);
        }

        [Fact]
        public void OpeningTakesAChoiceAndANameAndEndsOnTheTownMap()
        {
            Session session = Open("Empty");
            int completed = 0;
            Story.OnStoryComplete += () => completed++;
            session.Do("wait 1.5");
            session.Do("click");
            // The choice list contains Keep walking; Choice1, the second option, is pressed.
            Assert.Contains("Label \"Keep walking\"", session.Do("show"));
            session.Do("press Choice1");
            Assert.Equal("Not so fast. I wasn't finished with you.", Line);
            session.Do("click");
            // The name slot takes typing only: its button is off.
            Assert.Equal("no active button named Choice0", session.Do("press Choice0"));
            // The typed name is put straight into the next line.
            Assert.Equal("typed into Input", session.Do("type Mira"));
            Assert.Equal("Mira, is it? Follow me to the guard office.", Line);
            session.Do("wait 1.5");
            session.Do("click");
            Assert.Contains("Mira. I could use", Line);
            session.Do("click");
            session.Do("wait 1");

            // The scene tag switched to the map; the empty scene and its background went with it.
            Assert.Equal("TownMap", SceneManager.GetActiveScene().name);
            Assert.False(Loaded("Empty") || Loaded("BG_Office"));
            Assert.NotNull(GameSessionManager.Instance);
            Assert.Equal("Vex unrolls a map of the town across his desk.", Line);
            session.Do("click");
            Assert.False(Story.IsShown);
            Assert.False(Story.panel.activeSelf);
            // One click on the map's line ends the story, and the completion event has fired
            // exactly once.
            Assert.Equal(1, completed);
        }

        [Fact]
        public void ActorTagPutsTheActorOnStageBehindAFadeAndBgTagLoadsTheBackground()
        {
            Session session = Open("Empty");
            // A click during the fade only finishes it.
            session.Do("wait 0.2");
            session.Do("click");
            Assert.Equal("Rain drums on the cobbles of the lower town.", Line);
            Assert.Equal(new[] { "Vex" }, DialogueStage.Instance.actorsOnStage);
            Assert.Contains("ActorName \"Vex\"", session.Do("show"));
            Transform actor = DialogueStage.Instance.anchor.transform.GetChild(0);
            Assert.True(actor.gameObject.activeSelf);
            // Its first appearance already runs the talk loop.
            Assert.True(actor.GetComponent<SYVILIO.Exploration.DialogueAnimatorInitializer>().enabled);
            Assert.Equal(15, actor.gameObject.layer);
            // One second later the street background from the bg tag is loaded.
            session.Do("wait 1");
            Assert.True(Loaded("BG_Street"));

            // The same actor again starts no fade, so the click after it continues at once.
            session.Do("click");
            session.Do("press Choice0");
            session.Do("click");
            Assert.Equal("Who are you, then? Speak up.", Line);
            // The staged actor object is reused, not made again.
            Assert.Same(actor, DialogueStage.Instance.anchor.transform.GetChild(0));
        }

        [Fact]
        public void OpenedDirectlyTheEmptySceneLoadsTheMasterSceneAndStartsItsKnot()
        {
            Open("Empty").Do("wait 0.5");
            // Opened directly, Empty loads Main itself and sets directSceneLoad, and only one
            // GameSessionManager exists afterwards.
            Assert.True(GameSessionManager.Instance.directSceneLoad);
            Assert.True(Loaded("Main"));
            Assert.Equal("Empty", SceneManager.GetActiveScene().name);
            Assert.Single(Object.FindObjectsByType<GameSessionManager>(FindObjectsSortMode.None));
            Assert.Equal("Rain drums on the cobbles of the lower town.", Line);

            // Reached through a scene load without a knot, the initializer leaves the story alone.
            Session session = Open("Main");
            // BeginLoadEmpty with a null knot, then FinishLoadScene, activates Empty without
            // starting any story.
            GameSessionManager.Instance.BeginLoadEmpty(null);
            GameSessionManager.Instance.FinishLoadScene();
            session.Do("wait 0.5");
            Assert.Equal("Empty", SceneManager.GetActiveScene().name);
            Assert.False(GameSessionManager.Instance.directSceneLoad);
            Assert.False(Story.IsShown);
        }

        [Fact]
        public void TokenParserSplitsATagIntoTrimmedNameAndValue()
        {
            // NextToken reads up to the first ':' and trims; UntilEnd returns the rest trimmed,
            // later colons included, so a value can itself hold ':'.
            var parser = new TokenParser("scene: TownMap : extra");
            Assert.Equal("scene", parser.NextToken(':').ToString());
            Assert.True(parser.HasNextToken());
            Assert.Equal("TownMap : extra", parser.UntilEnd().ToString());
            Assert.False(parser.HasNextToken());

            // Without a separator the whole trimmed text is the token and nothing follows.
            var single = new TokenParser(" bg ");
            Assert.Equal("bg", single.NextToken(':').ToString());
            Assert.False(single.HasNextToken());

            // A trailing ':' gives an empty value.
            var empty = new TokenParser("actor:");
            Assert.Equal("actor", empty.NextToken(':').ToString());
            Assert.Equal("", empty.UntilEnd().ToString());
        }

        [Fact]
        public void TagsGoOutSplitInOrderAndUnknownNamesLogErrors()
        {
            var tags = new List<string>();
            var errors = new List<string>();
            // The first line carries three tags whose targets the game does not know; the later
            // lines use background, the upper-case BG and a lower-case value.
            Session session = RunInk(
                "=== Tags ===\n#  scene :  Nowhere  \n#bg: Nowhere\n#actor: Nobody\nFirst.\n" +
                "#background: BG_Office\nSecond.\n#BG: bg_street\nThird.\n#bg: BG_Office\nFourth.\n-> END\n", "Tags", tags, errors);

            // Names and values come out trimmed and in tag order, and each unknown target logs one
            // error in the same order, with no actor staged and the active scene unchanged.
            Assert.Equal(new[] { "scene=Nowhere", "bg=Nowhere", "actor=Nobody" }, tags);
            Assert.Equal(3, errors.Count);
            Assert.Contains("no build scene is named Nowhere", errors[0]);
            Assert.Contains("no background with name Nowhere", errors[1]);
            Assert.Contains("actor Nobody", errors[2]);
            Assert.Empty(DialogueStage.Instance.actorsOnStage);
            Assert.Equal("Main", SceneManager.GetActiveScene().name);

            // The background tag and the upper-case BG tag both load their backgrounds, and
            // bg_street loads BG_Street.
            session.Do("click");
            session.Do("wait 1.5");
            Assert.True(Loaded("BG_Office"));
            session.Do("click");
            session.Do("wait 1.5");
            Assert.True(Loaded("BG_Street") && !Loaded("BG_Office"));
            // Each switch swaps exactly one background for the next, however many came before.
            session.Do("click");
            session.Do("wait 1.5");
            Assert.True(Loaded("BG_Office") && !Loaded("BG_Street"));

            // An unknown actor is skipped; the actors after it still come on stage.
            DialogueStage.Instance.SetActors(new List<string> { "Vex", "Nobody", "Nola" });
            Assert.Equal(new[] { "Vex", "Nola" }, DialogueStage.Instance.actorsOnStage);
        }

        [Fact]
        public void ALaterBackgroundOrActorWinsOverTheLoadOrFadeStillRunning()
        {
            // Knot K sets the office and Vex, then switches to the street; choosing Back jumps to
            // O, which asks for the office again.
            Session session = RunInk("=== K ===\n#bg: BG_Office\n#actor: Vex\nFirst.\n#bg: BG_Street\nSecond.\n* [Back] -> O\n" +
                "=== O ===\n#bg: BG_Office\nThird.\n-> END\n", "K", new List<string>(), new List<string>());
            // Back to the office just as the fade-out ends: the office is unloaded, the street is loading.
            session.Do("click");
            session.Do("wait 0.5");
            session.Do("press Choice0");
            session.Do("wait 1.5");
            // The office request, made while the street was loading, wins: the office ends up
            // loaded and the street does not.
            Assert.True(Loaded("BG_Office") && !Loaded("BG_Street"));

            // Back to the actor on stage while the fade to another is still running.
            Story.stageUi.SetCurrentActors(new List<string> { "Nola" }, null);
            Story.stageUi.SetCurrentActors(new List<string> { "Vex" }, null);
            session.Do("wait 1.5");
            Assert.Equal(new[] { "Vex" }, DialogueStage.Instance.actorsOnStage);
        }
    }
}
