/*
 * Map button for the mages academy. It can be clicked after the guards' first talk and before the
 * mages line has started. A click plays the first mages story, and when that story completes the
 * mages phase moves to TalkedFirst.
 */
using SYVILIO.Exploration.Dialogue;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.Exploration.Map
{
    public class AcademyButton : MonoBehaviour, IMapButton
    {
        public bool ShouldBeInteractable()
        {
            PlayerData playerData = GameSessionManager.Instance.playerData;
            return playerData.guardsPhase >= GuardsPhase.TalkedFirst
                && playerData.magesPhase == MagesPhase.None;
        }

        public void OnClick()
        {
            // The phase is checked again so that a click never starts the story twice.
            if (GameSessionManager.Instance.playerData.magesPhase 
                == MagesPhase.None)
            {
                StoryUi.Instance.OnStoryComplete += this.OnStoryComplete;
                StoryUi.Instance.SetPathString("Mages_1_1");
            }
        }
        
        private void OnStoryComplete()
        {
            // The handler removes itself first, so each subscription reacts to only one story end.
            StoryUi.Instance.OnStoryComplete -= this.OnStoryComplete;
            GameSessionManager.Instance.playerData.magesPhase = MagesPhase.TalkedFirst;
        }
    }
}
