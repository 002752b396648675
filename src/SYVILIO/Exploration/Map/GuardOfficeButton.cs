/*
 * Map button for the guard office, which can be clicked only before the guards line has started. A
 * click plays its first story, and on completion the guards phase becomes TalkedFirst, which is
 * the phase that unlocks the academy and black market buttons.
 */
using SYVILIO.Exploration.Dialogue;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.Exploration.Map
{
    public class GuardOfficeButton : MonoBehaviour, IMapButton
    {
        public bool ShouldBeInteractable()
        {
            return GameSessionManager.Instance.playerData.guardsPhase == GuardsPhase.None;
        }

        public void OnClick()
        {
            if (GameSessionManager.Instance.playerData.guardsPhase == GuardsPhase.None)
            {
                StoryUi.Instance.OnStoryComplete += this.OnStoryComplete;
                StoryUi.Instance.SetPathString("GuardOffice_1_Vex");
            }
        }
    
        void OnStoryComplete()
        {
            StoryUi.Instance.OnStoryComplete -= this.OnStoryComplete;
            GameSessionManager.Instance.playerData.guardsPhase = GuardsPhase.TalkedFirst;
        }
    }
}
