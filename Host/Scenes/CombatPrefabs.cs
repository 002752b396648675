// The combat prefabs: the combat unit with its health cell and damage number, the job and special-unit models (party
// configuration shows them too, so nothing on them needs combat objects), the weapon visuals, the tile highlight and
// the action menu's ability button.
using System.Collections.Generic;
using cakeslice;
using Quaritec.Shared.AnimatorInfo;
using RPGCharacterAnims.Lookups;
using SYVILIO.Combat;
using SYVILIO.Combat.StatusEffect;
using SYVILIO.Combat.UI;
using SYVILIO.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        /// <summary>
        /// The integer parameter that tells the human controller's actions apart, since they all
        /// share one "Trigger" trigger.
        /// </summary>
        const string TriggerNumberParameter = "TriggerNumber";

        /// <summary>
        /// Set by RegisterCombatPrefabs and read when each mission scene is built: the highlight
        /// goes to TileHighlightView and the button to UnitActionMenu.
        /// </summary>
        static TileHighlight tileHighlightPrefab;
        static UnitActionButton abilityButtonPrefab;

        /// <summary>
        /// Must run before any combat scene is built, since Mission and PreplacedUnit use these
        /// fields and the Prefabs/CombatUnit resource.
        /// </summary>
        static void RegisterCombatPrefabs()
        {
            GameObject cell = Build.Prefab("HealthCell", "Prefabs/HealthCell");
            // Fill and Outline are made under the cell prefab, so Build.Go keeps them inside the
            // prefab rather than in a scene.
            SingleHealthCell healthCell = Build.Add<SingleHealthCell>(cell,
                ("fill", Build.Go("Fill", cell.transform).AddComponent<SpriteRenderer>()),
                ("outline", Build.Go("Outline", cell.transform).AddComponent<SpriteRenderer>()));

            // A world-space canvas over the unit; CombatUnit frees it back to the pool after its tweens.
            GameObject number = Build.Prefab("DamageNumber", "Prefabs/DamageNumber");
            number.AddComponent<RectTransform>();
            number.AddComponent<Canvas>();
            number.AddComponent<Poolable>();
            // The text is a UI child of the prefab and is also the object DamageNumber's "text"
            // field points at.
            Build.Add<DamageNumber>(number, ("text", Build.Text(number.transform, "Text")));

            // The HealthCell component is passed on so the unit's HealthBar can use it as its
            // prefab.
            CombatUnitPrefab(healthCell);

            // Each controller is built once and shared by every model of its kind.
            RuntimeAnimatorController human = HumanAnimator();
            RuntimeAnimatorController simple = SimpleAnimator();
            // These models get the human controller, weapon hands and
            // HumanCombatAnimationController.
            foreach (string name in new[] { "Pyromancer", "Stormcaller", "Guard" })
            {
                UnitModel(name, human, true);
            }

            // These models get the simple controller and SimpleCombatAnimationController.
            foreach (string name in new[] { "Cryomancer", "Thug" })
            {
                UnitModel(name, simple, false);
            }

            // Each weapon is loadable as Prefabs/Weapons/{name}, with an identity rotation.
            foreach (string name in new[] { "Sword", "Dagger", "Axe", "Spear", "Bow" })
            {
                Build.Add<VisualWeapon>(Build.Prefab(name, $"Prefabs/Weapons/{name}"), ("rotation", Quaternion.identity));
            }

            // No resources path, so this prefab is reachable only through tileHighlightPrefab.
            GameObject tile = Build.Prefab("TileHighlight");
            Renderer quad = tile.AddComponent<Renderer>();
            tile.AddComponent<Poolable>();
            // ModifyShaderProperty is added inside the tuple, working on the quad's renderer, and
            // then becomes TileHighlight's colorModifier.
            tileHighlightPrefab = Build.Add<TileHighlight>(tile,
                ("colorModifier", Build.Add<ModifyShaderProperty>(tile, ("renderers", new List<Renderer> { quad }))));

            GameObject button = Build.Prefab("AbilityButton");
            button.AddComponent<RectTransform>();
            button.AddComponent<Image>();
            button.AddComponent<Button>();
            Build.Text(button.transform, "Label");
            // Kept in abilityButtonPrefab; like the highlight, it has no resources path.
            abilityButtonPrefab = button.AddComponent<UnitActionButton>();
        }

        // The base of placed and preplaced units; CombatUnit.Initialize adds the job's model under it.
        static void CombatUnitPrefab(SingleHealthCell healthCell)
        {
            // PreplacedUnit instantiates this prefab through its Prefabs/CombatUnit resources
            // path.
            GameObject root = Build.Prefab("CombatUnit", "Prefabs/CombatUnit");
            CombatUnit unit = root.AddComponent<CombatUnit>();
            Health health = root.AddComponent<Health>();
            CharacterTime time = root.AddComponent<CharacterTime>();
            // Health and CharacterTime are added first so Actor can point at them;
            // StatusEffectHandler, the unit and HealthBar all then share this one actor.
            Actor actor = Build.Add<Actor>(root, ("health", health), ("characterTime", time));
            Build.Add<StatusEffectHandler>(root, ("actor", actor));
            CombatUnitMotor motor = root.AddComponent<CombatUnitMotor>();
            // Set afterwards, because the motor is added only after the unit.
            Build.Set(unit, "actor", actor);
            Build.Set(unit, "motor", motor);
            root.AddComponent<Outline>();
            Build.Add<UnitOutlineController>(root, ("unit", unit));

            GameObject bar = Build.Go("HealthBar", root.transform);
            // The bar sits 2 units above the unit's root.
            bar.transform.localPosition = new Vector3(0f, 2f, 0f);
            Build.Add<HealthBar>(bar, ("actor", actor), ("prefab", healthCell));
        }

        static void UnitModel(string name, RuntimeAnimatorController controller, bool human)
        {
            GameObject root = Build.Prefab(name, $"Prefabs/Models/{name}");
            // The one list, holding a single Body renderer, is given both to ModifyShaderProperty
            // and to UnitDisplay.
            var renderers = new List<Renderer> { Build.Go("Body", root.transform).AddComponent<Renderer>() };
            Animator animator = root.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            AnimationEventReceiver eventer = root.AddComponent<AnimationEventReceiver>();
            ModifyShaderProperty color = Build.Add<ModifyShaderProperty>(root, ("renderers", renderers));
            Outline outline = root.AddComponent<Outline>();
            Build.Add<UnitDisplay>(root, ("_animator", animator), ("_colorModifier", color), ("_renderers", renderers),
                ("_outline", outline));
            if (human)
            {
                // The death and revive trigger names are the same as the Death and Revive clips of
                // HumanAnimator.
                HumanCombatAnimationController anim = Build.Add<HumanCombatAnimationController>(root,
                    ("animator", animator), ("eventer", eventer),
                    ("deadTrigger", new ParameterInfo { name = "Death" }), ("reviveTrigger", new ParameterInfo { name = "Revive" }));
                // The hands are empty child objects made here.
                VisualWeaponController weapons = Build.Add<VisualWeaponController>(root,
                    ("rightHand", Build.Go("RightHand", root.transform)), ("leftHand", Build.Go("LeftHand", root.transform)));
                Build.Add<CombatUnitDisplay>(root, ("humanAnim", anim), ("weaponVis", weapons));
            }
            else
            {
                // Each state name matches a clip of SimpleAnimator, for example "move", a 0.5 s
                // loop.
                Build.Add<SimpleCombatAnimationController>(root, ("animator", animator), ("eventer", eventer),
                    ("moveState", AnimState("move")), ("idleState", AnimState("idle")), ("attackState", AnimState("attack")),
                    ("hitState", AnimState("hit")), ("deadState", AnimState("dead")), ("reviveState", AnimState("revive")),
                    ("castingState", AnimState("casting")));
                // On this path CombatUnitDisplay gets no serialized fields set.
                root.AddComponent<CombatUnitDisplay>();
            }
        }

        static StateInfo AnimState(string name)
        {
            return new StateInfo { stateName = name };
        }

        // The RPG character controller: every action is the "Trigger" trigger with TriggerNumber set; the attack
        // raises Hit halfway through.
        static RuntimeAnimatorController HumanAnimator()
        {
            var controller = new RuntimeAnimatorController { defaultState = "Idle" };
            controller.AddClip("Idle", 1f).loop = true;
            // The attack lasts 0.8 s and raises Hit at 0.4 s, halfway.
            ActionClip(controller, "Attack", 0.8f, AnimatorTrigger.AttackTrigger, new AnimationEvent(0.4f, "Hit"));
            ActionClip(controller, "GetHit", 0.4f, AnimatorTrigger.GetHitTrigger);
            // Cast and AttackCast loop, and ActionClip still sets Idle as their next state.
            ActionClip(controller, "Cast", 1f, AnimatorTrigger.CastTrigger).loop = true;
            ActionClip(controller, "AttackCast", 1f, AnimatorTrigger.AttackCastTrigger).loop = true;
            ActionClip(controller, "CastEnd", 0.2f, AnimatorTrigger.CastEndTrigger);
            ActionClip(controller, "WeaponSwitch", 0.1f, AnimatorTrigger.InstantSwitchTrigger);
            controller.AddClip("Death", 0.6f);
            // Revive goes on to Idle, while Death sets no next state.
            controller.AddClip("Revive", 0.6f).next = "Idle";
            return controller;
        }

        static AnimationClip ActionClip(RuntimeAnimatorController controller, string name, float length, AnimatorTrigger trigger,
            params AnimationEvent[] events)
        {
            // The clip is chosen when TriggerNumber equals the enum's integer; for example GetHit
            // plays when TriggerNumber is (int)AnimatorTrigger.GetHitTrigger and Trigger fires.
            AnimationClip clip = controller.AddClip(name, length, events).When(TriggerNumberParameter, (int)trigger);
            clip.trigger = "Trigger";
            clip.next = "Idle";
            return clip;
        }

        // Named states played directly by SimpleCombatAnimationController.
        static RuntimeAnimatorController SimpleAnimator()
        {
            // Its lowercase state names are the ones UnitModel gives
            // SimpleCombatAnimationController through AnimState.
            var controller = new RuntimeAnimatorController { defaultState = "idle" };
            controller.AddClip("idle", 1f).loop = true;
            controller.AddClip("move", 0.5f).loop = true;
            // As on the human controller, Hit comes at 0.4 s of the 0.8 s attack.
            controller.AddClip("attack", 0.8f, new AnimationEvent(0.4f, "Hit")).next = "idle";
            controller.AddClip("hit", 0.4f).next = "idle";
            controller.AddClip("dead", 0.6f);
            controller.AddClip("revive", 0.6f).next = "idle";
            controller.AddClip("casting", 1f).loop = true;
            return controller;
        }
    }
}
