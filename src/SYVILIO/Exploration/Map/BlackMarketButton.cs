/*
 * Map button for the black market. It can be clicked after the guards' first talk and until the
 * black market line has started. A click plays the opening black market story, and when that story
 * completes the black market phase becomes TalkedFirst.
 */
using SYVILIO.Exploration.Dialogue;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.Exploration.Map
{
    public class BlackMarketButton : MonoBehaviour, IMapButton
    {
        public bool ShouldBeInteractable()
        {
            PlayerData playerData = GameSessionManager.Instance.playerData;
            return playerData.guardsPhase >= GuardsPhase.TalkedFirst 
                && playerData.blackMarketPhase == BlackMarketPhase.None;
        }

        public void OnClick()
        {
            if (GameSessionManager.Instance.playerData.blackMarketPhase
                == BlackMarketPhase.None)
            {
                StoryUi.Instance.OnStoryComplete += this.OnStoryComplete;
                StoryUi.Instance.SetPathString("BlackMarket_1_Caulder");
            }
        }

        private void OnStoryComplete()
        {
            // The handler removes itself, so the phase is set once for each click that started the
            // story.
            StoryUi.Instance.OnStoryComplete -= this.OnStoryComplete;
            GameSessionManager.Instance.playerData.blackMarketPhase = BlackMarketPhase.TalkedFirst;
        }
    }
}
