using UnityEngine;

namespace SYVILIO.Combat
{
    public class Actor : MonoBehaviour
    {
        public SpriteRenderer spriteRenderer;
        public UpgradeHub upgradeHub = new();
        public Health health;
        public CharacterTime characterTime;

        /// <summary>
        /// A missing CharacterTime falls back to the global Unity time step, so unscaled actors
        /// still tick.
        /// </summary>
        public float fixedDeltaTime => characterTime?.fixedDeltaTime ?? Time.fixedDeltaTime;
        public float deltaTime => characterTime?.deltaTime ?? Time.deltaTime;

        void OnValidate()
        {
            // Runs in the editor to fill empty references; the renderer may sit on a child, the
            // rest must be on this object.
            this.Autofill(ref spriteRenderer, true, AutofillMode.LookInChildren);
            this.Autofill(ref health, true, AutofillMode.LookOnlyInSelf);
            this.Autofill(ref characterTime, true, AutofillMode.LookOnlyInSelf);
        }

        void Awake()
        {
        }
    }
}
