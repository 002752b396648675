/*
 * Drives the TownMap scene through a Host Session's text commands and checks the map buttons, the
 * story panel, the mission windows and the story phases kept in PlayerData. Each test starts a
 * fresh session on the map through Open. Some tests then set phases directly and wait briefly so
 * the buttons refresh. A press replies either "pressed X" or the reason it was refused, and show
 * prints the screen as text that the tests search. Scene objects are found by name, inactive ones
 * included. Selection is driven by calling the handlers directly, because no command sends it.
 */
using System.Linq;
using Host;
using SYVILIO.Exploration.Dialogue;
using SYVILIO.Exploration.Map;
using SYVILIO.Meta;
using SYVILIO.Shared;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.SceneManagement;
using Xunit;

namespace Tests
{
    public class MapTests
    {
        // Opens the town map directly and lets its 2 s first-visit cinematic end.
        static Session Open(bool waitCinematic = true)
        {
            var session = new Session();
            session.Start("TownMap");
            // Passing false leaves the cinematic running, so a test can check what it locks.
            if (waitCinematic)
            {
                session.Do("wait 2");
            }

            return session;
        }

        /// <summary>
        /// Holds the story phases and the first-visit flag that the tests read and set.
        /// </summary>
        static PlayerData Data => GameSessionManager.Instance.playerData;

        /// <summary>
        /// Inactive objects are included so hidden ones can still be found. First throws if no
        /// component of that type has the name.
        /// </summary>
        static T Logic<T>(string name) where T : Component =>
            Object.FindObjectsByType<T>(FindObjectsInactive.Include, FindObjectsSortMode.None).First(c => c.name == name);

        /// <summary>
        /// activeSelf is the object's own flag, whatever its parents' state.
        /// </summary>
        static bool Active(string name) => Logic<Transform>(name).gameObject.activeSelf;

        static void ClickThroughStory(Session session)
        {
            // At most 20 clicks, so a story that never closes fails the assertion instead of
            // looping.
            for (int i = 0; i < 20 && StoryUi.Instance.IsShown; i++)
            {
                session.Do("click");
            }

            Assert.False(StoryUi.Instance.IsShown);
        }

        // Presses a location, returns the story's first line, then clicks until the story ends.
        static string PlayStory(Session session, string button)
        {
            // The press must be accepted, not refused.
            Assert.Equal($"pressed {button}", session.Do($"press {button}"));
            // The first line is read before any click moves the story on.
            string first = StoryUi.Instance.text.text;
            ClickThroughStory(session);
            return first;
        }

        // Selection has no typed command; the event system would send these.
        static void Select(GameObject go, bool selected)
        {
            // Every component with the matching handler receives the call, with null event data.
            foreach (Component handler in go.GetComponents<Component>())
            {
                if (selected && handler is ISelectHandler select)
                {
                    select.OnSelect(null);
                }
                else if (!selected && handler is IDeselectHandler deselect)
                {
                    deselect.OnDeselect(null);
                }
            }
        }

        [Fact]
        public void FirstVisitPlaysTheCinematicOnceAndLocksTheButtonsWhileACinematicOrAStoryShows()
        {
            Session session = Open(false);
            // Without waiting, the first-visit cinematic is still running and hasSeenMap is
            // already set.
            Assert.True(CinematicManager.Instance.IsPlayingCinematic);
            Assert.True(Data.hasSeenMap);
            // Buttons refuse presses while the cinematic plays.
            Assert.Equal("GuardOffice is not interactable", session.Do("press GuardOffice"));

            session.Do("wait 2");
            Assert.False(CinematicManager.Instance.IsPlayingCinematic);
            Assert.Equal("pressed GuardOffice", session.Do("press GuardOffice"));
            Assert.True(StoryUi.Instance.IsShown);
            // While the story is shown, the same button refuses again.
            Assert.Equal("GuardOffice is not interactable", session.Do("press GuardOffice"));
            ClickThroughStory(session);

            // A second visit, loaded the way a story's scene tag loads it, plays no cinematic.
            GameSessionManager.Instance.BeginLoadScene(SceneUtility.GetBuildIndexByScenePath("Assets/Scenes/TownMap.unity"));
            GameSessionManager.Instance.FinishLoadScene();
            // A short wait lets the reloaded scene start.
            session.Do("wait 0.1");
            Assert.False(CinematicManager.Instance.IsPlayingCinematic);
            // After the guard story, the academy is listed as a button.
            Assert.Contains("Academy [button]", session.Do("show"));
        }

        [Fact]
        public void GuardOfficeStoryUnlocksTheOthersAndEachStoryClosesItsOwnButton()
        {
            Session session = Open();
            // Before the guard story, only GuardOffice responds and the embark arrow is hidden.
            Assert.Equal("Academy is not interactable", session.Do("press Academy"));
            Assert.Equal("Thymeria is not interactable", session.Do("press Thymeria"));
            Assert.Equal("EmbarkArrow is hidden", session.Do("press EmbarkArrow"));
            Assert.False(StoryUi.Instance.IsShown);

            Assert.StartsWith("Back again", PlayStory(session, "GuardOffice"));
            // Each story moves its own phase to TalkedFirst and locks its own button.
            Assert.Equal(GuardsPhase.TalkedFirst, Data.guardsPhase);
            Assert.Equal("GuardOffice is not interactable", session.Do("press GuardOffice"));
            Assert.Equal("EmbarkArrow is hidden", session.Do("press EmbarkArrow"));

            // The Thymeria story alone unlocks the embark arrow, and the academy still opens after it.
            Assert.StartsWith("You're the one Vex sent?", PlayStory(session, "Thymeria"));
            Assert.Equal(ThymeriaPhase.TalkedFirst, Data.thymeriaPhase);
            Assert.Equal("Thymeria is not interactable", session.Do("press Thymeria"));
            Assert.Contains("EmbarkArrow [button]", session.Do("show"));

            Assert.StartsWith("The academy does not", PlayStory(session, "Academy"));
            Assert.Equal(MagesPhase.TalkedFirst, Data.magesPhase);
            Assert.Equal("Academy is not interactable", session.Do("press Academy"));

            // The black market opens too, and its story leaves the mages phase as it was.
            Assert.StartsWith("Keep your voice down", PlayStory(session, "BlackMarket"));
            Assert.Equal(BlackMarketPhase.TalkedFirst, Data.blackMarketPhase);
            Assert.Equal("BlackMarket is not interactable", session.Do("press BlackMarket"));
            Assert.Equal(MagesPhase.TalkedFirst, Data.magesPhase);
        }

        [Fact]
        public void MapButtonsEnlargeHideByModeAndShowTheirReticle()
        {
            Session session = Open();
            MapButton office = Logic<MapButton>("GuardOffice");
            SelectionReticle reticle = office.GetComponentInChildren<SelectionReticle>();
            // Only the available button shows its underlay. The hidden embark arrow is fully
            // transparent, while the locked academy stays visible.
            Assert.True(office.underlay.activeSelf);
            Assert.False(Logic<MapButton>("Academy").underlay.activeSelf);
            Assert.Equal(0f, Logic<CanvasGroup>("EmbarkArrow").alpha);
            Assert.Equal(1f, Logic<CanvasGroup>("Academy").alpha);

            session.Do("hover GuardOffice");
            // Hovering scales the button to 1.2 and shows the reticle corners, scaled past 1 and
            // equal to each other.
            Assert.Equal(1.2f, office.transform.localScale.x, 3);
            Assert.True(reticle.topLeft.activeSelf && reticle.bottomRight.activeSelf);
            Assert.True(reticle.topLeft.transform.localScale.x > 1.01f);
            Assert.Equal(reticle.topLeft.transform.localScale, reticle.bottomRight.transform.localScale);
            // A selected button stays enlarged when the pointer leaves it.
            Select(office.gameObject, true);
            session.Do("unhover GuardOffice");
            Assert.Equal(1.2f, office.transform.localScale.x, 3);
            Assert.True(reticle.topRight.activeSelf);
            Select(office.gameObject, false);
            // Once deselected, half a second brings it back to scale 1 and hides the corners.
            session.Do("wait 0.5");
            Assert.Equal(1f, office.transform.localScale.x, 3);
            Assert.False(reticle.topLeft.activeSelf || reticle.bottomLeft.activeSelf);

            // A locked button shows its reticle but does not enlarge.
            session.Do("hover Academy");
            Assert.Equal(1f, Logic<MapButton>("Academy").transform.localScale.x, 3);
            Assert.True(Logic<MapButton>("Academy").GetComponentInChildren<SelectionReticle>().topLeft.activeSelf);
        }

        [Fact]
        public void EmbarkListsTheMissionsConfirmsOneLoadsItsCombatAndAWinReturnsToTheMap()
        {
            Session session = Open();
            // Phases are set directly, and the short wait lets the map refresh its buttons.
            Data.guardsPhase = GuardsPhase.TalkedFirst;
            Data.thymeriaPhase = ThymeriaPhase.TalkedFirst;
            Data.blackMarketPhase = BlackMarketPhase.TalkedFirst;
            session.Do("wait 0.1");

            Assert.Equal("pressed EmbarkArrow", session.Do("press EmbarkArrow"));
            string screen = session.Do("show");
            Assert.Contains("Mission1 [button]\n      Title \"Smoke over Thymeria\"\n      Description \"Drive the thugs", screen);
            Assert.Contains("Mission2 [button]\n      Title \"Caulder's Debt\"", screen);
            // Only two missions here: the third slot and the second filigree stay inactive.
            Assert.False(Active("Mission3"));
            Assert.False(Active("Filigree2"));
            Assert.True(Active("Filigree1"));

            // Choosing a mission opens a confirm window with its title. Cancel closes that window
            // and Back closes the list.
            session.Do("press Mission2");
            Assert.Contains("MissionTitle \"Caulder's Debt\"", session.Do("show"));
            session.Do("press Cancel");
            Assert.False(Active("MissionConfirmWindow"));
            session.Do("press Back");
            Assert.False(Active("MissionSelectWindow"));

            session.Do("press EmbarkArrow");
            session.Do("press Mission1");
            Assert.Contains("MissionTitle \"Smoke over Thymeria\"", session.Do("show"));
            Assert.Equal("pressed Embark", session.Do("press Embark"));
            // Embark loads the mission's combat scene within a second, and the map controller is
            // gone.
            session.Do("wait 1");
            Assert.Equal("thymeria-1", SceneManager.GetActiveScene().name);
            Assert.Null(Object.FindObjectOfType<MapScreenController>());

            // Winning returns through the win knot to the map.
            session.Do("key BackQuote");
            // The BackQuote key and the typed win command win the combat.
            session.Do("type win");
            session.Do("wait 2");
            // The win story plays in the Empty scene. Two clicks and a wait bring back the map,
            // which then plays its own story.
            Assert.Equal("Empty", SceneManager.GetActiveScene().name);
            Assert.StartsWith("The warehouse is ours again", StoryUi.Instance.text.text);
            session.Do("click");
            session.Do("click");
            session.Do("wait 1");
            Assert.Equal("TownMap", SceneManager.GetActiveScene().name);
            ClickThroughStory(session);
            // The embark arrow is still offered after the return.
            Assert.Contains("EmbarkArrow [button]", session.Do("show"));
        }

        [Fact]
        public void ClicksStartTheirKnotOnlyInTheirPhase()
        {
            Open();
            Data.guardsPhase = GuardsPhase.TalkedFirst;
            Data.thymeriaPhase = ThymeriaPhase.TalkedFirst;
            Data.blackMarketPhase = BlackMarketPhase.TalkedFirst;
            // OnClick is called directly instead of through a press, so only each button's phase
            // decides whether a story starts.
            Logic<GuardOfficeButton>("GuardOffice").OnClick();
            Logic<ThymeriaButton>("Thymeria").OnClick();
            Logic<BlackMarketButton>("BlackMarket").OnClick();
            Data.magesPhase = MagesPhase.TalkedFirst;
            Logic<AcademyButton>("Academy").OnClick();
            // Every phase is already TalkedFirst, so none of the four clicks opened a story.
            Assert.False(StoryUi.Instance.IsShown);

            Data.magesPhase = MagesPhase.None;
            Logic<AcademyButton>("Academy").OnClick();
            // With the mages phase back at None, the academy's click starts its story.
            Assert.True(StoryUi.Instance.IsShown);
        }

        [Fact]
        public void AReShownMissionListBringsBackTheButtonsAndFiligreesItHid()
        {
            // The cinematic is left running; the arrow's OnClick is called directly anyway.
            Session session = Open(false);
            Data.magesPhase = MagesPhase.TalkedFirst;
            Logic<EmbarkArrowButton>("EmbarkArrow").OnClick();
            session.Do("wait 0.1");
            // With only the mages story done, the academy mission is the single entry, in the
            // first slot, and the other slots and both filigrees are hidden.
            Assert.Equal("The Academy Gate", Logic<MissionButton>("Mission1").mainTextLabel.text);
            Assert.False(Active("Mission2") || Active("Mission3") || Active("Filigree1") || Active("Filigree2"));
            session.Do("press Back");

            Data.thymeriaPhase = ThymeriaPhase.TalkedFirst;
            Data.blackMarketPhase = BlackMarketPhase.TalkedFirst;
            Logic<EmbarkArrowButton>("EmbarkArrow").OnClick();
            session.Do("wait 0.1");
            // Reopening with more phases set shows three missions, with Caulder's Debt now in the
            // third slot, and reactivates the buttons and filigrees the first showing hid.
            Assert.Equal("Caulder's Debt", Logic<MissionButton>("Mission3").mainTextLabel.text);
            Assert.True(Active("Mission2") && Active("Mission3") && Active("Filigree1") && Active("Filigree2"));
        }
    }
}
