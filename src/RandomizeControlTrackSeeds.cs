using Sirenix.OdinInspector;
using Sirenix.Utilities;
using Unity.Mathematics;
using UnityEngine;
using UnityEngine.Playables;
using UnityEngine.Timeline;

/// <summary>
/// Randomizes the RandomSeed for each ControlTrack/ControlPlayableAsset played
/// </summary>
public class RandomizeControlTrackSeeds : MonoBehaviour
{
    /// <summary>
    /// Static, so every director draws from one shared sequence. NextUInt is called on the field
    /// itself, which advances the struct's state in place. Seeded from the clock; the seed must
    /// not be zero, hence the low bit.
    /// </summary>
    public static Unity.Mathematics.Random random = new Unity.Mathematics.Random((uint)(System.Environment.TickCount | 1));

    public PlayableDirector playableDirector;

    private void OnValidate()
    {
        this.Autofill(ref playableDirector);
    }

    void Start()
    {
        // Plays that happen before Start runs are not randomized.
        this.playableDirector.played += OnPlayed;
    }

    public void OnPlayed(PlayableDirector playableDirector)
    {
        foreach (var output in playableDirector.playableAsset.outputs)
        {
            if (output.sourceObject is ControlTrack ctrack)
            {
                foreach (var clip in ctrack.GetClips())
                {
                    if (clip.asset is ControlPlayableAsset controlPlayableAsset)
                    {
                        // The seed is written into the clip asset, which every director using that
                        // asset shares.
                        controlPlayableAsset.particleRandomSeed = random.NextUInt();
                    }
                }
            }
        }
    }

}
