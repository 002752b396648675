using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.SceneManagement;

namespace SYVILIO.Meta
{
    /// <summary>
    /// Loads the next content scene additively in the background and switches to it only when
    /// allowed: the active scene and any queued scenes are then unloaded, and the new scene becomes
    /// the active one.
    /// </summary>
    public class SceneLoadHandler : MonoBehaviour
    {
        /// <summary>
        /// Raised as a switch begins, before anything is unloaded, so listeners can queue more
        /// scenes in sceneIndexesToUnload.
        /// </summary>
        public event UnityAction OnJustBeforeSceneUnload;

        /// <summary>
        /// Build indexes unloaded along with the active scene at the next switch; emptied by it.
        /// </summary>
        public List<int> sceneIndexesToUnload { get; } = new List<int>();

        AsyncOperation _loadOp;
        int _loadingIndex;
        Action<Scene> _onLoaded;

        public void BeginLoadingScene(int buildIndex, Action<Scene> onLoaded)
        {
            _loadingIndex = buildIndex;
            _onLoaded = onLoaded;
            _loadOp = SceneManager.LoadSceneAsync(buildIndex, LoadSceneMode.Additive);
            _loadOp.allowSceneActivation = false;
        }

        public void AllowSceneLoadToFinish()
        {
            OnJustBeforeSceneUnload?.Invoke();

            // The active scene is the content scene being left, unless only the master scene is open.
            int current = SceneManager.GetActiveScene().buildIndex;
            if (current != GameSessionManager.Instance.masterScene.BuildIndex && !sceneIndexesToUnload.Contains(current)) sceneIndexesToUnload.Add(current);
            // A session opened with its content scene keeps its manager when that scene goes.
            if (sceneIndexesToUnload.Contains(gameObject.scene.buildIndex)) DontDestroyOnLoad(transform.root.gameObject);
            foreach (int index in sceneIndexesToUnload)
            {
                // Pooled objects placed in the scene go back to their pools before it is unloaded.
                if (PoolManager.Instance != null) PoolManager.Instance.FreeAllObjects(index);
                SceneManager.UnloadSceneAsync(index);
            }
            sceneIndexesToUnload.Clear();

            // Held in locals, so a load begun from the callback cannot change them.
            int loadingIndex = _loadingIndex;
            Action<Scene> onLoaded = _onLoaded;
            _loadOp.completed += op =>
            {
                Scene scene = SceneManager.GetSceneByBuildIndex(loadingIndex);
                SceneManager.SetActiveScene(scene);
                onLoaded?.Invoke(scene);
            };
            _loadOp.allowSceneActivation = true;
            _loadOp = null;
        }
    }
}
