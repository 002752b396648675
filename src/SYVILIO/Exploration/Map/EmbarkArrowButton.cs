using SYVILIO.Exploration.Dialogue;
using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.UI;

namespace SYVILIO.Exploration.Map
{
    /// <summary>
    /// Opens mission selection once the black market, the mages or the Thymeria line has reached its
    /// first talk.
    /// </summary>
    public class EmbarkArrowButton : MonoBehaviour, IMapButton
    {
        public MissionSelectWindow missionSelectWindow;

        public bool ShouldBeInteractable()
        {
            PlayerData playerState = GameSessionManager.Instance.playerData;
            return playerState.blackMarketPhase == BlackMarketPhase.TalkedFirst
                || playerState.magesPhase == MagesPhase.TalkedFirst
                || playerState.thymeriaPhase == ThymeriaPhase.TalkedFirst;
        }

        public void OnClick()
        {
            this.missionSelectWindow.Show();
        }
    }
}
