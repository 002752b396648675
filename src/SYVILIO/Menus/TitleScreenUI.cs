/*
 * Title screen that starts a new game when its button is pressed. The button is disabled right
 * away so that repeated clicks cannot start a second load. The main scene is then loaded
 * additively, and only when that load is done does the session begin empty at the chosen story
 * path and finish the scene load.
 */
using System.Collections;
using System.Collections.Generic;
using SYVILIO.Ink;
using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.UI;

namespace SYVILIO.Menus
{
    public class TitleScreenUI : MonoBehaviour
    {
        public TextAsset story;
        /// <summary>
        /// Names the field that holds the story this path belongs to.
        /// </summary>
        [InkKnot("story")]
        public string initialStoryPath;
        public SceneReference mainScene;
        public Button startButton;

        void Awake()
        {
            startButton.onClick.AddListener(StartGame);
        }

        void StartGame()
        {
            this.startButton.interactable = false;
            this.StartCoroutine(this.LoadInitialScene());
        }

        IEnumerator LoadInitialScene()
        {
            yield return SceneManager.LoadSceneAsync(this.mainScene.BuildIndex, LoadSceneMode.Additive);
            GameSessionManager.Instance.BeginLoadEmpty(this.initialStoryPath);
            GameSessionManager.Instance.FinishLoadScene();
        }
    }
}
