using System;
using UnityEngine;
using UnityEngine.Playables;

namespace SYVILIO.Shared
{
    /// <summary>
    /// Plays cutscene directors and tells whether one is running.
    /// </summary>
    public class CinematicManager : MonoBehaviour
    {
        static CinematicManager _instance;

        /// <summary>
        /// Found on first use, so a manager in a scene loaded later is found too.
        /// </summary>
        public static CinematicManager Instance
        {
            get
            {
                if (_instance == null) _instance = FindObjectOfType<CinematicManager>();
                return _instance;
            }
        }

        int _playingCount;

        public bool IsPlayingCinematic => _playingCount > 0;

        /// <summary>
        /// onComplete runs when the director stops. Without a director, or with one that has nothing
        /// to play, it runs at once.
        /// </summary>
        public void PlayCinematic(PlayableDirector director, Action onComplete)
        {
            if (director == null)
            {
                onComplete?.Invoke();
                return;
            }

            _playingCount++;

            void OnStopped(PlayableDirector stoppedDirector)
            {
                stoppedDirector.stopped -= OnStopped;
                _playingCount--;
                onComplete?.Invoke();
            }

            director.stopped += OnStopped;
            director.Play();
            // A director with nothing to play does not start, so it completes at once too.
            if (director.state != PlayState.Playing) OnStopped(director);
        }
    }
}
