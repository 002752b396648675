// The town map "TownMap": the map buttons with their location scripts, the first-visit cinematic and the mission
// select and confirm windows.
using System.Collections.Generic;
using System.Globalization;
using System.Linq;
using System.Text;
using SYVILIO.Exploration.Map;
using SYVILIO.Meta;
using SYVILIO.Shared;
using TMPro;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public const string MapSceneName = "TownMap";

        static partial void RegisterMap()
        {
            Show.AddSection("town map", MapSection);
            // The callback runs in the order written. The session manager is added first, and the
            // map's own CinematicManager comes before the map and its director, so both exist by
            // the time the map's components are added.
            Build.Scene(MapSceneName, () =>
            {
                // First, so the session manager wakes before the map reads the player data.
                AddSessionManager();
                Build.TopDownCamera(Vector3.zero, 5f);
                // The map plays its cinematic in its Awake, before a directly opened scene has the master scene's
                // manager; the manager is found on first use, so this one serves until the map is left.
                Build.Go("CinematicManager").AddComponent<CinematicManager>();
                Transform canvas = Build.Canvas("MapCanvas").transform;
                GameObject map = Build.Ui("Map", canvas);
                // The director is a child of the map object and goes to MapScreenController as its
                // first-time cinematic. Build.Director takes the 2.0 as given.
                PlayableDirector cinematic = Build.Director(map.transform, "FirstVisitCinematic", 2.0);

                // The order of this list is a rule: the embark arrow must stay at index 4, because
                // the mission window is wired to it by that index below. The four locations use
                // the default HideUnderlay mode. Only the embark arrow passes HideEntirely, so it
                // alone has no Underlay child. The positions are local offsets inside the Map
                // object.
                var buttons = new List<MapButton>
                {
                    Location<GuardOfficeButton>(map.transform, "GuardOffice", "Guard Office", new Vector3(0f, 200f)),
                    Location<AcademyButton>(map.transform, "Academy", "Academy", new Vector3(-500f, 300f)),
                    Location<BlackMarketButton>(map.transform, "BlackMarket", "Black Market", new Vector3(400f, -250f)),
                    Location<ThymeriaButton>(map.transform, "Thymeria", "Thymeria", new Vector3(-400f, -300f)),
                    Location<EmbarkArrowButton>(map.transform, "EmbarkArrow", "Embark", new Vector3(850f, -450f),
                        MapButton.ActivationMode.HideEntirely),
                };
                // buttons[4] is the embark arrow. Its missionSelectWindow field gets the select
                // window that MissionWindows builds on the same canvas.
                Build.Set(buttons[4].GetComponent<EmbarkArrowButton>(), "missionSelectWindow", MissionWindows(canvas));
                // MapScreenController keeps this same list, so MapSection reports the buttons in
                // this order.
                Build.Add<MapScreenController>(map, ("firstTimeCinematic", cinematic), ("buttons", buttons));
            });
        }

        // The player data's phases and, per map button, its lock, underlay, alpha, scale and reticle corners.
        static string MapSection()
        {
            MapScreenController map = Object.FindObjectOfType<MapScreenController>();
            PlayerData data = GameSessionManager.Instance != null ? GameSessionManager.Instance.playerData : null;
            // Returns null when the open scene has no MapScreenController, or when there is no
            // session manager or player data, so no partial report is built.
            if (map == null || data == null)
            {
                return null;
            }

            var sb = new StringBuilder();
            sb.AppendLine($"phases: guards {data.guardsPhase}, thymeria {data.thymeriaPhase}, black market " +
                $"{data.blackMarketPhase}, mages {data.magesPhase}; map seen {data.hasSeenMap}; cinematic playing " +
                $"{CinematicManager.Instance != null && CinematicManager.Instance.IsPlayingCinematic}");
            foreach (MapButton button in map.buttons)
            {
                // Each location got its own CanvasGroup in Location. Its interactable flag reads
                // as open or locked, and its alpha is what is reported as the button's alpha.
                CanvasGroup group = button.GetComponent<CanvasGroup>();
                // Passing true also searches inactive children, so the reticle is found even while
                // it is hidden.
                SelectionReticle reticle = button.GetComponentInChildren<SelectionReticle>(true);
                // Buttons built with HideEntirely have a null underlay and report "none". The
                // others report whether their Underlay child is active.
                string underlay = button.underlay == null ? "none" : button.underlay.activeSelf ? "shown" : "hidden";
                // InvariantCulture keeps a dot as the decimal mark, and "0.##" drops trailing
                // zeros. For example, alpha 0.5 prints "0.5", scale 1 prints "1", and 1.234 prints
                // "1.23". Corner scales are listed only while the top-left corner is active, and
                // only the x component is used.
                sb.AppendLine(string.Format(CultureInfo.InvariantCulture,
                    "{0}: {1}, underlay {2}, alpha {3:0.##}, scale {4:0.##}, reticle {5}", button.name,
                    group.interactable ? "open" : "locked", underlay, group.alpha, button.transform.localScale.x,
                    reticle.topLeft.activeSelf ? "shown, corner scales " + string.Join(" ", new[] { reticle.topLeft,
                        reticle.topRight, reticle.bottomLeft, reticle.bottomRight }.Select(c =>
                        c.transform.localScale.x.ToString("0.##", CultureInfo.InvariantCulture))) : "hidden"));
            }

            return sb.ToString();
        }

        // A location: Button, CanvasGroup, its IMapButton T, MapButton, ReticleHandler; children Underlay (when the
        // mode hides only that), Label and the SelectionReticle with its four corners.
        static MapButton Location<T>(Transform parent, string name, string label, Vector3 position,
            MapButton.ActivationMode mode = MapButton.ActivationMode.HideUnderlay) where T : Component
        {
            GameObject go = Build.Button(parent, name, label).gameObject;
            go.transform.localPosition = position;
            GameObject underlay = null;
            // Only HideUnderlay buttons get an Underlay. SetAsFirstSibling puts it before the
            // label and the reticle, and uGUI draws earlier siblings first, so the underlay sits
            // behind them.
            if (mode == MapButton.ActivationMode.HideUnderlay)
            {
                underlay = Build.Ui("Underlay", go.transform);
                underlay.AddComponent<Image>();
                underlay.transform.SetAsFirstSibling();
            }

            go.AddComponent<CanvasGroup>();
            // T is the location's own script, such as GuardOfficeButton. It is added before
            // MapButton, which is attached last.
            go.AddComponent<T>();
            go.AddComponent<ReticleHandler>();

            GameObject reticle = Build.Ui("SelectionReticle", go.transform);
            // The reticle starts invisible at alpha 0.
            reticle.AddComponent<CanvasGroup>().alpha = 0f;
            Build.Add<SelectionReticle>(reticle, ("topLeft", Corner(reticle, "TopLeft")),
                ("topRight", Corner(reticle, "TopRight")), ("bottomLeft", Corner(reticle, "BottomLeft")),
                ("bottomRight", Corner(reticle, "BottomRight")));
            // For HideEntirely buttons the underlay passed here is null, matching the "none" case
            // in MapSection.
            return Build.Add<MapButton>(go, ("underlay", underlay), ("activationMode", mode));
        }

        /// <summary>
        /// Each corner is a plain Image child of the reticle, named after its position.
        /// SelectionReticle gets the four corners as separate fields.
        /// </summary>
        static GameObject Corner(GameObject reticle, string name)
        {
            GameObject corner = Build.Ui(name, reticle.transform);
            corner.AddComponent<Image>();
            return corner;
        }

        // MissionSelectWindow (three mission buttons, the filigrees between them, Back) and MissionConfirmWindow
        // (title, Cancel, Embark), both hidden until the embark arrow opens them.
        static MissionSelectWindow MissionWindows(Transform canvas)
        {
            GameObject selectGo = Build.Ui("MissionSelectWindow", canvas);
            GameObject confirmGo = Build.Ui("MissionConfirmWindow", canvas);
            TextMeshProUGUI title = Build.Text(confirmGo.transform, "MissionTitle");
            Button cancel = Build.Button(confirmGo.transform, "Cancel", "Cancel");
            Button embark = Build.Button(confirmGo.transform, "Embark", "Embark");
            // The confirm window is built first because the select window is given a reference to
            // it.
            MissionConfirmWindow confirm = Build.Add<MissionConfirmWindow>(confirmGo,
                ("missionTitleText", title), ("embarkButton", embark), ("cancelButton", cancel));

            var missionButtons = new List<MissionButton>();
            var filigrees = new List<GameObject>();
            // For i from 1 to 3, a filigree is added before every button except the first. The
            // children therefore come out as Mission1, Filigree1, Mission2, Filigree2, Mission3:
            // two filigrees between three buttons. At i = 2 the name is Filigree1.
            for (int i = 1; i <= 3; i++)
            {
                if (i > 1)
                {
                    GameObject filigree = Build.Ui($"Filigree{i - 1}", selectGo.transform);
                    filigree.AddComponent<Image>();
                    filigrees.Add(filigree);
                }

                // The button gets no label text. Its Title and Description texts are added as
                // children and handed to MissionButton.
                Button button = Build.Button(selectGo.transform, $"Mission{i}");
                missionButtons.Add(Build.Add<MissionButton>(button.gameObject,
                    ("mainTextLabel", Build.Text(button.transform, "Title")),
                    ("subTextLabel", Build.Text(button.transform, "Description")), ("button", button)));
            }

            Button back = Build.Button(selectGo.transform, "Back", "Back");
            MissionSelectWindow select = Build.Add<MissionSelectWindow>(selectGo, ("confirmWindow", confirm),
                ("missionButtons", missionButtons), ("filigrees", filigrees), ("cancelButton", back));
            // Both windows are deactivated after all their components are added. The select window
            // is returned so the caller can give it to the embark arrow.
            selectGo.SetActive(false);
            confirmGo.SetActive(false);
            return select;
        }
    }
}
