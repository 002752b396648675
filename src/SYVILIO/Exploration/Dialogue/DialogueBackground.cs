/*
 * Drifts a UI rect opposite to the mouse, up to movementAmount anchored units on each axis, eased
 * each Update. OnEnable snaps straight to the target so it never slides in from a stale position.
 */
using UnityEngine;

namespace SYVILIO.Exploration.Dialogue
{
    [RequireComponent(typeof(RectTransform))]
    public class DialogueBackground : MonoBehaviour
    {
        RectTransform _rectTransform;

        Vector2 _velocity;
        public float movementTime = 3f;
        public float movementAmount = 75f;

        void Awake()
        {
            _rectTransform = GetComponent<RectTransform>();
        }

        Vector2 GetTargetPosition()
        {
            var mousePosition = Input.mousePosition - new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            // Each axis is scaled by its own half size, then negated: the top-right corner with
            // the default 75 gives (-75, -75).
            return (new Vector2(mousePosition.x / (Screen.width / 2f), mousePosition.y / (Screen.height / 2f))) * -movementAmount;
        }

        void OnEnable()
        {
            _rectTransform.anchoredPosition = GetTargetPosition();
        }

        void Update()
        {
            // The final argument caps SmoothDamp's speed at 1 anchored unit per second.
            _rectTransform.anchoredPosition = Vector2.SmoothDamp(_rectTransform.anchoredPosition, GetTargetPosition(), ref _velocity, movementTime, 1f);
        }
    }
}
