/*
 * Map button for a story event: clickable once the guards phase has reached TalkedToGuards and the
 * Thymeria phase is still None. A click starts the story path, and its completion moves
 * thymeriaPhase to TalkedFirst, which disables the button again.
 */
using UnityEngine;

using SYVILIO.Exploration.Dialogue;
using SYVILIO.Meta;

namespace SYVILIO.Exploration.Map
{
    public class ThymeriaButton : MonoBehaviour, IMapButton
    {
        public bool ShouldBeInteractable()
        {
            var playerData = GameSessionManager.Instance.playerData; 
            // Uses >= on the enum, so any guards phase whose value is at least TalkedToGuards
            // passes.
            return playerData.guardsPhase >= GuardsPhase.TalkedToGuards && playerData.thymeriaPhase == ThymeriaPhase.None;
        }

        public void OnClick()
        {
            var playerData = GameSessionManager.Instance.playerData; 
            if (playerData.thymeriaPhase == ThymeriaPhase.None)
            {
                // The handler removes itself when the story completes, so the phase is only set
                // after this story has run.
                StoryUi.Instance.OnStoryComplete += OnStoryComplete;
                StoryUi.Instance.SetPathString("Thymeria_1_Nola");
            }
        }

        void OnStoryComplete()
        {
            StoryUi.Instance.OnStoryComplete -= OnStoryComplete;
            GameSessionManager.Instance.playerData.thymeriaPhase = ThymeriaPhase.TalkedFirst;
        }
    }
}
