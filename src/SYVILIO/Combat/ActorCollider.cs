using UnityEngine;

namespace SYVILIO.Combat
{
    public class ActorCollider : MonoBehaviour
    {
        public Actor actor;

        void OnValidate()
        {
            // Colliders can be on child objects, so the Actor is searched upward.
            this.Autofill(ref actor, true, AutofillMode.LookInParents);
        }
    }
}
