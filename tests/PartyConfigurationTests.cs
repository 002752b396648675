/*
 * Drives the PartyConfiguration scene through a Host Session and checks the party overview, the
 * single-unit view and the equipment change menu by reading show's text output. ground x y aims
 * the pointer at the ground coordinates that show reports for each unit. Short waits let the view
 * transitions finish before the screen is read. The last test exercises InventoryQuerier on plain
 * lists: stacks cap at 99, one add that spans stacks raises a single change, and removal takes
 * from the newest stack first.
 */
using System.Collections.Generic;
using System.Linq;
using System.Text.RegularExpressions;
using Host;
using SYVILIO.Meta;
using SYVILIO.PartyConfiguration;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class PartyConfigurationTests
    {
        static ItemId Id(string id) => new ItemId { id = id };

        /// <summary>
        /// Formats a list as id-and-count pairs, in list order.
        /// </summary>
        static string Stacks(List<ItemStack> inventory) =>
            string.Join(", ", inventory.Select(s => $"{s.itemId.id} {s.itemCount}"));

        static Session Open()
        {
            var session = new Session();
            session.Start("PartyConfiguration");
            // The short wait lets the scene lay out the party before a test reads it.
            session.Do("wait 0.2");
            return session;
        }

        static PartyConfigurationViewModel ViewModel() => Object.FindFirstObjectByType<PartyConfigurationViewModel>();

        static Party Party() => GameSessionManager.Instance.playerData.party;

        // The names the change menu lists, in order, with counts.
        static string Listed(Session session)
        {
            // Takes the Inventory line of the screen and drops the ItemSlot labels, leaving only
            // the item names in show's order.
            string line = session.Do("show").Split('\n').First(l => l.StartsWith("Inventory: "));
            return Regex.Replace(line.Substring("Inventory: ".Length), @"ItemSlot \d+ ", "");
        }

        [Fact]
        public void OverviewLaysOutThePartyAndHoversTheMemberUnderTheMouse()
        {
            Session session = Open();
            // The grid has two rows. The second row's second and third slots are inactive.
            Transform rows = ViewModel().grid.transform.GetChild(0);
            Assert.Equal(2, rows.childCount);
            Assert.False(rows.GetChild(1).GetChild(1).gameObject.activeSelf);
            Assert.False(rows.GetChild(1).GetChild(2).gameObject.activeSelf);

            // Pointing at unit 0 lights and animates it while the other units stay grey and
            // frozen, and it fills the hovered panel.
            session.Do("ground -2 2");
            session.Do("wait 0.3");
            string screen = session.Do("show");
            Assert.Contains("unit 0 Aria at (-2, 2): model Pyromancer(Clone), lit, animating", screen);
            Assert.Contains("unit 3 Dax at (-4, 0): model Pyromancer(Clone), grey, frozen", screen);
            Assert.Contains("indicator at (-2, 2)", screen);
            Assert.DoesNotContain("corners hidden", screen);
            Assert.Contains("Name \"Aria\"", screen);
            Assert.Contains("Level \"<size=75%>Lv: </size>3\"", screen);
            Assert.Contains("Experience [slider 40/100]", screen);
            Assert.Contains("HP \"<size=50%>HP: </size>28\"", screen);

            // Empty ground clears the hover, and a click there selects nothing.
            session.Do("ground -2 -2");
            session.Do("click");
            screen = session.Do("show");
            Assert.Contains("state PartyOverview, hovered -, selected -", screen);
            Assert.Contains("indicator hidden", screen);
            Assert.DoesNotContain("HoveredUnitPanel", screen);
            // Right of row 0's last member is no member either, not the first of row 1.
            session.Do("ground 4 -4");
            session.Do("click");
            Assert.Contains("state PartyOverview, hovered -, selected -", session.Do("show"));

            // Pointing at unit 3 in the second row and clicking selects it.
            session.Do("ground -4 0");
            session.Do("click");
            Assert.Equal(3, ViewModel().selectedPartyMemberIndex.value);
        }

        [Fact]
        public void UnitOverviewShowsOnlyTheSelectedMemberWithItsPanelsAndRightClickGoesBack()
        {
            Session session = Open();
            session.Do("ground 0 0");
            // Clicking member 1 switches to the unit view. Its panels only appear once the
            // transition ends.
            session.Do("click");
            Assert.DoesNotContain("StatsPanel", session.Do("show"));
            session.Do("wait 0.6");
            string screen = session.Do("show");
            Assert.Contains("state UnitOverview, hovered 1, selected 1, slot -, focus camera on", screen);
            // The other members are hidden while one unit is shown.
            Assert.Contains("unit 0 Aria at (-2, 2): hidden", screen);
            Assert.Contains("Name \"Bram\"", screen);
            Assert.Contains("HP \"28\"", screen);
            Assert.Contains("MagicDefense \"9\"", screen);
            Assert.Contains("PrimaryJob [button]\n        Label \"Cryomancer\"", screen);
            Assert.Contains("SecondaryJob [button]\n        Label \"None\"", screen);
            Assert.Contains("EquipmentPanel: RightHand (empty); LeftHand Kite Shield; Armor Chain Mail; Accessory1 (empty)", screen);
            Assert.DoesNotContain("Hint", screen);

            // Right-click returns to the overview, keeps the hover on member 1 and clears the
            // selection.
            session.Do("click right");
            session.Do("wait 0.6");
            screen = session.Do("show");
            Assert.Contains("state PartyOverview, hovered 1, selected -, slot -, focus camera off", screen);
            Assert.Contains("unit 0 Aria at (-2, 2): model", screen);
            Assert.DoesNotContain("StatsPanel", screen);
        }

        [Fact]
        public void PressingASlotListsFittingItemsAndPressingOneEquipsIt()
        {
            Session session = Open();
            session.Do("ground -2 2");
            session.Do("click");
            session.Do("wait 0.6");
            // Without its equipment part the charm stands for a consumable: it fits no slot.
            SYVILIODatabase.GetItem("charm_luck").components.Clear();
            // The change menu opens on the selected member's right hand and shows the item
            // equipped there.
            session.Do("press RightHand");
            session.Do("wait 0.6");
            Assert.Contains("EquipmentChangeMenu: CurrentItem Iron Sword", session.Do("show"));
            Assert.StartsWith("Steel Sword; Iron Sword; Iron Sword; Bronze Dagger;", Listed(session));

            // Equipping slot 0 swaps the items: Steel Sword leaves the inventory, and the Iron
            // Sword it replaces goes to the end of the list.
            Assert.Equal("pressed ItemSlot 0", session.Do("press ItemSlot 0"));
            string screen = session.Do("show");
            Assert.Contains("EquipmentPanel: RightHand Steel Sword;", screen);
            Assert.Contains("EquipmentChangeMenu: CurrentItem Steel Sword", screen);
            Assert.Equal("Iron Sword; Iron Sword; Bronze Dagger; Hand Axe; Long Spear; Short Bow; Leather Wraps; "
                + "Buckler; Kite Shield; Iron Sword", Listed(session));
            Assert.DoesNotContain(Party().inventory, s => s.itemId.id == "sword_steel");

            // Right-click leaves the menu, clears the slot and keeps member 0 selected.
            session.Do("click right");
            session.Do("wait 0.6");
            screen = session.Do("show");
            Assert.Contains("state UnitOverview, hovered 0, selected 0, slot -", screen);
            Assert.DoesNotContain("EquipmentChangeMenu", screen);
        }

        [Fact]
        public void InventoryQuerierStacksRemovesFromTheNewestAndKeepsItsIndex()
        {
            // The scene is started but the session is not kept. The querier then works on a plain
            // list.
            new Session().Start("PartyConfiguration");
            var inventory = new List<ItemStack>();
            var querier = new InventoryQuerier(inventory);
            int changes = 0;
            querier.OnInventoryChanged += () => changes++;

            // Stacks cap at 99, so 150 becomes 99 and 51, and the whole add raises one change.
            querier.AddItem(Id("charm_luck"), 150);
            Assert.Equal("charm_luck 99, charm_luck 51", Stacks(inventory));
            Assert.Equal(1, changes);
            // Of 60 more, 48 top up the 51 to 99 and the other 12 open a new stack.
            querier.AddItem(Id("charm_luck"), 60);
            Assert.Equal("charm_luck 99, charm_luck 99, charm_luck 12", Stacks(inventory));
            // Swords do not stack, so two of them make two stacks of one.
            querier.AddItem(Id("sword_iron"), 2);
            Assert.Equal(2, inventory.Count(s => s.itemId.id == "sword_iron" && s.itemCount == 1));

            // Removal starts at the newest stack: 12 come from the last and the other 88 from the
            // second, leaving 11. 210 − 100 = 110 remain.
            querier.RemoveItem(Id("charm_luck"), 100);
            Assert.Equal("charm_luck 99, charm_luck 11, sword_iron 1, sword_iron 1", Stacks(inventory));
            Assert.Equal(110, querier.GetCountOfItem(Id("charm_luck")));

            var kept = new List<ItemStack>
            {
                new ItemStack { itemId = Id("sword_iron") },
                new ItemStack { itemId = Id("charm_luck"), itemCount = 2 },
                new ItemStack { itemId = Id("ring_ember") },
            };
            querier = new InventoryQuerier(kept);
            // Each stack built without a count is removed by taking one, and the added charm joins
            // the existing stack of 2.
            querier.RemoveItem(Id("sword_iron"), 1);
            querier.RemoveItem(Id("ring_ember"), 1);
            querier.AddItem(Id("charm_luck"), 1);
            Assert.Equal("charm_luck 3", Stacks(kept));
            // Removing an item that is not held changes nothing.
            querier.RemoveItem(Id("axe_hand"), 1);
            Assert.Equal("charm_luck 3", Stacks(kept));
            // Asking for more than is held empties the item and stops; a removed item counts as missing.
            querier.RemoveItem(Id("charm_luck"), 5);
            Assert.Empty(kept);
            Assert.Single(LibraryTests.Logged(() => querier.RemoveItem(Id("sword_iron"), 1)));
        }
    }
}
