/*
 * A menu button that stands for either one unit action or a submenu mode. It passes itself to the
 * click callback given at initialization, so the menu can read the action or mode back.
 */
using System;
using SYVILIO.Combat.Actions;
using SYVILIO.Meta;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace SYVILIO.Combat.UI {
    [RequireComponent(typeof(Button))]
    public class UnitActionButton : MonoBehaviour {
        private Button button;
        private TextMeshProUGUI text;
        private UnitAction _action;
        private ActionSubmenuMode _mode;
        private Action<UnitActionButton> _onClick;


        public UnitAction action => _action;
        public ActionSubmenuMode mode => _mode;

        private void Awake() {
            button = GetComponent<Button>();
            text = GetComponentInChildren<TextMeshProUGUI>();
            // The listener is added once here, and each Initialize call only swaps the callback it
            // forwards to.
            button.onClick.AddListener(OnClick);
        }

        public void Initialize(UnitAction action, Action<UnitActionButton> OnClick) {
            // A null action hides the button; otherwise the button is interactable only when the
            // action can be used. mode keeps whatever an earlier call set.
            gameObject.SetActive(action != null);
            _action = action;
            _onClick = OnClick;
            if (action != null) {
                button.interactable = action.canBeUsed;
                text.text = action.ability.name;
            }
        }

        /// <summary>
        /// Submenu buttons carry no action and are always interactable.
        /// </summary>
        public void Initialize(ActionSubmenuMode mode, Job job, Action<UnitActionButton> OnClick) {
            // A null job hides the button.
            gameObject.SetActive(job != null);
            _mode = mode;
            _action = null;
            _onClick = OnClick;
            if (job != null) {
                button.interactable = true;
                text.text = job.abilityUseName;
            }
        }

        /// <summary>
        /// Hides the button and drops the callback, while action and mode keep their previous
        /// values.
        /// </summary>
        public void InitializeNone() {
            gameObject.SetActive(false);
            _onClick = null;
        }

        private void OnClick() {
            _onClick?.Invoke(this);
        }
    }
}
