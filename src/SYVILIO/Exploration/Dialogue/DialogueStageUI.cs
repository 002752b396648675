/*
 * Shows the dialogue stage's texture in a RawImage and changes actors with one DOTween sequence:
 * fade out while shifting left, swap the actors while hidden, then fade in while shifting right.
 * Actor tags from StoryUi start it. _sequence holds the pending change until OnSequenceComplete
 * clears it, and TryInterrupt jumps it to its end.
 */
using System;
using System.Collections.Generic;
using DG.Tweening;
using UnityEngine;
using UnityEngine.UI;

using TMPro;

namespace SYVILIO.Exploration.Dialogue
{
    [RequireComponent(typeof(CanvasGroup))]
    public class DialogueStageUI : MonoBehaviour
    {
        /// <summary>
        /// Shifts are relative to _originAnchorX: fade out moves to origin - 10 and fade in ends at
        /// origin + 10, where the image stays.
        /// </summary>
        const float SHIFT_AMOUNT = 10f;
        const float SCALE_AMOUNT = 0.9f;
        const float FADE_TIME = 0.5f;
        public TextMeshProUGUI actorNameText;
        public StoryUi storyUi;
        public RawImage image;

        DialogueStage dialogueStage;
        CanvasGroup canvasGroup;
        Logger _logger;

        Sequence _sequence;
        float _originAnchorX;

        void Awake()
        {
            // The stage may not be enabled yet, so LateUpdate keeps retrying until Instance is
            // set.
            dialogueStage = DialogueStage.Instance;
            canvasGroup = GetComponent<CanvasGroup>();
            actorNameText.text = string.Empty;
            _logger = new(this);
            // Read once, so repeated fades never add up their shifts.
            _originAnchorX = image.rectTransform.anchoredPosition.x;
        }

        void Start()
        {
            storyUi.OnHandleTag += OnHandleTag;
        }

        void OnHandleTag(string name, string value)
        {
            // Handle {actor:actor_names}
            if (name.Equals("actor", StringComparison.OrdinalIgnoreCase))
            {
                _logger.LogVerbose($"Handling actor tag with value {value}");
                SetCurrentActor(value, null);
            }
            else
            {
                _logger.LogVerbose3($"Saw tag with name {name} but ignoring");
            }
        }
        
        void LateUpdate()
        {
            if (dialogueStage == null)
            {
                dialogueStage = DialogueStage.Instance;
                Debug.Log($"Dialogue stage is now {dialogueStage}", dialogueStage);
            }

            if (dialogueStage == null)
            {
                image.enabled = false;
            }
            else
            {
                // Reassigned every frame because the stage rebuilds its texture when the screen
                // size changes.
                image.texture = DialogueStage.Instance.tex;
                image.enabled = true;
            }
        }

        /// <summary>
        /// Reused by SetCurrentActor to pass one name as a list without a new allocation.
        /// </summary>
        List<string> singleActor = new();

        public void SetCurrentActor(string actor, TweenCallback OnComplete)
        {
            singleActor.Clear();
            singleActor.Add(actor);
            SetCurrentActors(singleActor, OnComplete);
        }

        public void SetCurrentActors(List<string> actors, TweenCallback OnComplete)
        {
            // Completing the old sequence runs its actor update and callback at once, so the stage
            // is compared and changed only after a pending fade has landed.
            if (_sequence != null) _sequence.Complete();
            if (dialogueStage.ActorNamesMatch(actors))
            {
                _logger.LogVerbose("Actor names match, will not update");
                // With nothing to change, the callback runs at once and no fade is played.
                OnComplete?.Invoke();
                return;
            }

            // Lasts 1 second: a 0.5 second fade out, the actor swap at 0.5 seconds while the
            // canvas is invisible, then a 0.5 second fade in.
            _sequence = DOTween.Sequence();
            FadeInOut(false);
            _sequence.AppendCallback(() =>UpdateActors(actors));
            FadeInOut(true);
            if (_sequence != null) _sequence.OnComplete(() => OnSequenceComplete(OnComplete, null));
            else OnComplete?.Invoke();
        }

        /// <summary>
        /// Returns false when no change is pending; otherwise the actor swap and callback run
        /// immediately.
        /// </summary>
        public bool TryInterrupt()
        {
            if (_sequence != null)
            {
                _sequence.Complete();
                return true;
            }

            return false;
        }

        /// <summary>
        /// The shift tween is always joined to the fade tween, so both run together over FADE_TIME;
        /// join decides whether the fade starts after the sequence's last step or alongside it.
        /// </summary>
        void FadeInOut(bool fadeIn, bool join = false, TweenCallback OnComplete = null)
        {
            var fadeValue = fadeIn ? 1f : 0f;
            var shiftValue = fadeIn ? SHIFT_AMOUNT : -SHIFT_AMOUNT;
                
            var fadeTween = canvasGroup.DOFade(fadeValue, FADE_TIME);
            if (join)
                _sequence.Join(fadeTween);
            else
                _sequence.Append(fadeTween);

            var shiftTween = image.rectTransform.DOAnchorPosX(_originAnchorX + shiftValue, FADE_TIME);
            _sequence.Join(shiftTween);
            if (OnComplete != null)
            {
                fadeTween.OnComplete(OnComplete);
            }
        }
        
        /// <summary>
        /// Clearing _sequence marks that no change is pending before the caller's callback runs.
        /// </summary>
        void OnSequenceComplete(TweenCallback OnComplete, string anim)
        {
            _logger.LogVerbose("Sequence is complete");
            dialogueStage.SetActorAnimation(anim);
            _sequence = null;
            OnComplete?.Invoke();
        }
        
        void UpdateActors(List<string> actors)
        {
            _logger.LogVerbose("Updating actor(s) to " + string.Join(",", actors));
            dialogueStage.SetActors(actors);
            // One actor shows its name and several are joined, so {A, B} shows "A,B"; an empty
            // list leaves the old name.
            if (actors.Count == 1)
            {
                actorNameText.text = actors[0];
            }
            else if (actors.Count > 1)
            {
                actorNameText.text = string.Join(",", actors);
            }
        }

        /// <summary>
        /// Frees the actors with no fade and leaves the name text as it is.
        /// </summary>
        public void ClearStage()
        {
            if (dialogueStage != null)
            {
                dialogueStage.SetActors(null);
            }
        }
    }
}
