/*
 * Sets up a character animator for dialogue and then repeatedly fires an emote or talk animation.
 * Awake either disables the component until Initialize is called from outside, or runs Initialize
 * at once. Initialize puts the same weapon in both hands, triggers an instant weapon switch, and
 * leaves Update running only when an action is chosen. Update fires the chosen action whenever the
 * timer has run out, then restarts the timer from the configured interval.
 */
using RPGCharacterAnims.Extensions;
using RPGCharacterAnims.Lookups;
using UnityEngine;

namespace SYVILIO.Exploration
{
    public class DialogueAnimatorInitializer : MonoBehaviour
    {
        public Animator animator;
        public AnimatorWeapon animatorWeapon;
        public Weapon weapon;
        
        public ActionType actionType;
        public EmoteType emoteType;
        public bool waitForInitialization = true;

        public TalkType talkType;
        public float timeBetweenEmote;

        float _timer;
        
        void OnValidate()
        {
            this.Autofill(ref animator, true, AutofillMode.LookOnlyInSelf);
        }

        void Awake()
        {
            // With waiting on, the component stays disabled until Initialize is called from
            // outside; on Awake, so an Initialize right after activation is not undone.
            if (this.waitForInitialization)
            {
                this.enabled = false;
            }
            else
            {
                this.Initialize();
            }
        }

        public void Initialize()
        {
            this.animator.SetWeapons(
                this.animatorWeapon,
                0,
                this.weapon,
                this.weapon,
                Side.None);
            
            this.animator.SetAnimatorTrigger(AnimatorTrigger.InstantSwitchTrigger);

            // Enabling is what starts Update; with ActionType.None the component stays off, so no
            // animation is ever triggered.
            this.enabled = this.actionType != ActionType.None;
        }
        
        void Update()
        {
            // The timer starts at zero, so the first action fires on the first Update. Example:
            // with timeBetweenEmote 3, the action fires, the timer becomes 3, and frame time is
            // taken off it until it reaches 0 again.
            if (this._timer <= 0f && this.actionType != ActionType.None)
            {
                if (this.actionType == ActionType.Emote)
                {
                    this.animator.TriggerEmote(emoteType);
                }
                else if (this.actionType == ActionType.Talk)
                {
                    this.animator.TriggerTalking(talkType);
                }

                this._timer = timeBetweenEmote;
            }
            this._timer -= Time.deltaTime;
        }
    }
}
