// The mission combat scenes (thymeria-1 with fixed player slots, academy-1 and black-market-1 with placement), the
// cell resolver for `cell X Y` and the `show` section of the board, units, turn order, input state and action menu.
using System.Collections.Generic;
using System.Reflection;
using System.Text;
using SYVILIO.Combat;
using SYVILIO.Combat.Actions;
using SYVILIO.Combat.UI;
using SYVILIO.Meta;
using SYVILIO.Shared;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        static partial void RegisterCombat()
        {
            // The prefabs come first, so the prefab fields and Prefabs/CombatUnit exist by the
            // time any mission scene is built.
            RegisterCombatPrefabs();

            // Rows run from the top (largest y) down to y = 0. '.' floor, '1'-'3' raised floor, '#' blocked, 's' player
            // start cell, 'P' player slot (a start cell too), 'G' guard and 'T' thug (enemies facing -x).
            Mission("thymeria-1", "Thymeria_1_Win", 4,
                "..........",
                "..11....G.",
                "P.23.#....",
                "P....#..T.",
                "P.........",
                "P.##..1.G.",
                "P.....2...",
                ".32.......");
            Mission("academy-1", "Academy_1_Win", 2,
                "....3...",
                "ss..1.T.",
                "ss.#2...",
                "ss.#....",
                "ss..1.T.",
                "........");
            Mission("black-market-1", "BlackMarket_1_Win", 6,
                "..........",
                ".ss...#...",
                ".ss..1#.G.",
                ".ss..2....",
                ".ss..3..T.",
                ".ss...#...",
                "......#.T.",
                "..........");

            // Replaces the session's cell resolver for every scene; CombatCellToWorld falls back
            // to the default outside combat.
            Session.CellToWorld = CombatCellToWorld;
            Show.AddSection("combat", CombatSection);
        }

        /// <summary>
        /// Only registers the scene path Assets/Scenes/Combat/{name}.unity; the lambda builds the
        /// board, units, encounter and menu later, when the scene is built.
        /// </summary>
        static void Mission(string name, string winKnot, int maximumPlayerUnits, params string[] rows)
        {
            EngineHost.RegisterScene($"Assets/Scenes/Combat/{name}.unity", () =>
            {
                AddSessionManager();
                // The width comes from the first row, so every row needs at least that many
                // characters or the indexing below throws.
                int width = rows[0].Length;
                int depth = rows.Length;
                // For thymeria-1 (10 by 8) the camera looks at (5, 0, 4) with half height 5, so
                // the 8-row board fits with one unit to spare above and below.
                Build.TopDownCamera(new Vector3(width / 2f, 0f, depth / 2f), depth / 2f + 1f);

                GameObject map = Build.Go("Board");
                Transform units = Build.Go("Units").transform;
                // Column-major: cells[x].cells[y], with y counted from the bottom row.
                var cells = new List<StaticMapData.CellList>();
                var counts = new Dictionary<char, int>();
                for (int x = 0; x < width; x++)
                {
                    var column = new StaticMapData.CellList();
                    for (int y = 0; y < depth; y++)
                    {
                        // Flips the rows: with depth 8, y = 0 reads rows[7], the last string
                        // given.
                        char c = rows[depth - 1 - y][x];
                        // Only '1' to '3' raise a cell, so 'P', 'G' and 'T' cells are height 0 and
                        // preplaced units stand at ground level.
                        int height = c >= '1' && c <= '3' ? c - '0' : 0;
                        column.cells.Add(new StaticMapData.Cell { isTraversable = c != '#', height = height, allowPlayerStart = c == 's' || c == 'P' });
                        if (c == 'P' || c == 'G' || c == 'T')
                        {
                            // Numbers go per kind, in scan order of x then y, so thymeria-1's two
                            // 'G' cells become Guard 1 (x 8, y 2) and Guard 2 (x 8, y 6).
                            counts[c] = counts.GetValueOrDefault(c) + 1;
                            // The unit stands at the cell centre, with the board's y as world z.
                            PreplacedUnit(units, c, counts[c], new Vector3(x + 0.5f, height, y + 0.5f));
                        }
                    }

                    cells.Add(column);
                }

                // The size is (columns, rows) and each cell is 1 by 1 world unit.
                Build.Add<StaticMapData>(map, ("cells", cells), ("_maximumPlayerUnits", maximumPlayerUnits),
                    ("size", new Vector2Int(width, depth)), ("cellSize", Vector2.one));

                GameObject combat = Build.Go("Combat");
                // The editor runs Reset when the component is added: it files "player" under Player, "enemy" under Enemy.
                CombatEncounterModel model = combat.AddComponent<CombatEncounterModel>();
                // Reset is found by reflection as a non-public instance method; if none exists,
                // GetMethod returns null and Invoke throws.
                typeof(CombatEncounterModel).GetMethod("Reset", BindingFlags.Instance | BindingFlags.NonPublic).Invoke(model, null);
                model.winLossConditions.Add(new CombatEncounterModel.WinLossConditionContainer { condition = new EliminateAllEnemiesWinCondition() });
                model.winLossConditions.Add(new CombatEncounterModel.WinLossConditionContainer { condition = new LoseAllUnitsLossCondition() });
                PlayerInputController input = Build.Add<PlayerInputController>(combat, ("combatEncounterModel", model));
                // A win goes to the empty scene with the winKnot story knot, a loss back to the
                // map scene; the three directors run empty timelines of 1, 1.5 and 1.5 seconds.
                Build.Add<CombatInitializer>(combat,
                    ("combatEncounterModel", model), ("playerInputController", input), ("mapDataSource", map),
                    ("winScene", new SceneReference(EmptyScenePath)), ("story", Resources.Load<TextAsset>("Story")), ("winInkKnot", winKnot),
                    ("lossScene", new SceneReference($"Assets/Scenes/{MapSceneName}.unity")),
                    ("introDirector", Build.Director(combat.transform, "Intro", 1.0)),
                    ("winOutroDirector", Build.Director(combat.transform, "WinOutro", 1.5)),
                    ("lossOutroDirector", Build.Director(combat.transform, "LossOutro", 1.5)));

                Build.Add<TileHighlightView>(Build.Go("TileHighlights"), ("combatEncounterModel", model), ("tileHighlightPrefab", tileHighlightPrefab));
                ActionMenu(model, input);
            });
        }

        // A player slot (no unitToLoad: it takes the next party member) or an enemy that loads itself from Resources.
        static void PreplacedUnit(Transform parent, char kind, int number, Vector3 position)
        {
            // Each call makes a fresh copy of the Prefabs/CombatUnit prefab under the Units
            // object.
            CombatUnit unit = Object.Instantiate(Resources.Load<CombatUnit>("Prefabs/CombatUnit"), parent);
            unit.transform.position = position;
            // A yaw of 90 turns the unit to face +x and -90 to face -x, so player slots and
            // enemies face each other across the board.
            unit.transform.rotation = Quaternion.Euler(0f, kind == 'P' ? 90f : -90f, 0f);
            unit._faction = kind == 'P' ? "player" : "enemy";
            // This rename drops the "(Clone)" suffix, so UnitLabel shows these names, e.g. "Slot
            // 3" or "Thug 1".
            unit.name = (kind == 'P' ? "Slot " : kind == 'G' ? "Guard " : "Thug ") + number;
            if (kind != 'P')
            {
                // Player slots keep unitToLoad empty.
                unit.unitToLoad = Resources.Load<SerializedUnit>(kind == 'G' ? "Units/Guard" : "Units/Thug");
            }
        }

        // The action menu: Move, Attack, the two job submenus, End turn, and the open submenu's ability buttons.
        static void ActionMenu(CombatEncounterModel model, PlayerInputController input)
        {
            Transform canvas = Build.Canvas("CombatCanvas").transform;
            GameObject menu = Build.Ui("ActionMenu", canvas);
            // The empty label still creates a Label text child, which CombatSection reads for each
            // button.
            UnitActionButton Button(string name) => Build.Button(menu.transform, name, "").gameObject.AddComponent<UnitActionButton>();
            Build.Add<UnitActionMenu>(menu, ("combatEncounterModel", model), ("playerInputController", input),
                ("moveButton", Button("Move")), ("attackButton", Button("Attack")), ("primaryJobButton", Button("PrimaryJob")),
                ("secondaryJobButton", Button("SecondaryJob")), ("endTurnButton", Button("EndTurn")),
                ("abilityButtonPrefab", abilityButtonPrefab), ("abilityButtonContainer", Build.Ui("Abilities", menu.transform).transform));
        }

        static Vector3 CombatCellToWorld(int x, int y)
        {
            // No encounter in the scene, or one without a map, gives the session's default
            // mapping.
            Map map = Object.FindObjectOfType<CombatEncounterModel>()?.map;
            return map != null ? map.CellToWorldCenterLocation(new Vector2Int(x, y)) : Session.DefaultCellToWorld(x, y);
        }

        /// <summary>
        /// Returns null outside combat; otherwise the header, board, unit list, turn order, active
        /// unit, input state and menu, in that order.
        /// </summary>
        static string CombatSection()
        {
            CombatEncounterModel model = Object.FindObjectOfType<CombatEncounterModel>();
            Map map = model?.map;
            if (map == null)
            {
                return null;
            }

            var sb = new StringBuilder();
            // CinematicManager.Instance may be null outside scenes that have one.
            bool cinematic = CinematicManager.Instance != null && CinematicManager.Instance.IsPlayingCinematic;
            sb.AppendLine($"combat {model.combatState.value}, outcome {model.combatOutcome.value}{(cinematic ? ", cinematic playing" : "")}");

            // One mark per unit: an initial for the player's units, a digit for the others, x once dead.
            var units = new List<Map.UnitData>(map.units);
            // Ordinal sort by label, so marks and the unit list come out in a stable order.
            units.Sort((a, b) => string.CompareOrdinal(UnitLabel(a.unit), UnitLabel(b.unit)));
            var marks = new Dictionary<CombatUnit, char>();
            int others = 0;
            foreach (Map.UnitData data in units)
            {
                char mark = char.ToUpperInvariant(UnitLabel(data.unit)[0]);
                // A taken initial is replaced by the first free letter from A; with labels
                // "Pyromancer" and "Pike", the second gets A. If all 26 are taken, it ends on Z.
                for (char c = 'A'; marks.ContainsValue(mark) && c <= 'Z'; c++)
                {
                    mark = c;
                }

                // Other units get digits from 1 in sorted order, wrapping after nine: the tenth
                // gets 1 again. The letter worked out above is dropped for them.
                marks[data.unit] = data.unit.faction == "player" ? mark : (char)('1' + others++ % 9);
            }

            AppendBoard(sb, model, marks);
            sb.AppendLine("units:");
            foreach (Map.UnitData data in units)
            {
                Health health = data.unit.actor.health;
                Vector2 f = data.unit.motor.facing;
                // The larger axis wins and ties go to x: (0.7, -0.7) reads "+x".
                string facing = Mathf.Abs(f.x) >= Mathf.Abs(f.y) ? (f.x >= 0 ? "+x" : "-x") : (f.y >= 0 ? "+y" : "-y");
                sb.AppendLine($"  {marks[data.unit]} {UnitLabel(data.unit)} ({data.unit.faction}) at ({data.location.x},{data.location.y}) " +
                    $"facing {facing}, hp {health.currentHealth:0}/{health.maxHealth:0}{(health.isDead ? " dead" : "")}");
            }

            var order = new List<string>();
            foreach (TurnOrderable entry in model.turnOrder.order)
            {
                // An entry with no unit is a delayed action, shown as "ability (caster)".
                order.Add(entry.combatUnit != null ? UnitLabel(entry.combatUnit)
                    : $"{entry.delayedAction.action.unitAction.ability.name} ({UnitLabel(entry.delayedAction.action.executor)})");
            }

            sb.AppendLine($"turn order: {(order.Count > 0 ? string.Join(" > ", order) : "-")}");
            // A unit's turn is shown in preference to a delayed action.
            CombatUnit active = model.activeUnit.value;
            if (active != null)
            {
                sb.AppendLine($"active: {UnitLabel(active)} (move {(active.hasMovement ? "yes" : "used")}, attack {(active.hasAttack ? "yes" : "used")})");
            }
            else if (model.activeDelayedAction.value != null)
            {
                sb.AppendLine($"active: delayed {model.activeDelayedAction.value.action.unitAction.ability.name}");
            }

            AppendInput(sb, model);
            var buttons = new List<string>();
            UnitActionMenu menu = Object.FindObjectOfType<UnitActionMenu>();
            // With no menu in the scene the list stays empty and prints "-".
            foreach (UnitActionButton button in menu != null ? menu.GetComponentsInChildren<UnitActionButton>() : new UnitActionButton[0])
            {
                string label = button.GetComponentInChildren<TextMeshProUGUI>().text;
                // The label is quoted only when it differs from the object's name, so a Move
                // button with an empty label reads `Move ""`.
                buttons.Add(button.name + (label != button.name ? $" \"{label}\"" : "") + (button.GetComponent<Button>().IsInteractable() ? "" : " (disabled)"));
            }

            sb.AppendLine($"menu: {(buttons.Count > 0 ? string.Join(", ", buttons) : "-")}");
            return sb.ToString();
        }

        // The board, top row first: per cell the unit mark, the height and the highlight or start-cell mark.
        static void AppendBoard(StringBuilder sb, CombatEncounterModel model, Dictionary<CombatUnit, char> marks)
        {
            Map map = model.map;
            var highlights = new Dictionary<Vector2Int, TileHighlight.Type>();
            // A null highlight set counts as empty.
            foreach (TileHighlightViewModel h in model.playerInputModel.tileHighlights ?? new HashSet<TileHighlightViewModel>())
            {
                // Danger, once recorded for a cell, stays; otherwise the last highlight for that
                // cell wins.
                highlights[h.cellLocation] = highlights.TryGetValue(h.cellLocation, out var t) && t == TileHighlight.Type.Danger ? t : h.highlightType;
            }

            sb.AppendLine($"board {map.size.x}x{map.size.y}: unit (A-Z player, 1-9 other, x dead, . none), height, + good / ! danger highlight / s start cell; ### blocked");
            sb.Append("    ");
            for (int x = 0; x < map.size.x; x++)
            {
                sb.Append(x.ToString().PadRight(4));
            }

            sb.AppendLine();
            for (int y = map.size.y - 1; y >= 0; y--)
            {
                // The row label and each cell are four characters wide, matching the four-space
                // header and the padded column numbers.
                sb.Append($"y{y,-2} ");
                for (int x = 0; x < map.size.x; x++)
                {
                    var location = new Vector2Int(x, y);
                    Map.Cell cell = map.GetCell(location);
                    if (!cell.isTraversable)
                    {
                        sb.Append("### ");
                        continue;
                    }

                    // '?' marks a unit in a cell that has no mark in the dictionary.
                    char unit = cell.unit == null ? '.' : cell.unit.actor.health.isDead ? 'x' : marks.GetValueOrDefault(cell.unit, '?');
                    // A highlight hides the start-cell 's'.
                    char mark = highlights.TryGetValue(location, out var type) ? (type == TileHighlight.Type.Danger ? '!' : '+')
                        : map.validInitialUnitLocations.Contains(location) ? 's' : ' ';
                    // Each cell reads unit, height, mark: for example "A1+" is a player unit on
                    // height 1 with a good highlight.
                    sb.Append(unit).Append(cell.height).Append(mark).Append(' ');
                }

                sb.AppendLine();
            }
        }

        // The input state, the state stack's top and what the state is about.
        static void AppendInput(StringBuilder sb, CombatEncounterModel model)
        {
            Map map = model.map;
            PlayerInputModel input = model.playerInputModel;
            PlayerInputController controller = Object.FindObjectOfType<PlayerInputController>();
            string top = "none";
            if (controller != null && controller.stateStack.Count > 0)
            {
                PlayerInputState state = controller.stateStack.Peek();
                top = StateName(state);
                // For an argument-gathering state its own inner top is appended after a slash.
                if (state is PlayerInputActionArgGatheringState gathering && gathering.stateStack.Count > 0)
                {
                    top += "/" + StateName(gathering.stateStack.Peek());
                }
            }

            // With no controller the stack count prints 0.
            sb.Append($"input: {input.state.value} (state {top}, stack {controller?.stateStack.Count ?? 0})");
            if (input.hover.value != null)
            {
                sb.Append($", hover ({input.hover.value.Value.x},{input.hover.value.Value.y})");
            }

            if (input.state.value == PlayerInputModel.State.PlacingUnit && input.unitToBePlaced.value != null)
            {
                sb.Append($", placing {input.unitToBePlaced.value.name}");
            }

            if (input.selectedAction.value != null)
            {
                sb.Append($", action {input.selectedAction.value.ability.name}");
            }

            if (input.unitSelection.value != null)
            {
                // GetCell may return null, which prints "nothing".
                CombatUnit selected = map.GetCell(input.unitSelection.value)?.unit;
                sb.Append($", showing {(selected != null ? UnitLabel(selected) : "nothing")}");
            }

            sb.AppendLine();
        }

        static string UnitLabel(CombatUnit unit)
        {
            // Units still named "(Clone)" show their unitName if they have a metaUnit; preplaced
            // ones keep the names PreplacedUnit gave them.
            return unit.name.EndsWith("(Clone)") && unit.metaUnit != null ? unit.unitName : unit.name;
        }

        static string StateName(object state)
        {
            // Every occurrence is removed: PlayerInputActionArgGatheringState becomes
            // "ActionArgGathering".
            return state.GetType().Name.Replace("PlayerInput", "").Replace("State", "");
        }
    }
}
