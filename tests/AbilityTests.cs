/*
 * Ability, status and turn-order tests for the thymeria-1 battle. Each test runs against a fresh
 * Session, is driven with text commands ("press", "cell x y", "click", "wait s") and is then
 * checked by reading the live scene. Thymeria starts the scene, waits past the intro, runs its
 * lines and fails on any reply containing "error". The other helpers look up the model, units,
 * pooled effects and turn order again on every call, so they always see the current frame. Most
 * tests let game time pass with "wait" between checks, because damage, effects and state changes
 * land after delays.
 */
using System.Collections.Generic;
using System.Linq;
using Host;
using SYVILIO.Combat;
using SYVILIO.Combat.Actions;
using SYVILIO.Combat.StatusEffect;
using SYVILIO.Combat.UI;
using SYVILIO.Combat.Visual;
using SYVILIO.Meta;
using UnityEngine;
using UnityEngine.Playables;
using Xunit;
using Type = SYVILIO.Combat.StatusEffect.StatusEffect.Type;

namespace Tests
{
    // thymeria-1 after its intro: Aria (0,1) acts first, then Thug 1, then Cora (0,3); Bram (0,2) and Dax (0,4) stand
    // in the same column, the enemies at x = 8.
    public class AbilityTests
    {
        /// <summary>
        /// Looked up on every use rather than cached, so each test sees the model of the scene its
        /// own Session loaded.
        /// </summary>
        static CombatEncounterModel Model => Object.FindObjectOfType<CombatEncounterModel>();

        /// <summary>
        /// Matches a party member by unitName or any unit by object name; First throws when nothing
        /// matches, which fails the test at the lookup.
        /// </summary>
        static CombatUnit Unit(string name) =>
            Model.map.units.Select(u => u.unit).First(u => u.name == name || (u.metaUnit != null && u.unitName == name));

        static float Hp(string name) => Unit(name).actor.health.currentHealth;

        static Vector2Int V(int x, int y) => new Vector2Int(x, y);

        static Session Thymeria(params string[] lines)
        {
            var session = new Session();
            session.Start("thymeria-1");
            // One and a half seconds is past the intro; CombatTests' setup test finds Aria active
            // one second after the start.
            session.Do("wait 1.5");
            foreach (string line in lines)
            {
                // A command that fails reports "error", so the test stops at the bad line instead
                // of asserting on a half-set-up battle.
                Assert.DoesNotContain("error", session.Do(line));
            }

            return session;
        }

        // Effects of that name out of their pool.
        static List<Poolable> Effects(string name) => Object.FindObjectsByType<Poolable>(FindObjectsSortMode.None)
            .Where(p => p.gameObject.activeInHierarchy && p.name.StartsWith(name)).ToList();

        /// <summary>
        /// Entries are either a unit or a queued delayed action; a unit shows as its unitName
        /// ("Thug", not the object name "Thug 1") and a delayed action as its ability's name, e.g.
        /// "Inferno".
        /// </summary>
        static List<string> Order() => Model.turnOrder.order
            .Select(o => o.combatUnit != null ? o.combatUnit.unitName : o.delayedAction.action.unitAction.ability.name).ToList();

        /// <summary>
        /// Builds a new action from the database entry for that caster; it is neither queued nor
        /// run until the test does so.
        /// </summary>
        static UnitAction Action(string ability, string unit) => SYVILIODatabase.GetAbility(ability).CreateCombatAction(Unit(unit));

        [Fact]
        public void Fire_AfterItsDelayTheUnitOnTheCellTakesARollTheEffectNumberAndHealthCellsShowIt()
        {
            // Fire is aimed at Bram's cell (0,2); right after the click he is still at 28, because
            // the damage only comes after the delay.
            Session session = Thymeria("press PrimaryJob", "press Fire", "cell 0 2", "click");
            Assert.Equal(28f, Hp("Bram"));

            session.Do("wait 0.4");
            CombatUnit bram = Unit("Bram");
            // Damage is a roll, so only its range is checked; the number shown is that damage
            // rounded, e.g. 7.6 shows as "8".
            float damage = 28f - Hp("Bram");
            Assert.InRange(damage, 6f, 10f);
            Poolable fire = Assert.Single(Effects("Fire"));
            Assert.NotNull(fire.pool);
            Assert.Equal(bram.transform.position, fire.transform.position);
            DamageNumber number = Assert.Single(Object.FindObjectsByType<DamageNumber>(FindObjectsSortMode.None), n => n.gameObject.activeInHierarchy);
            Assert.Equal(Mathf.RoundToInt(damage).ToString(), number.GetComponentInChildren<TMPro.TextMeshProUGUI>().text);
            // One enabled Fill sprite per started point of health: 20.4 left gives 21.
            Assert.Equal((int)System.Math.Ceiling(Hp("Bram")), bram.GetComponentsInChildren<SpriteRenderer>().Count(r => r.name == "Fill" && r.enabled));
            // Right after the hit Bram's character time runs at under half speed; a second later
            // it is back to 1.
            Assert.True(bram.actor.characterTime.multiplier < 0.5f);

            // A second later the effect has gone back to its pool, and input returns to action
            // selection with Aria's attack used.
            session.Do("wait 1");
            Assert.Empty(Effects("Fire"));
            Assert.Equal(1f, bram.actor.characterTime.multiplier);
            Assert.False(Unit("Aria").hasAttack);
            Assert.Equal(PlayerInputModel.State.SelectingAction, Model.playerInputModel.state.value);
        }

        [Fact]
        public void Bolt_HitsEveryUnitOnTheLineInTurnWithTheEffectTurnedAndStretchedAlongIt()
        {
            Session session = Thymeria("press SecondaryJob", "press Bolt", "cell 0 4");
            var range = new HashSet<Vector2Int>();
            ((UnitBoltAction)Action("bolt", "Aria")).GetAttackRange(Model.map, range);
            // From (0,1) the bolt reaches three cells up and three to the right; the map edge cuts
            // the line down to (0,0) and leaves nothing to the left.
            Assert.Equal(new[] { V(0, 0), V(0, 2), V(0, 3), V(0, 4), V(1, 1), V(2, 1), V(3, 1) }, range.OrderBy(c => c.x).ThenBy(c => c.y));
            var hits = new List<(string name, float time)>();
            foreach (string name in new[] { "Bram", "Cora", "Dax" })
            {
                // Each foreach iteration has its own name variable, so each handler records the
                // unit it was added to, along with the game time of the hit.
                Unit(name).actor.health.OnHealthChanged += (health, change) => hits.Add((name, Time.time));
            }

            session.Do("click");
            session.Do("wait 0.55");
            Poolable bolt = Assert.Single(Effects("Bolt"));
            // Yaw 0 points the single effect up the column; it sits at Aria's cell lifted half a
            // unit, and its particle shape is stretched to 3, the length to (0,4).
            Assert.Equal(0f, bolt.transform.eulerAngles.y, 1);
            Assert.Equal(3f, bolt.GetComponentInChildren<ParticleSystem>().shape.scale.z, 3);
            Assert.Equal(new Vector3(0.5f, 0.5f, 1.5f), bolt.transform.position);

            session.Do("wait 1.5");
            // Units on the line are hit one after another, nearest first, each at a strictly later
            // time.
            Assert.Equal(new[] { "Bram", "Cora", "Dax" }, hits.Select(h => h.name));
            Assert.True(hits[0].time < hits[1].time && hits[1].time < hits[2].time);
            Assert.InRange(22f - Hp("Dax"), 5f, 8f);
            Assert.Empty(Effects("Bolt"));
            Assert.False(Unit("Aria").hasAttack);
        }

        [Fact]
        public void Ice_EachCellInTheRadiusGetsAnEffectWhoseDamageSignalHitsItsUnitAndTheActionWaitsForAll()
        {
            // Aria ends her turn and the thug's turn is waited out, so Cora, third in the order,
            // casts Ice on Bram's cell.
            Session session = Thymeria("press EndTurn", "click", "wait 4", "press SecondaryJob", "press Ice", "cell 0 2", "click");
            var cells = new HashSet<Vector3>();
            bool playing = true;
            // Polls every 0.05 s for at most 3 s, collecting where Ice effects appear, until no
            // effect's timeline is still playing; meanwhile input must stay in
            // AwaitingActionExecution.
            for (int i = 0; i < 60 && playing; i++)
            {
                session.Do("wait 0.05");
                List<Poolable> ice = Effects("Ice");
                cells.UnionWith(ice.Select(e => e.transform.position));
                playing = ice.Any(e => e.GetComponent<PlayableDirector>().state == PlayState.Playing);
                if (playing)
                {
                    Assert.Equal(PlayerInputModel.State.AwaitingActionExecution, Model.playerInputModel.state.value);
                }
            }

            // Radius 1 around (0,2) adds (0,1), (0,3) and (1,2); (-1,2) is off the map. Each
            // effect sits half a unit above its cell centre.
            Assert.Equal(new[] { V(0, 2), V(0, 1), V(0, 3), V(1, 2) }.Select(c => Model.map.CellToWorldCenterLocation(c) + Vector3.up * 0.5f).OrderBy(p => p.x).ThenBy(p => p.z),
                cells.OrderBy(p => p.x).ThenBy(p => p.z));
            // Aria, Bram and Cora, the caster herself, stand in the area and each lose 4 to 7; Dax
            // at (0,4) is outside and keeps 22.
            Assert.InRange(24f - Hp("Aria"), 4f, 7f);
            Assert.InRange(28f - Hp("Bram"), 4f, 7f);
            Assert.InRange(20f - Hp("Cora"), 4f, 7f);
            Assert.Equal(22f, Hp("Dax"));

            session.Do("wait 1");
            Assert.Equal(PlayerInputModel.State.SelectingAction, Model.playerInputModel.state.value);
            Assert.False(Unit("Cora").hasAttack);
        }

        [Fact]
        public void Inferno_QueuesInTheTurnOrderThenHitsWhoeverStandsInTheAreaWhenItsTurnComes()
        {
            // Inferno does not hit at once: it joins the turn order and uses Aria's attack but
            // leaves her move, and Cora in the area is untouched.
            Session session = Thymeria("press PrimaryJob", "press Inferno", "cell 0 3", "click");
            Assert.Contains("Inferno", Order());
            Assert.False(Unit("Aria").hasAttack);
            Assert.True(Unit("Aria").hasMovement);
            Assert.Equal(20f, Hp("Cora"));

            // Players end their turns (the thug comes on by itself) until the inferno's turn.
            for (int i = 0; i < 40 && Model.activeDelayedAction.value == null; i++)
            {
                // In action selection the player ends the turn; in any other state, such as
                // choosing a facing, a click confirms it. The loop stops once the inferno's entry
                // is active.
                session.Do(Model.playerInputModel.state.value == PlayerInputModel.State.SelectingAction ? "press EndTurn" : "click");
                session.Do("wait 0.5");
            }

            // Index 0 is the inferno itself, so index 1 is whoever should act once it resolves.
            string next = Order()[1];
            var before = new[] { "Bram", "Cora", "Dax" }.ToDictionary(n => n, Hp);
            session.Do("wait 3");
            // Bram, Cora and Dax all stand in the area (0,2)–(0,4) and each lose 8 to 12.
            Assert.All(before, pair => Assert.InRange(pair.Value - Hp(pair.Key), 8f, 12f));
            Assert.DoesNotContain("Inferno", Order());
            Assert.Equal(next, Model.activeUnit.value.unitName);
        }

        [Fact]
        public void Status_PoisonTicksAndDeathEmptiesTheBars()
        {
            Session session = Thymeria();
            StatusEffectHandler bram = Unit("Bram").GetComponent<StatusEffectHandler>();
            // 100 fills the bar, which is enough to afflict.
            bram.ModifyStatusAmount(Type.Poison, 100f);

            // Poison ticks once a second: 1.05 s gives one tick, 2.05 s gives two.
            session.Do("wait 1.05");
            Assert.Equal(28f - CombatConstants.poisonDamage, Hp("Bram"));
            session.Do("wait 1");
            Assert.Equal(28f - 2 * CombatConstants.poisonDamage, Hp("Bram"));

            // Killing Bram empties the health bar and clears every status at once; the effect
            // objects are gone 0.1 s later.
            Unit("Bram").actor.health.DealDebugDamage(99f);
            Assert.DoesNotContain(bram.GetComponentsInChildren<SpriteRenderer>(), r => r.name == "Fill" && r.enabled);
            Assert.All(bram.statuses.Values, s => Assert.False(s.afflicted));
            Assert.All(bram.statuses.Values, s => Assert.Equal(0f, s.currentValue));
            session.Do("wait 0.1");
            Assert.All(bram.statuses.Values, s => Assert.Null(s.effectObject));
        }

        [Fact]
        public void Feedback_RangeIsGoodTheHoveredAreaDangerAndFadesFollowGlobalFadeOnEnable()
        {
            // Aiming without clicking marks the area around (0,3) as Danger, with (-1,3) off the
            // map, and shows the cast range as Good.
            Thymeria("press PrimaryJob", "press Inferno", "cell 0 3");
            var shown = Object.FindObjectsByType<TileHighlight>(FindObjectsSortMode.None).Where(h => h.gameObject.activeInHierarchy).ToList();
            var danger = shown.Where(h => h.type == TileHighlight.Type.Danger).Select(h => Model.map.WorldToCellLocation(h.transform.position));
            Assert.Equal(new[] { V(0, 2), V(0, 3), V(0, 4), V(1, 3) }, danger.OrderBy(c => c.x).ThenBy(c => c.y));
            Assert.Contains(shown, h => h.type == TileHighlight.Type.Good);

            var original = new Material(Shader.Find("Standard"));
            var walls = new GameObject("Walls");
            Renderer wall = new GameObject("Wall").AddComponent<Renderer>();
            wall.transform.SetParent(walls.transform);
            wall.sharedMaterial = original;
            walls.AddComponent<FadeManager>();
            var fade = new GameObject("Fade");
            // Created inactive so that OnEnable runs only at SetActive(true), after the component
            // is attached.
            fade.SetActive(false);
            fade.AddComponent<GlobalFadeOnEnable>();
            fade.SetActive(true);
            // While the fade object is active the wall renders with a different material; turning
            // it off puts back the very same instance.
            Assert.NotSame(original, wall.sharedMaterial);
            fade.SetActive(false);
            Assert.Same(original, wall.sharedMaterial);
        }

        [Fact]
        public void TurnOrder_DelayedActionsTakeTheirPlaceBySpeedAndLeaveWithTheirDeadCaster()
        {
            Thymeria();
            // Two copies of a Dax inferno at (4,4) are queued directly, one at speed 1000 and one
            // at speed 1.
            var inferno = Action("inferno", "Dax");
            var target = new List<UnitActionParameter>
            {
                new UnitActionParameter { type = UnitActionArgument.Type.TargetRadius, targetRadius = new UnitActionParameter.TargetRadius { target = V(4, 4) } },
            };
            Model.AddDelayedAction(new DelayedUnitActionInstance { action = inferno.Create(Model, target), speed = 1000 });
            Model.AddDelayedAction(new DelayedUnitActionInstance { action = inferno.Create(Model, target), speed = 1 });
            // The fast one is placed straight after Aria, the current unit, and the slow one last;
            // enemies appear by unitName, so both guards read "Guard".
            Assert.Equal(new[] { "Aria", "Inferno", "Thug", "Cora", "Dax", "Bram", "Guard", "Guard", "Inferno" }, Order());

            // Dax dying takes both his delayed actions out of the queue and out of the order along
            // with him.
            Unit("Dax").actor.health.DealDebugDamage(99f);
            Assert.Empty(Model.delayedActions);
            Assert.Equal(new[] { "Aria", "Thug", "Cora", "Bram", "Guard", "Guard" }, Order());
        }

        [Fact]
        public void StatusHandler_BuildsUpToAfflictionSlowsAndDoublesDamageUnderFrostbiteDecaysAfterHalfASecondAndEndsWhenEmpty()
        {
            Session session = Thymeria();
            CombatUnit bram = Unit("Bram");
            StatusEffectHandler handler = bram.GetComponent<StatusEffectHandler>();
            StatusEffectHandler.Status frostbite = handler.statuses[Type.Frostbite];
            // 60 is not enough to afflict, and damage is still taken at face value: 28 − 3 = 25.
            handler.ModifyStatusAmount(Type.Frostbite, 60f);
            Assert.False(frostbite.afflicted);
            bram.actor.health.DealDebugDamage(3f);
            Assert.Equal(25f, Hp("Bram"));

            // Another 60 caps the value at 100 and afflicts; a further 10 leaves it at 100.
            handler.ModifyStatusAmount(Type.Frostbite, 60f);
            Assert.True(frostbite.afflicted);
            Assert.Equal(100f, frostbite.currentValue);
            handler.ModifyStatusAmount(Type.Frostbite, 10f);
            // Within half a second of the last change the value does not decay.
            session.Do("wait 0.4");
            Assert.Equal(100f, frostbite.currentValue);
            bram.actor.health.DealDebugDamage(3f);
            Assert.Equal(25f - 3f * CombatConstants.frostbiteDamageMultiplier, Hp("Bram"));

            // 1.5 s after the last change, minus the 0.5 s pause, leaves about 1 s of decay,
            // taking roughly 10 off; afflicted, Bram's time runs at 0.7.
            session.Do("wait 1.1");
            Assert.InRange(frostbite.currentValue, 89f, 91f);
            Assert.True(frostbite.afflicted);
            Assert.Equal(0.7f, bram.actor.characterTime.multiplier, 3);
            // 9.5 s later the bar has run out, the affliction has ended and time speed is back to
            // 1.
            session.Do("wait 9.5");
            Assert.False(frostbite.afflicted);
            Assert.Equal(0f, frostbite.currentValue);
            Assert.Equal(1f, bram.actor.characterTime.multiplier);
            // Damage is normal again: the hit under frostbite cost 6, so 25 − 6 − 3 = 16, which
            // makes the multiplier 2.
            bram.actor.health.DealDebugDamage(3f);
            Assert.Equal(16f, Hp("Bram"));
        }
    }
}
