// Stand-in for UnityEngine.Time (Unity engine): simulated clock advanced by EngineHost's frame loop (1/60 s a frame).
namespace UnityEngine
{
    public static class Time
    {
        private static double _time, _unscaledTime, _fixedTime, _levelLoadTime;
        private static float _deltaTime, _unscaledDeltaTime;
        internal static bool _inFixedStep;

        public static float timeScale { get; set; } = 1f;
        public static float fixedDeltaTime { get; set; } = 0.02f;
        public static float fixedUnscaledDeltaTime => fixedDeltaTime;
        public static int frameCount { get; private set; }

        public static float time => _inFixedStep ? (float)_fixedTime : (float)_time;
        public static float deltaTime => _inFixedStep ? fixedDeltaTime : _deltaTime;
        public static float unscaledTime => (float)_unscaledTime;
        public static float unscaledDeltaTime => _unscaledDeltaTime;
        /// <summary>
        /// In this stub this is the same simulated frame clock as unscaledTime, whereas in Unity it
        /// is real time that also advances within a frame.
        /// </summary>
        public static float realtimeSinceStartup => (float)_unscaledTime;
        public static float timeSinceLevelLoad => (float)(_time - _levelLoadTime);

        internal static void Advance(float unscaledDelta)
        {
            frameCount++;
            _unscaledDeltaTime = unscaledDelta;
            _deltaTime = unscaledDelta * timeScale;
            _unscaledTime += unscaledDelta;
            _time += _deltaTime;
        }

        /// <summary>True while another fixed step fits into the scaled time of this frame; advances fixedTime.</summary>
        internal static bool NextFixedStep()
        {
            if (fixedDeltaTime <= 0f || _fixedTime + fixedDeltaTime > _time + 1e-7)
            {
                return false;
            }
            _fixedTime += fixedDeltaTime;
            return true;
        }

        internal static void MarkLevelLoad() => _levelLoadTime = _time;

        internal static void Reset()
        {
            _time = _unscaledTime = _fixedTime = _levelLoadTime = 0;
            _deltaTime = _unscaledDeltaTime = 0f;
            _inFixedStep = false;
            frameCount = 0;
            timeScale = 1f;
            fixedDeltaTime = 0.02f;
        }
    }
}
