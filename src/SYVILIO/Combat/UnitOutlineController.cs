using cakeslice;
using UnityEngine;

namespace SYVILIO.Combat
{
    [RequireComponent(typeof(Outline))]
    public class UnitOutlineController : MonoBehaviour
    {
        [SerializeField]
        CombatUnit unit = default;

        [SerializeField]
        CombatEncounterModel combatEncounterModel = default;

        Outline outline;

        private void OnValidate()
        {
            this.Autofill(ref unit, autofillInSelf: true, autofillMode: AutofillMode.LookInParents);
        }

        void Awake()
        {
            outline = GetComponent<Outline>();
            this.Autofill(ref combatEncounterModel);
        }

        void Start()
        {
            var allegiance = combatEncounterModel.GetAllegiance(unit);

            if (allegiance == Allegiance.Self)
            {
                // Outline colour indices: 1 for own units, 0 for enemies, 2 for any other
                // allegiance.
                outline.color = 1;
            }
            else if (allegiance == Allegiance.Enemy)
            {
                outline.color = 0;
            }
            else
            {
                outline.color = 2;
            }

            combatEncounterModel.playerInputModel.unitSelection.OnValueChanged += OnSelectionChanged;
            // Called once so the outline matches a selection that was made before this unit
            // started.
            OnSelectionChanged();
        }

        void OnSelectionChanged()
        {
            // Only the unit on the selected cell is outlined. GetCell receives a nullable cell,
            // and a null cell turns the outline off; so does a map not built yet (a scene opened
            // directly starts its units before the master scene's Ready).
            var cell = combatEncounterModel.map?.GetCell(combatEncounterModel.playerInputModel.unitSelection.value);
            outline.enabled = cell?.unit == unit;
        }
    }
}
