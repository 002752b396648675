using System;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Playables;
using System.Collections.Generic;
using SYVILIO.Ink;
using SYVILIO.Meta;

namespace SYVILIO.Exploration.Dialogue
{
    /// <summary>
    /// One instance held by BackgroundManager; its fields are filled in again before every
    /// transition. A class, so its coroutine and director handlers act on that instance.
    /// </summary>
    public class BackgroundTransitionHandler
    {
        public BackgroundManager backgroundManager;

        public int backgroundToFadeOut;
        public int backgroundToFadeIn;

        public Action<int> OnTransitionOccurred;
        public Logger logger;

        Coroutine _currentCoroutine;
        PlayableDirector _currentPlaying;

        /// <summary>
        /// True from fade-out start until fade-in stops, including the coroutine's unload and load
        /// steps.
        /// </summary>
        public bool isTransitioning => _currentCoroutine != null || _currentPlaying != null;

        public void DoTransition()
        {
            // Set even when no fade-out plays, so isTransitioning is true straight away;
            // OnFadeOutComplete clears it.
            _currentPlaying = backgroundManager.fadeOutDirector;
            // If there's nothing currently loaded its easier (and preferred) to just start loading it up
            if (backgroundToFadeOut >= 0)
            {
                // Removing before adding stops the handler being attached twice when transitions
                // repeat.
                backgroundManager.fadeOutDirector.stopped -= OnFadeOutComplete; 
                backgroundManager.fadeOutDirector.stopped += OnFadeOutComplete; 
                backgroundManager.fadeOutDirector.Play();
                logger.LogVerbose($"Play fade out {backgroundManager.fadeOutDirector}");
            }
            else
            {
                // A negative index means no background is loaded, so there is nothing to fade out.
                OnFadeOutComplete(null);
            }
        }

        void OnFadeOutComplete(PlayableDirector director)
        {
            _currentPlaying = null;
            _currentCoroutine = backgroundManager.StartCoroutine(OnFadeOutCompleteCoro());
        }

        System.Collections.IEnumerator OnFadeOutCompleteCoro()
        {
            // If there was something loaded, unload it
            if (backgroundToFadeOut >= 0)
            {
                logger.LogVerbose($"Begin unload {backgroundToFadeOut}");
                // Reported as soon as asked for: a cancel does not stop the unload, so a later
                // transition must not unload this scene again.
                OnTransitionOccurred?.Invoke(-1);
                // The old scene is fully unloaded before the new one loads, so both are never
                // loaded together.
                yield return SceneManager.UnloadSceneAsync(backgroundToFadeOut);
                logger.LogVerbose($"Finish unload {backgroundToFadeOut}");
            }

            // Start loading the next one
            logger.LogVerbose($"Begin load {backgroundToFadeIn}");
            // Reports the new build index so the manager records it as the current background,
            // already while it loads: a cancel does not stop the load either.
            OnTransitionOccurred?.Invoke(backgroundToFadeIn);
            yield return SceneManager.LoadSceneAsync(
                backgroundToFadeIn,
                LoadSceneMode.Additive
            );
            logger.LogVerbose($"Finish load {backgroundToFadeIn}");

            // Start the scene fading in
            _currentPlaying = backgroundManager.fadeInDirector;
            backgroundManager.fadeInDirector.stopped -= OnFadeInComplete;
            backgroundManager.fadeInDirector.stopped += OnFadeInComplete;
            backgroundManager.fadeInDirector.Play();
            logger.LogVerbose($"Play fade in {backgroundManager.fadeInDirector}");
        }

        void OnFadeInComplete(PlayableDirector director)
        {
            _currentPlaying = null;
        }

        public void CancelTransition()
        {
            if (_currentCoroutine != null)
            {
                backgroundManager.StopCoroutine(_currentCoroutine);
                _currentCoroutine = null;
            }

            if (_currentPlaying != null)
            {
                // Both handlers are removed because the stored director may be either the fade-out
                // or the fade-in one.
                _currentPlaying.stopped -= OnFadeInComplete;
                _currentPlaying.stopped -= OnFadeOutComplete;
                _currentPlaying.Stop();
                _currentPlaying = null;
            }
        }
    }

    public class BackgroundManager : MonoBehaviour
    {
        [Serializable]
        public struct Background
        {
            public string name;
            public SceneReference scene;
        }

        /// <summary>
        /// -1 means no background scene is loaded.
        /// </summary>
        int _currentBackgroundIndex = -1;
        public StoryUi storyUi;
        public PlayableDirector fadeOutDirector;
        public PlayableDirector fadeInDirector;
        public List<Background> backgrounds;

        Logger _logger;
        BackgroundTransitionHandler _transitionHandler = new BackgroundTransitionHandler();

        void Awake()
        {
            _logger = new Logger(this);
            GameSessionManager.Instance.sceneLoadHandler.OnJustBeforeSceneUnload += UnloadScene;
        }

        void UnloadScene()
        {
            _transitionHandler.CancelTransition();
            // Index 0 is never queued for unload here, nor is -1.
            if (_currentBackgroundIndex > 0)
            {
                GameSessionManager.Instance.sceneLoadHandler.sceneIndexesToUnload.Add(_currentBackgroundIndex);
                _currentBackgroundIndex = -1;
            }
        }

        void Start()
        {
            storyUi.OnHandleTag += OnHandleTag;
            _transitionHandler.OnTransitionOccurred += OnTransitionOccurred;
        }

        void OnHandleTag(string name, string value)
        {
            // Handle commands {background:background_name}
            if (name.Equals("bg", StringComparison.OrdinalIgnoreCase) || name.Equals("background", StringComparison.OrdinalIgnoreCase))
            {
                var background = GetBackground(value);
                if (background.TryGet(out var bg))
                {
                    // Starting a new background cancels any running fade or load before the
                    // handler fields are overwritten.
                    if (_transitionHandler.isTransitioning) _transitionHandler.CancelTransition();
                    _transitionHandler.backgroundManager = this;
                    _transitionHandler.backgroundToFadeIn = bg.scene.BuildIndex;
                    // Uses the index last reported by OnTransitionOccurred, which follows the
                    // unload and load asked for, even by a cancelled transition.
                    _transitionHandler.backgroundToFadeOut = _currentBackgroundIndex;
                    _transitionHandler.logger = _logger;
                    _transitionHandler.DoTransition();
                }
                else
                {
                    Debug.LogError($"Processing background tag, but no background with name {value} can be found!");
                }
            }
        }

        void OnTransitionOccurred(int sceneIndex) => _currentBackgroundIndex = sceneIndex;

        /// <summary>
        /// Name matching ignores case; the first match wins when names repeat, and null means none
        /// found.
        /// </summary>
        Background? GetBackground(string name)
        {
            foreach (var b in backgrounds)
            {
                if (b.name.Equals(name, StringComparison.OrdinalIgnoreCase)) return b;
            }

            return null;
        }

        void OnDestroy()
        {
            if (GameSessionManager.Instance != null)
            {
                GameSessionManager.Instance.sceneLoadHandler.OnJustBeforeSceneUnload -= UnloadScene;
            }
        }
    }
}
