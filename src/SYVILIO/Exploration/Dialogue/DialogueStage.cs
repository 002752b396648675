/*
 * Keeps one stage, also active in edit mode, where actor displays are spawned under an anchor and
 * filmed by a camera into a screen-sized RenderTexture that DialogueStageUI shows. SetActors
 * returns every pooled actor before spawning the new set, and actorsOnStage lists only the names
 * that really spawned. The static Instance is claimed in OnEnable and released in OnDisable.
 */
using System;
using System.Collections.Generic;
using cakeslice;
using SYVILIO.Shared;
using UnityEngine;

namespace SYVILIO.Exploration.Dialogue
{
    [ExecuteInEditMode]
    public class DialogueStage : MonoBehaviour
    {
        /// <summary>
        /// Degrees about the up axis applied to every spawned actor.
        /// </summary>
        const float FACE_ROTATION = 150f;
        public static DialogueStage Instance;
        const int DIALOGUE_ACTOR_LAYER = 15;
        public RenderTexture tex { get; private set; }
        public Camera camera;
        public GameObject anchor;
        public List<string> actorsOnStage { get; private set; } = new();
        List<Poolable> _actors = new();

        Logger _logger;
        OutlineEffect _outlineEffect;

        void OnEnable()
        {
            // The first enabled stage keeps Instance; a later one only logs and does not replace
            // it.
            if (Instance == null)
            {
                Instance = this;
            }
            else
            {
                Debug.LogError("Multiple DialogueStages present");
            }
        }

        void Awake()
        {
            _logger = new Logger(this);
            // Awake also runs in edit mode, but the anchor's children are destroyed only while
            // playing.
            if (Application.isPlaying)
            {
                foreach (Transform child in anchor.transform)
                {
                    GameObject.Destroy(child.gameObject);
                }
            }

            _outlineEffect = camera.GetComponent<OutlineEffect>();
        }

        void LateUpdate()
        {
            // The texture is rebuilt whenever the screen size changes, and the old one is
            // destroyed first, so it always matches the screen.
            if (tex == null || tex.width != Screen.width || tex.height != Screen.height)
            {
                if (tex != null) Util.Destroy(tex);
                tex = new RenderTexture(Screen.width, Screen.height, 16, RenderTextureFormat.ARGB32);
                tex.name = "Dialogue Stage RenderTexture";
                camera.targetTexture = tex;
            }
        }

        public void SetActorAnimation(string anim)
        {
        }

        public void SetActors(List<string> actorNames)
        {
            // Everything on stage is freed first, so a null list leaves the stage empty;
            // ClearStage relies on this.
            foreach (var actor in _actors)
            {
                actor.Free();
            }

            _actors.Clear();
            actorsOnStage.Clear();

            if (actorNames == null) return;

            foreach (var name in actorNames)
            {
                // Empty names and names without a profile are skipped, so actorsOnStage can end up
                // shorter than actorNames.
                if (string.IsNullOrEmpty(name)) continue;

                if (!DialogueActorDatabase.Instance.TryGetActor(name, out var profile))
                {
                    Debug.LogError($"Tried to set actor {name} on stage, but it has no display assigned");
                    continue;
                }

                _logger.LogVerbose($"Spawning {profile.display} on stage for name {name}");
                // Taken deactivated, then placed, turned and given the stage outline before
                // SetActive(true), so it first enables already set up.
                var instance = PoolManager.Instance.GetPool(profile.display).GetDeactivatedObject(anchor.transform);
                instance.transform.localPosition = Vector3.zero;
                instance.transform.localRotation = Quaternion.AngleAxis(FACE_ROTATION, Vector3.up);
                instance.GetComponent<UnitDisplay>()._outline.overrideEffect = _outlineEffect;
                instance.gameObject.SetActive(true);
                _actors.Add(instance);
                // The true argument includes inactive children, so every transform under the actor
                // moves to the stage layer.
                SetLayerOnAll(instance.gameObject, DIALOGUE_ACTOR_LAYER);
                var initializer = instance.GetComponent<DialogueAnimatorInitializer>();
                if (initializer != null) initializer.Initialize();
                actorsOnStage.Add(name);
            }
        }

        public bool ActorNamesMatch(List<string> actorNames)
        {
            // True when every requested name is already on stage; extra actors are ignored. Stage
            // {A, B} with request {A} gives true, and an empty request always gives true.
            foreach (var name in actorNames)
            {
                if (!actorsOnStage.Contains(name))
                {
                    return false;
                }
            }

            return true;
        }

        /// <summary>
        /// One shared list that GetComponentsInChildren refills on each call, so no new list is
        /// made per actor.
        /// </summary>
        static List<Transform> _cachedTransforms = new();

        static void SetLayerOnAll(GameObject root, int layer)
        {
            root.GetComponentsInChildren(true, _cachedTransforms);
            foreach (var t in _cachedTransforms)
            {
                t.gameObject.layer= layer;
            }
        }

        /// <summary>
        /// Releases Instance only if this stage holds it, and detaches the texture before
        /// destroying it; LateUpdate makes a new one once enabled again.
        /// </summary>
        void OnDisable()
        {
            if (Instance == this) Instance = null;
            if (tex != null)
            {
                camera.targetTexture = null;
                Util.Destroy(tex);
            }
        }
    }
}
