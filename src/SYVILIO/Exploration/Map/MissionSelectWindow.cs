/*
 * Lets the player pick a mission and confirm it before leaving for that mission's scene.
 * MissionSelectWindow.Show builds the mission list from the player's phases in GameSessionManager,
 * fills one button per mission and hides spare buttons. A click passes that mission to
 * MissionConfirmWindow.Show, which stores it. The embark button then uses the stored mission's
 * scene build index to begin and finish a scene load.
 */
using System.Collections.Generic;
using I2.Loc;
using SYVILIO.Meta;
using TMPro;
using UnityEngine;
using UnityEngine.UI;
using Button = UnityEngine.UI.Button;

namespace SYVILIO.Exploration.Map
{
    /// <summary>
    /// Show must run before embark is clicked, because OnEmbarkClicked reads _missionInfo, which is
    /// null until then.
    /// </summary>
    public class MissionConfirmWindow : MonoBehaviour
    {
        public TextMeshProUGUI missionTitleText;
        public Button         embarkButton;
        public Button         cancelButton;

        private MissionInfo _missionInfo;

        /// <summary>
        /// Listeners are added once here, since they read _missionInfo at click time rather than
        /// capturing a mission.
        /// </summary>
        public void Awake()
        {
            embarkButton.onClick.AddListener(OnEmbarkClicked);
            cancelButton.onClick.AddListener(OnCancelClicked);
        }

        private void OnEmbarkClicked()
        {
            GameSessionManager.Instance.BeginLoadScene(_missionInfo.scene.BuildIndex);
            GameSessionManager.Instance.FinishLoadScene();
        }

        private void OnCancelClicked()
        {
            Hide();
        }

        internal void Show(MissionInfo info)
        {
            gameObject.SetActive(true);
            missionTitleText.text = LocalizationManager.GetTermTranslation(info.mainText);
            _missionInfo          = info;
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }
    }


    public class MissionSelectWindow : MonoBehaviour
    {
        public MissionConfirmWindow confirmWindow;

        public List<MissionButton> missionButtons;
        public List<GameObject>    filigrees;

        public Button cancelButton;

        public void Show()
        {
            gameObject.SetActive(true);

            // Show can run many times, so clearing first keeps OnCancel from being added again on
            // each call.
            cancelButton.onClick.RemoveAllListeners();
            cancelButton.onClick.AddListener(OnCancel);

            UpdateButtons();
        }

        public void Hide()
        {
            gameObject.SetActive(false);
        }

        private void UpdateButtons()
        {
            var missions = GetMissionInfo();
            // The loop runs to the larger count so spare buttons are hidden too. With three
            // missions and two buttons, slots 0 and 1 are filled and i = 2 throws.
            for (int i = 0; i < Mathf.Max(missions.Count, missionButtons.Count); i++)
            {
                if (i >= missions.Count || i >= missionButtons.Count)
                {
                    if (i >= missionButtons.Count)
                        throw new System.InvalidOperationException("Too many missions!");
                    if (i >= missions.Count)
                    {
                        missionButtons[i].gameObject.SetActive(false);
                        // The filigree before an unused slot is hidden with it. For example, one
                        // mission with three buttons hides buttons 1 and 2 and filigrees 0 and 1.
                        if (i > 0)
                        {
                            // filigrees[i-1] sits between buttons i-1 and i, so the list needs at
                            // least one fewer entry than missionButtons.
                            filigrees[i-1].SetActive(false);
                        }
                    }
                    continue;
                }
                
                var mission = missions[i];
                // A button hidden as spare by an earlier Show is shown again once its mission unlocks.
                missionButtons[i].gameObject.SetActive(true);
                if (i > 0) filigrees[i-1].SetActive(true);

                missionButtons[i].mainTextLabel.text = LocalizationManager.GetTermTranslation(mission.mainText);
                missionButtons[i].subTextLabel.text  = LocalizationManager.GetTermTranslation(mission.subText);

                // mission is declared inside the loop, so each lambda captures its own mission
                // rather than the last one. The listener of an earlier Show is removed first.
                missionButtons[i].button.onClick.RemoveAllListeners();
                missionButtons[i].button.onClick.AddListener(() => OnButtonClick(mission));
            }
        }

        private void OnCancel()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// The select window stays active under the confirm window, so cancelling there returns to
        /// this list.
        /// </summary>
        private void OnButtonClick(MissionInfo info)
        {
            confirmWindow.Show(info);
        }

        /// <summary>
        /// Missions are checked in a fixed order, and each one appears only while its phase is
        /// TalkedFirst. An empty list hides every button and no filigree is shown.
        /// </summary>
        private List<MissionInfo> GetMissionInfo()
        {
            var missions = new List<MissionInfo>();
            var player   = GameSessionManager.Instance.playerData;

            if (player.thymeriaPhase == ThymeriaPhase.TalkedFirst)
                missions.Add(MissionInfo.From("thymeria", 1));
            if (player.magesPhase == MagesPhase.TalkedFirst)
                missions.Add(MissionInfo.From("academy", 1));
            if (player.blackMarketPhase == BlackMarketPhase.TalkedFirst)
                missions.Add(MissionInfo.From("black-market", 1));

            return missions;
        }
    }
}
