/*
 * Holds the shared state for the party configuration screen: the party querier and its inventory
 * and unit queriers, the unit grid, the current screen state, and the selected member and
 * equipment slot as Reactable values that the menus and displays observe. Start builds the querier
 * from the session's party and then has the grid set up its units.
 */
using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.UI;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationViewModel : MonoBehaviour
    {
        [SerializeField] private PartyConfigurationOverviewViewModel _overview;
        [SerializeField] private PartyConfigurationOverviewGrid _grid;
        public PartyQuerier partyQuerier;

        public enum State
        {
            PartyOverview,
            UnitOverview,
            UnitEquipment
        }


        public PartyConfigurationOverviewViewModel overview => _overview;
        public InventoryQuerier inventoryQuerier => partyQuerier.inventoryQuerier;
        public UnitQuerier unitQuerier => partyQuerier.unitQuerier;
        public PartyConfigurationOverviewGrid grid => _grid;




        public Reactable<State> state { get; private set; } = new Reactable<State>(State.PartyOverview);
        public Reactable<int?> selectedPartyMemberIndex = new Reactable<int?>(default(int?));
        public Reactable<EquipmentSlot?> selectedEquipmentSlot = new Reactable<EquipmentSlot?>(default(EquipmentSlot?));



        #region Unity Lifecycle

        void OnValidate()
        {
            AutofillComponentExtension.Autofill(this, ref _grid, true, AutofillMode.LookEverywhere);
            AutofillComponentExtension.Autofill(this, ref _overview, true, AutofillMode.LookOnlyInSelf);
        }

        void Start()
        {
            // Must run before any component uses inventoryQuerier or unitQuerier, since both read
            // through partyQuerier.
            partyQuerier = new PartyQuerier(GameSessionManager.Instance.playerData.party);
            grid.InitializeUnits(this);
        }

        #endregion
    }
}
