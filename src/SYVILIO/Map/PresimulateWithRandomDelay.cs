using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Map
{
    /// <summary>
    /// Staggers looping particle effects so that copies of the same effect do not fire in sync.
    /// Each copy starts at a random point in a cycle made of the effect's duration plus a random
    /// idle delay.
    /// </summary>
    public class PresimulateWithRandomDelay : MonoBehaviour
    {
        public List<ParticleSystem> particleSystems;
        public float minDelayAfter;
        public float maxDelayAfter;

        float _timer;
        
        void OnValidate()
        {
            // Fills the list from child particle systems in the editor.
            this.Autofill(ref this.particleSystems, true, AutofillMode.LookInChildren);
        }

        void Start()
        {
            this.Presimulate();
        }

        void Presimulate()
        {
            float maxDuration = 0f;
            foreach (ParticleSystem ps in this.particleSystems)
            {
                maxDuration = Mathf.Max(maxDuration, ps.main.duration);
            }

            // The random roll covers the longest duration plus the width of the delay range. For
            // example, a duration of 2 and delays from 1 to 3 roll from 0 to 4. Rolls under 2
            // start mid-effect and then idle, and the rest idle for the part past 2 before playing.
            float simulateTime = Random.Range(0f, maxDuration + (this.maxDelayAfter - this.minDelayAfter));
            if (simulateTime < maxDuration)
            {
                foreach (ParticleSystem ps in this.particleSystems)
                {
                    ps.Simulate(simulateTime);
                    ps.Play();
                }
                this._timer = Random.Range(this.minDelayAfter, this.maxDelayAfter);
            }
            else
            {
                this._timer = simulateTime - maxDuration;
            }
        }

        void Update()
        {
            foreach (ParticleSystem ps in this.particleSystems)
            {
                // The idle countdown runs only once every system has stopped playing.
                if (ps.isPlaying) return;
            }

            this._timer -= Time.deltaTime;
            if (this._timer <= 0f)
            {
                this.Play();
            }
        }

        void Play()
        {
            foreach (ParticleSystem ps in this.particleSystems)
            {
                ps.Play();
            }

            // Idle time before the next play, between the min and max delay.
            this._timer = Random.Range(this.minDelayAfter, this.maxDelayAfter);
        }
    }

}
