// Stand-in for UnityEngine.Collider, BoxCollider and Rigidbody2D (Unity engine): the trigger flag and the 2D rotation, no physics simulation.
namespace UnityEngine
{
    public class Collider : Component
    {
        [SerializeField] private bool m_IsTrigger;

        public bool isTrigger { get => m_IsTrigger; set => m_IsTrigger = value; }
    }

    public class BoxCollider : Collider
    {
    }

    /// <summary>Its rotation (degrees about z) is the transform's.</summary>
    public sealed class Rigidbody2D : Component
    {
        public float rotation
        {
            get => transform.eulerAngles.z;
            set
            {
                Vector3 e = transform.eulerAngles;
                transform.rotation = Quaternion.Euler(e.x, e.y, value);
            }
        }

        public void MoveRotation(float angle) => rotation = angle;
    }
}
