/*
 * Lets a coroutine yield until none of its added PlayableDirectors is playing. Null directors are
 * ignored, an empty list ends the wait at once, and a paused director does not hold the wait.
 */
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Playables;
using PlayState = UnityEngine.Playables.PlayState;

namespace SYVILIO.Combat.Actions
{
    public class UnitTimelineWaiter : CustomYieldInstruction
    {
        public List<PlayableDirector> playables = new();

        public void AddPlayable(PlayableDirector director)
        {
            if (director != null)
            {
                playables.Add(director);
            }
        }

        public override bool keepWaiting
        {
            get
            {
                foreach (PlayableDirector playable in playables)
                {
                    if (playable.state == PlayState.Playing)
                    {
                        return true;
                    }
                }

                return false;
            }
        }
    }
}
