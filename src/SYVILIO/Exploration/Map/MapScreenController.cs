/*
 * Runs the map screen. On Awake it gathers the MapButtons under this object and plays a
 * first-visit cinematic once, marking the map as seen. Every frame it force-disables all buttons
 * while a cinematic is playing or the story UI is shown, and refreshes each button's state.
 */
using System.Collections.Generic;
using SYVILIO.Exploration.Dialogue;
using SYVILIO.Meta;
using SYVILIO.Shared;
using UnityEngine;
using UnityEngine.Playables;

namespace SYVILIO.Exploration.Map
{
    public class MapScreenController : MonoBehaviour
    {
        public PlayableDirector firstTimeCinematic;
        
        public List<MapButton> buttons;

        void Awake()
        {
            // The list is refilled from the child buttons, replacing what was set in the
            // inspector; inactive children are left out.
            this.GetComponentsInChildren(this.buttons);
            if (!GameSessionManager.Instance.playerData.hasSeenMap)
            {
                CinematicManager.Instance.PlayCinematic(this.firstTimeCinematic, null);
                GameSessionManager.Instance.playerData.hasSeenMap = true;
            }
        }

        void Update()
        {
            this.UpdateButtonState();
        }

        void UpdateButtonState()
        {
            foreach (var button in this.buttons)
            {
                button.ForceDisabled(CinematicManager.Instance.IsPlayingCinematic || StoryUi.Instance.IsShown);
                button.UpdateState();
            }
        }
    }
}
