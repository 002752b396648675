using UnityEngine;

namespace Talrovik
{
    /// <summary>
    /// Rotates around a point
    /// </summary>
    public class RotateAround : MonoBehaviour
    {
        public Transform target;
        public float speed;
        
        private void Update()
        {
            // Spins around the world origin when no target is set; the height is kept and left out
            // of the radius, so the orbit stays on the XZ plane.
            Vector3 center = target != null ? target.position : Vector3.zero;
            Vector3 pos = transform.position - center;
            pos.y = 0f;

            // Atan2(x, z) gives the angle measured from +Z, matching the Sin for x and Cos for z
            // below; speed is in radians per second.
            float angle = Mathf.Atan2(pos.x, pos.z) + speed * Time.deltaTime;
            transform.position = new Vector3(center.x + Mathf.Sin(angle) * pos.magnitude, transform.position.y, center.z + Mathf.Cos(angle) * pos.magnitude);
        }
    }
}
