/*
 * Holds a list of named dialogue actors in a singleton ScriptableObject asset and looks up an
 * actor by name.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Exploration
{
        [CreateAssetMenu(menuName = "SYVILIO/DialogueActorDatabase")]
    public class DialogueActorDatabase : SingletonScriptableObject<DialogueActorDatabase>
    {
        public List<DialogueActor> actors;

        /// <summary>
        /// Scans in list order and returns the first actor whose name matches exactly, so with
        /// duplicate names the later entries are never found; with no match, result is null and
        /// false is returned.
        /// </summary>
        public bool TryGetActor(string name, out DialogueActor result)
        {
            foreach (DialogueActor actor in this.actors)
            {
                if (actor.name == name)
                {
                    result = actor;
                    return true;
                }
            }

            result = null;
            return false;
        }
    }

    [System.Serializable]
    public class DialogueActor
    {
        public string name;
        public GameObject display;
    }
}
