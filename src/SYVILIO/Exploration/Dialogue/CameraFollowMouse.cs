/*
 * Moves the camera around its starting position toward the mouse, by up to maximumMovement along
 * its own right and up axes, eased with SmoothDamp each LateUpdate.
 */
using UnityEngine;

namespace SYVILIO.Exploration.Dialogue
{
    public class CameraFollowMouse : MonoBehaviour
    {
        public float maximumMovement = 1f;
        public float smoothTime = 0.5f;

        Vector3 vel;
        Vector3 initialPosition;

        void Awake()
        {
            initialPosition = transform.position;
        }

        void LateUpdate()
        {
            var mousePosition = Input.mousePosition - new Vector3(Screen.width / 2f, Screen.height / 2f, 0f);
            // Both axes are divided by half the width, so y spans less than x on wide screens: at
            // 1920x1080, the top edge gives y = 540 / 960 = 0.5625.
            var percentagePosition = mousePosition / (Screen.width / 2f);
            var movement = percentagePosition * maximumMovement;
            var targetPosition = initialPosition + (movement.x * transform.right) + (movement.y * transform.up);
            transform.position = Vector3.SmoothDamp(transform.position, targetPosition, ref vel, smoothTime);
        }
    }
}
