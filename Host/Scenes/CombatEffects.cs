// The ability effect prefabs (Prefabs/Effects/*): pooled objects the job abilities spawn; their timelines raise
// "damage" and free them back to their pool at the end, like a SignalReceiver wired in the Unity editor.
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterCombatEffects()
        {
            // Fire: a burst on the target unit.
            GameObject fire = Effect("Fire", 1.0);
            Burst(fire.transform, "Flames", 1f);

            // Bolt: a beam along +Z, one tile long, stretched to the line by ParticleSystemScaler.
            GameObject bolt = Effect("Bolt", 0.8);
            ParticleSystem beam = Burst(bolt.transform, "Beam", 0.8f);
            Build.Add<ParticleSystemScaler>(bolt, ("particleSystems", new List<ParticleSystemScaler.ParticleSystemAndScaler>
            {
                new ParticleSystemScaler.ParticleSystemAndScaler
                {
                    system = beam,
                    scalers = ParticleSystemScaler.Scalers.SizeZ | ParticleSystemScaler.Scalers.ShapeSizeZ,
                },
            }));

            // Ice and Inferno: the damage lands on the timeline's "damage" signal.
            GameObject ice = Effect("Ice", 1.0, 0.4);
            Burst(ice.transform, "Shards", 1f);
            GameObject inferno = Effect("Inferno", 1.0, 0.5);
            Burst(inferno.transform, "Blaze", 1f);

            Show.AddSection("effects", Effects);
        }

        // A Poolable effect whose director plays on enable for duration seconds, raises "damage" at damageAt (with an
        // AnimationEventReceiver to hear it) and frees the effect to its pool at the end.
        static GameObject Effect(string name, double duration, double damageAt = -1)
        {
            GameObject root = Build.Prefab(name, $"Prefabs/Effects/{name}");
            root.AddComponent<Poolable>();
            TimelineAsset timeline = ScriptableObject.CreateInstance<TimelineAsset>();
            timeline.name = name;
            timeline.fixedDuration = duration;
            if (damageAt >= 0)
            {
                root.AddComponent<AnimationEventReceiver>();
                timeline.AddSignal(damageAt, "EmitAnimationEvent", "damage");
            }

            timeline.AddSignal(duration, "Free");
            PlayableDirector director = root.AddComponent<PlayableDirector>();
            director.playOnAwake = true;
            director.playableAsset = timeline;
            return root;
        }

        static ParticleSystem Burst(Transform parent, string name, float duration)
        {
            ParticleSystem system = Build.Go(name, parent).AddComponent<ParticleSystem>();
            ParticleSystem.MainModule main = system.main;
            main.duration = duration;
            main.loop = false;
            return system;
        }

        // The effects out of their pools now: where they stand, facing, timeline time and stretch.
        static string Effects()
        {
            var sb = new StringBuilder();
            foreach (Poolable poolable in Object.FindObjectsByType<Poolable>(FindObjectsSortMode.None))
            {
                PlayableDirector director = poolable.GetComponent<PlayableDirector>();
                if (!poolable.gameObject.activeInHierarchy || director == null)
                {
                    continue;
                }

                Vector3 p = poolable.transform.position;
                sb.Append(string.Format(CultureInfo.InvariantCulture, "{0} at ({1:0.##}, {2:0.##}, {3:0.##}) yaw {4:0} t {5:0.00}/{6:0.00}",
                    poolable.name, p.x, p.y, p.z, poolable.transform.eulerAngles.y, director.time, director.duration));
                ParticleSystemScaler scaler = poolable.GetComponent<ParticleSystemScaler>();
                if (scaler != null && scaler.particleSystems.Count > 0)
                {
                    sb.Append(string.Format(CultureInfo.InvariantCulture, " length {0:0.##}", scaler.particleSystems[0].system.shape.scale.z));
                }

                sb.AppendLine();
            }

            return sb.ToString();
        }
    }
}
