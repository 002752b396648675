// The party configuration scene "PartyConfiguration" (overview grid, unit overview panels, equipment change menu) and
// the inventory slot prefab PartyConfigurationResources refers to.
using System.Globalization;
using System.Text;
using SYVILIO.Meta;
using SYVILIO.PartyConfiguration;
using TMPro;
using Unity.Cinemachine;
using UnityEngine;
using UnityEngine.UI;
using State = SYVILIO.PartyConfiguration.PartyConfigurationViewModel.State;
using Visibility = SYVILIO.PartyConfiguration.PartyConfigurationStateChangeVisibilityController.Type;

namespace Host
{
    public static partial class Scenes
    {
        public const string InventorySlotPrefabPath = "Prefabs/UI/InventorySlot";
        /// <summary>
        /// The grid's _unitsPerRow gets this same value below. If the row prefab and the grid used
        /// different counts, they would disagree on the number of slots per row.
        /// </summary>
        const int PartyUnitsPerRow = 3;
        /// <summary>
        /// The column step moves +x and -z, and the row step moves -x and -z. Both are handed to
        /// the grid as well, so the rows it places line up with the slots laid out inside each row.
        /// </summary>
        static readonly Vector3 PartyColumnInterval = new Vector3(2f, 0f, -2f);
        static readonly Vector3 PartyRowInterval = new Vector3(-2f, 0f, -2f);

        static partial void RegisterPartyConfiguration()
        {
            // The inventory slot is a pooled 100 by 100 UI prefab. PartyItemSlot then adds its
            // button, icon, placeholder and amount text, the same parts as the equipment slots in
            // the scene.
            GameObject slotPrefab = Build.Prefab("InventorySlot", InventorySlotPrefabPath);
            slotPrefab.AddComponent<RectTransform>().sizeDelta = new Vector2(100f, 100f);
            slotPrefab.AddComponent<Poolable>();
            PartyItemSlot(slotPrefab);

            // The row prefab is built once, outside the scene callback, and the callback captures
            // it.
            GameObject rowPrefab = PartyRowPrefab();
            Build.Scene("PartyConfiguration", () => BuildPartyConfiguration(rowPrefab));
            Show.AddSection("party configuration", DescribePartyConfiguration);
        }

        // A row of the overview grid: PartyUnitsPerRow unit slots, centred on the row, each with a model container and
        // a world-space HP label.
        static GameObject PartyRowPrefab()
        {
            GameObject row = Build.Prefab("Row");
            for (int i = 0; i < PartyUnitsPerRow; i++)
            {
                GameObject slot = Build.Go($"Slot {i}", row.transform);
                // The offset is i minus half of (count - 1), and the float division keeps the
                // halves. With 3 units the offsets are -1, 0 and 1, so the slots sit at (-2, 0,
                // 2), (0, 0, 0) and (2, 0, -2). With 4 units they would be -1.5, -0.5, 0.5 and
                // 1.5.
                slot.transform.localPosition = PartyColumnInterval * (i - (PartyUnitsPerRow - 1) / 2f);
                Transform model = Build.Go("Model", slot.transform).transform;
                Canvas info = Build.Canvas("Info", slot.transform);
                info.transform.localPosition = Vector3.up * 2f;
                TextMeshProUGUI hp = Build.Text(info.transform, "HP");
                var attached = Build.Add<PartyConfigurationUnitAttachedInfo>(info.gameObject, ("text", hp));
                // The HP label lives on the world-space Info canvas 2 units above the slot. Unit
                // models go under the separate Model child.
                Build.Add<PartyConfigurationUnit>(slot, ("infoDisplay", attached), ("unitDisplayContainer", model));
            }

            return row;
        }

        static void BuildPartyConfiguration(GameObject rowPrefab)
        {
            // As in the other content scenes, the session manager is added first.
            AddSessionManager();
            Build.TopDownCamera(new Vector3(-1f, 0f, -1f), 5f);

            GameObject root = Build.Go("PartyConfiguration");
            // The overview and the view model share one root with the player input. The view model
            // receives the overview and the grid through the fields set by name below.
            var overview = root.AddComponent<PartyConfigurationOverviewViewModel>();
            var viewModel = root.AddComponent<PartyConfigurationViewModel>();
            var input = Build.Add<PartyConfigurationPlayerInput>(root, ("viewModel", viewModel));

            GameObject gridGo = Build.Go("Grid");
            Transform rows = Build.Go("Rows", gridGo.transform).transform;
            // The grid gets the same three layout constants as the row prefab.
            var grid = Build.Add<PartyConfigurationOverviewGrid>(gridGo, ("rowPrefab", rowPrefab), ("rowContainer", rows),
                ("_unitsPerRow", PartyUnitsPerRow), ("_columnInterval", PartyColumnInterval),
                ("_rowInterval", PartyRowInterval));
            Build.Set(viewModel, "_overview", overview);
            Build.Set(viewModel, "_grid", grid);

            GameObject indicator = Build.Go("SelectionIndicator");
            GameObject corners = Build.Go("Corners", indicator.transform);
            Build.Add<PartyConfigurationOverviewSelectionIndicator>(indicator, ("viewModel", viewModel),
                ("cornerContainer", corners));

            Transform focus = Build.Go("CameraFocus").transform;
            GameObject focusCamera = Build.Go("FocusCamera", focus);
            focusCamera.transform.localPosition = new Vector3(0f, 6f, -4f);
            var virtualCamera = focusCamera.AddComponent<CinemachineVirtualCameraBase>();
            // The focus camera starts disabled. The camera controller receives it, and the show
            // section reports its enabled flag as "focus camera on" or "off".
            virtualCamera.enabled = false;
            Build.Add<PartyConfigurationCameraController>(root, ("viewModel", viewModel),
                ("unitFocusCamera", virtualCamera), ("cameraFocus", focus));

            // The hovered member's name panel (a canvas the code switches on and off).
            Canvas hoverCanvas = Build.Canvas("HoveredUnitPanel");
            var hoverName = PartyNamePanel(hoverCanvas.transform, "UnitName");
            Build.Add<PartyConfigurationOverviewSelectedUnitPanel>(hoverCanvas.gameObject, ("viewModel", viewModel),
                ("unitNamePanel", hoverName));

            Transform menu = Build.Canvas("MenuCanvas").transform;
            // EqualTo panels match a single state. The hint shows only in PartyOverview, and the
            // change menu only in UnitEquipment. The GreaterThanOrEqual panels under UnitOverview
            // apply the controller's comparison against UnitOverview instead.
            Transform hint = PartyStatePanel(menu, "PartyOverviewPanel", viewModel, State.PartyOverview, Visibility.EqualTo);
            Build.Text(hint, "Hint", "Party: choose a member");

            GameObject unitOverview = Build.Ui("UnitOverview", menu);
            Build.Add<PartyConfigurationUnitOverviewInitializer>(unitOverview, ("viewModel", viewModel));
            Build.Add<PartyConfigurationUnitOverviewMenu>(unitOverview, ("playerInput", input));

            Transform stats = PartyStatePanel(unitOverview.transform, "StatsPanel", viewModel, State.UnitOverview,
                Visibility.GreaterThanOrEqual);
            Build.Add<PartyConfigurationStatsDisplay>(stats.gameObject,
                ("hpText", Build.Text(stats, "HP")),
                ("physicalPowerText", Build.Text(stats, "PhysicalPower")),
                ("physicalDefenseText", Build.Text(stats, "PhysicalDefense")),
                ("manaText", Build.Text(stats, "Mana")),
                ("magicPowerText", Build.Text(stats, "MagicPower")),
                ("magicDefenseText", Build.Text(stats, "MagicDefense")),
                ("moveText", Build.Text(stats, "Move")),
                ("speedText", Build.Text(stats, "Speed")));

            Transform namePanel = PartyStatePanel(unitOverview.transform, "NamePanel", viewModel, State.UnitOverview,
                Visibility.GreaterThanOrEqual);
            PartyNamePanel(namePanel, "UnitName");

            Transform jobs = PartyStatePanel(unitOverview.transform, "JobsPanel", viewModel, State.UnitOverview,
                Visibility.GreaterThanOrEqual);
            PartyJobDisplay(jobs, "PrimaryJob", true);
            PartyJobDisplay(jobs, "SecondaryJob", false);

            Transform equipment = PartyStatePanel(unitOverview.transform, "EquipmentPanel", viewModel, State.UnitOverview,
                Visibility.GreaterThanOrEqual);
            // One equipment slot is made per value of EquipmentSlot, in enum order, and each is
            // named after its value. A new enum value therefore gets a slot without any change
            // here.
            foreach (EquipmentSlot slot in System.Enum.GetValues<EquipmentSlot>())
            {
                GameObject go = Build.Ui(slot.ToString(), equipment);
                PartyConfigurationItemSlot itemSlot = PartyItemSlot(go);
                // The button handed over is the one PartyItemSlot just added to the same object.
                Build.Add<PartyConfigurationEquipmentSlot>(go, ("itemSlot", itemSlot), ("viewModel", viewModel),
                    ("_slot", slot), ("button", go.GetComponent<Button>()));
            }

            Transform change = PartyStatePanel(menu, "EquipmentChangeMenu", viewModel, State.UnitEquipment, Visibility.EqualTo);
            GameObject current = Build.Ui("CurrentItem", change);
            Build.Add<PartyConfigurationCurrentEquipmentDisplaySlot>(current, ("viewModel", viewModel),
                ("playerInput", input), ("itemSlot", PartyItemSlot(current)));
            GameObject inventory = Build.Ui("Inventory", change);
            // The inventory area is 600 by 400. The column count and row padding go to
            // GridInventoryDisplay, which PartyConfigurationEquipmentChangeMenu receives.
            inventory.GetComponent<RectTransform>().sizeDelta = new Vector2(600f, 400f);
            var display = Build.Add<GridInventoryDisplay>(inventory, ("columns", 5), ("rowPadding", 16f));
            Build.Add<PartyConfigurationEquipmentChangeMenu>(change.gameObject, ("viewModel", viewModel),
                ("inventoryDisplay", display));
        }

        // Item slot parts on go: a Button (on go, so `press` finds it by go's name), icon, placeholder and count.
        static PartyConfigurationItemSlot PartyItemSlot(GameObject go)
        {
            go.AddComponent<Image>();
            Button button = go.AddComponent<Button>();
            Image icon = Build.Ui("Icon", go.transform).AddComponent<Image>();
            Image placeholder = Build.Ui("Placeholder", go.transform).AddComponent<Image>();
            // Amount is the only text PartyItemSlot creates. DescribePartyConfiguration reads the
            // first text under a slot as the count.
            TextMeshProUGUI amount = Build.Text(go.transform, "Amount");
            return Build.Add<PartyConfigurationItemSlot>(go, ("itemImage", icon), ("placeholderImage", placeholder),
                ("amountText", amount), ("button", button));
        }

        // A panel faded in and out by the view model's state.
        static Transform PartyStatePanel(Transform parent, string name, PartyConfigurationViewModel viewModel, State state,
            Visibility type)
        {
            GameObject go = Build.Ui(name, parent);
            // The CanvasGroup is handed to the controller together with the state and comparison
            // to check against the view model.
            var group = go.AddComponent<CanvasGroup>();
            Build.Add<PartyConfigurationStateChangeVisibilityController>(go, ("canvasGroup", group),
                ("viewModel", viewModel), ("state", state), ("type", type));
            return go.transform;
        }

        static PartyConfigurationUnitNamePanel PartyNamePanel(Transform parent, string name)
        {
            GameObject go = Build.Ui(name, parent);
            Slider experience = Build.Ui("Experience", go.transform).AddComponent<Slider>();
            return Build.Add<PartyConfigurationUnitNamePanel>(go, ("nameText", Build.Text(go.transform, "Name")),
                ("levelText", Build.Text(go.transform, "Level")), ("levelSlider", experience));
        }

        static void PartyJobDisplay(Transform parent, string name, bool primary)
        {
            // The label is empty. jobText is whatever text component Build.Button placed under the
            // button.
            Button button = Build.Button(parent, name, "");
            var job = button.gameObject.AddComponent<PartyConfigurationJobDisplay>();
            job.button = button;
            job.isPrimary = primary;
            job.jobText = button.GetComponentInChildren<TextMeshProUGUI>();
        }

        // The `show` section: state, members (model, lit or grey, animating or frozen), indicator, focus camera and
        // the item each visible item slot holds (the icon a player would see).
        static string DescribePartyConfiguration()
        {
            var viewModel = Object.FindFirstObjectByType<PartyConfigurationViewModel>();
            // Returns null until a view model exists and has its partyQuerier.
            if (viewModel == null || viewModel.partyQuerier == null)
            {
                return null;
            }

            var sb = new StringBuilder();
            var focusCamera = Object.FindFirstObjectByType<CinemachineVirtualCameraBase>();
            // The hovered and selected indices are nullable and pass through PartyIndex, which
            // prints "-" for null. The equipment slot also prints "-" when none is selected.
            sb.AppendLine($"state {viewModel.state.value}, hovered {PartyIndex(viewModel.overview.hoveredPartyMemberIndex.value)}, " +
                $"selected {PartyIndex(viewModel.selectedPartyMemberIndex.value)}, " +
                $"slot {viewModel.selectedEquipmentSlot.value?.ToString() ?? "-"}, " +
                $"focus camera {(focusCamera != null && focusCamera.enabled ? "on" : "off")}");
            for (int i = 0; i < viewModel.grid.GetTotalUnits(); i++)
            {
                PartyConfigurationUnit unit = viewModel.grid.GetUnitDisplay(i);
                sb.Append($"unit {i} {unit.unit.name} at {PartyGround(unit.transform.position)}: ");
                // Inactive units print "hidden". Otherwise a unit is "lit" only in the Hovered
                // state, and "frozen" only when it has an animator whose speed is 0.
                sb.AppendLine(!unit.gameObject.activeInHierarchy ? "hidden"
                    : $"model {unit.unitDisplay.name}, {(unit.state == PartyConfigurationUnit.State.Hovered ? "lit" : "grey")}, " +
                      $"{(unit.unitDisplay.animator != null && unit.unitDisplay.animator.speed == 0f ? "frozen" : "animating")}");
            }

            // Passing true lets the indicator be found while inactive. Its corners count as shown
            // when its first child, Corners, is active.
            var indicator = Object.FindObjectOfType<PartyConfigurationOverviewSelectionIndicator>(true);
            bool corners = indicator != null && indicator.transform.childCount > 0 &&
                indicator.transform.GetChild(0).gameObject.activeSelf;
            sb.AppendLine(indicator == null || !indicator.gameObject.activeInHierarchy ? "indicator hidden"
                : $"indicator at {PartyGround(indicator.transform.position)}{(corners ? "" : " (corners hidden)")}");

            // One line per slot container (equipment panel, change menu, inventory), counts as the amount text shows.
            Transform container = null;
            foreach (GameObject go in Session.ActiveObjects())
            {
                var slot = go.GetComponent<PartyConfigurationItemSlot>();
                if (slot == null || !Show.IsVisible(go))
                {
                    continue;
                }

                // Consecutive visible slots under one parent share a line, joined by "; ". A new
                // parent starts a new line. The newline check avoids a blank line, since the
                // buffer is never empty after the header line.
                if (go.transform.parent != container)
                {
                    container = go.transform.parent;
                    sb.Append(sb[sb.Length - 1] == '\n' ? "" : "\n").Append(container.name).Append(": ");
                }
                else
                {
                    sb.Append("; ");
                }

                var amount = go.GetComponentInChildren<TextMeshProUGUI>();
                // For example, a slot holding an item with its amount text enabled prints as
                // "Weapon Sword x3". An unfilled slot prints "(empty)", and the count is left off
                // while the amount text is disabled.
                sb.Append(go.name).Append(' ').Append(slot.item != null ? slot.item.name : "(empty)")
                    .Append(amount != null && amount.enabled ? " x" + amount.text : "");
            }

            return sb.ToString();
        }

        static string PartyIndex(int? index)
        {
            // A null index gives "-". Otherwise the index is printed in invariant digits.
            return index?.ToString(CultureInfo.InvariantCulture) ?? "-";
        }

        static string PartyGround(Vector3 p)
        {
            // Only x and z are printed, as ground coordinates, with at most one decimal. A slot at
            // (2, 0, -2) prints "(2, -2)", and (1.5, 0, -0.5) prints "(1.5, -0.5)".
            return string.Create(CultureInfo.InvariantCulture, $"({p.x:0.#}, {p.z:0.#})");
        }
    }
}
