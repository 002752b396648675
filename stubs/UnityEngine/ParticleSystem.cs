// Stand-in for UnityEngine.ParticleSystem and its MainModule, EmissionModule, ShapeModule, MinMaxCurve and Burst (Unity engine): stored settings and a play clock, no particles, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    /// <summary>
    /// Keeps the settings the game reads and scales, and a playback clock: Play runs it, Simulate
    /// fast-forwards and leaves it paused, and a non-looping system stops playing once main.duration
    /// has elapsed. The clock follows Time.time, so it needs no frame message. Settings live in
    /// serialized fields, so Instantiate copies them; the modules are views that write through.
    /// </summary>
    public class ParticleSystem : Component
    {
        private enum PlaybackState
        {
            Stopped,
            Playing,
            Paused,
        }

        [SerializeField]
        private float _duration = 5f;

        [SerializeField]
        private bool _loop = true;

        [SerializeField]
        private MinMaxCurve _startSizeX = new MinMaxCurve(1f);

        [SerializeField]
        private MinMaxCurve _startSizeY = new MinMaxCurve(1f);

        [SerializeField]
        private MinMaxCurve _startSizeZ = new MinMaxCurve(1f);

        [SerializeField]
        private Vector3 _shapeScale = new Vector3(1f, 1f, 1f);

        [SerializeField]
        private float _rateOverTimeMultiplier = 10f;

        [SerializeField]
        private float _rateOverDistanceMultiplier;

        [SerializeField]
        private Burst[] _bursts = new Burst[0];

        private PlaybackState _state;

        /// <summary>Playback time at <see cref="_anchor"/>; while playing it grows with Time.time.</summary>
        private float _time;

        private float _anchor;

        public MainModule main
        {
            get { return new MainModule(this); }
        }

        public ShapeModule shape
        {
            get { return new ShapeModule(this); }
        }

        public EmissionModule emission
        {
            get { return new EmissionModule(this); }
        }

        public bool isPlaying
        {
            // Unlike Unity, where a non-looping system still counts as playing until its last
            // particle dies, this stub has no particles, so isPlaying turns false as soon as
            // main.duration has elapsed.
            get { return _state == PlaybackState.Playing && (_loop || CurrentTime() < _duration); }
        }

        /// <summary>
        /// Starts playback, or resumes it after Simulate. A system that is already playing goes on;
        /// one that finished its duration starts over.
        /// </summary>
        public void Play(bool withChildren = true)
        {
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.PlaySelf();
            }
        }

        /// <summary>Fast-forwards by t seconds (from 0 when restart) and leaves the system paused.</summary>
        public void Simulate(float t, bool withChildren = true, bool restart = true, bool fixedTimeStep = true)
        {
            // fixedTimeStep is ignored and the clock just adds t, while Unity steps the simulation
            // in fixed-delta increments when it is true.
            foreach (ParticleSystem system in Systems(withChildren))
            {
                system.SimulateSelf(t, restart);
            }
        }

        private List<ParticleSystem> Systems(bool withChildren)
        {
            List<ParticleSystem> systems = new List<ParticleSystem>();
            if (withChildren)
            {
                GetComponentsInChildren(true, systems);
            }
            else
            {
                systems.Add(this);
            }

            return systems;
        }

        private void PlaySelf()
        {
            if (isPlaying)
            {
                return;
            }

            if (_state != PlaybackState.Paused)
            {
                _time = 0f;
            }

            _anchor = Time.time;
            _state = PlaybackState.Playing;
        }

        private void SimulateSelf(float t, bool restart)
        {
            float start = restart ? 0f : CurrentTime();
            _time = start + Math.Max(0f, t);
            if (!_loop)
            {
                _time = Math.Min(_time, _duration);
            }

            _anchor = Time.time;
            _state = PlaybackState.Paused;
        }

        private float CurrentTime()
        {
            if (_state != PlaybackState.Playing)
            {
                return _time;
            }

            return _time + (Time.time - _anchor);
        }

        /// <summary>
        /// Keeps only constantMin, constantMax and curveMultiplier; Unity's MinMaxCurve also has a
        /// mode, a constant and curves, which this stub lacks.
        /// </summary>
        [Serializable]
        public struct MinMaxCurve
        {
            [SerializeField]
            private float _constantMin;

            [SerializeField]
            private float _constantMax;

            [SerializeField]
            private float _curveMultiplier;

            public MinMaxCurve(float constant)
            {
                _constantMin = constant;
                _constantMax = constant;
                _curveMultiplier = constant;
            }

            public float constantMin
            {
                get { return _constantMin; }
                set { _constantMin = value; }
            }

            public float constantMax
            {
                get { return _constantMax; }
                set { _constantMax = value; }
            }

            public float curveMultiplier
            {
                get { return _curveMultiplier; }
                set { _curveMultiplier = value; }
            }

            public static implicit operator MinMaxCurve(float constant)
            {
                return new MinMaxCurve(constant);
            }
        }

        /// <summary>
        /// Holds only a time and a count; Unity's Burst also has cycleCount, repeatInterval and
        /// probability, which this stub lacks.
        /// </summary>
        [Serializable]
        public struct Burst
        {
            [SerializeField]
            private float _time;

            [SerializeField]
            private MinMaxCurve _count;

            public Burst(float time, MinMaxCurve count)
            {
                _time = time;
                _count = count;
            }

            public float time
            {
                get { return _time; }
                set { _time = value; }
            }

            public MinMaxCurve count
            {
                get { return _count; }
                set { _count = value; }
            }
        }

        public struct MainModule
        {
            private readonly ParticleSystem _system;

            internal MainModule(ParticleSystem system)
            {
                _system = system;
            }

            public float duration
            {
                get { return _system._duration; }
                set { _system._duration = value; }
            }

            public bool loop
            {
                get { return _system._loop; }
                set { _system._loop = value; }
            }

            public MinMaxCurve startSizeX
            {
                get { return _system._startSizeX; }
                set { _system._startSizeX = value; }
            }

            public MinMaxCurve startSizeY
            {
                get { return _system._startSizeY; }
                set { _system._startSizeY = value; }
            }

            public MinMaxCurve startSizeZ
            {
                get { return _system._startSizeZ; }
                set { _system._startSizeZ = value; }
            }
        }

        public struct ShapeModule
        {
            private readonly ParticleSystem _system;

            internal ShapeModule(ParticleSystem system)
            {
                _system = system;
            }

            public Vector3 scale
            {
                get { return _system._shapeScale; }
                set { _system._shapeScale = value; }
            }
        }

        public struct EmissionModule
        {
            private readonly ParticleSystem _system;

            internal EmissionModule(ParticleSystem system)
            {
                _system = system;
            }

            public float rateOverTimeMultiplier
            {
                get { return _system._rateOverTimeMultiplier; }
                set { _system._rateOverTimeMultiplier = value; }
            }

            public float rateOverDistanceMultiplier
            {
                get { return _system._rateOverDistanceMultiplier; }
                set { _system._rateOverDistanceMultiplier = value; }
            }

            /// <summary>Setting it grows (with empty bursts) or cuts the burst list.</summary>
            public int burstCount
            {
                get { return _system._bursts.Length; }
                set { Array.Resize(ref _system._bursts, Math.Max(0, value)); }
            }

            public Burst GetBurst(int index)
            {
                return _system._bursts[index];
            }

            public void SetBurst(int index, Burst burst)
            {
                _system._bursts[index] = burst;
            }
        }
    }
}
