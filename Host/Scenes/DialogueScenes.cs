// The dialogue stage (its camera and actor anchor, built into the master scene), the dialogue actor prefabs and the
// background scenes BackgroundManager loads.
using System.Collections.Generic;
using cakeslice;
using RPGCharacterAnims.Lookups;
using SYVILIO.Exploration;
using SYVILIO.Exploration.Dialogue;
using SYVILIO.Shared;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static partial class Scenes
    {
        public static readonly string[] BackgroundNames = { "BG_Office", "BG_Street" };
        static readonly string[] ActorNames = { "Vex", "Nola", "Orrin", "Caulder" };

        static partial void RegisterDialogue()
        {
            foreach (string actor in ActorNames)
            {
                ActorPrefab(actor);
            }

            foreach (string background in BackgroundNames)
            {
                // A backdrop image that drifts against the mouse while the stage camera follows it.
                Build.Scene(background, () =>
                {
                    Transform canvas = Build.Canvas("BackdropCanvas").transform;
                    GameObject backdrop = Build.Ui("Backdrop", canvas);
                    backdrop.AddComponent<Image>();
                    backdrop.AddComponent<DialogueBackground>();
                });
            }

            Show.AddSection("dialogue stage", () =>
            {
                DialogueStage stage = DialogueStage.Instance;
                return stage == null || stage.actorsOnStage.Count == 0 ? null
                    : "actors on stage: " + string.Join(", ", stage.actorsOnStage);
            });
        }

        /// <summary>The dialogue stage of the master scene: the stage camera (rendering to the stage texture) and the actor anchor.</summary>
        static DialogueStage BuildDialogueStage()
        {
            GameObject root = Build.Go("DialogueStage");
            root.transform.position = new Vector3(0f, -100f, 0f);
            GameObject anchor = Build.Go("Anchor", root.transform);
            GameObject cameraGo = Build.Go("StageCamera", root.transform);
            cameraGo.transform.localPosition = new Vector3(0f, 1.5f, -4f);
            Camera camera = cameraGo.AddComponent<Camera>();
            cameraGo.AddComponent<OutlineEffect>();
            cameraGo.AddComponent<CameraFollowMouse>();
            return Build.Add<DialogueStage>(root, ("camera", camera), ("anchor", anchor));
        }

        // A dialogue actor display: pooled by DialogueStage, outlined, animated (idle, talking now and then).
        static void ActorPrefab(string name)
        {
            GameObject root = Build.Prefab(name, $"Prefabs/Actors/{name}");
            root.AddComponent<Poolable>();
            var controller = new RuntimeAnimatorController { defaultState = "Idle" };
            controller.AddClip("Idle", 1f).loop = true;
            Animator animator = root.AddComponent<Animator>();
            animator.runtimeAnimatorController = controller;
            Build.Add<UnitDisplay>(root,
                ("_animator", animator),
                ("_renderers", new List<Renderer>()),
                ("_outline", root.AddComponent<Outline>()));
            Build.Add<DialogueAnimatorInitializer>(root,
                ("animator", animator),
                ("animatorWeapon", AnimatorWeapon.UNARMED),
                ("weapon", RPGCharacterAnims.Lookups.Weapon.Unarmed),
                ("actionType", ActionType.Talk),
                ("talkType", TalkType.Talk),
                ("timeBetweenEmote", 4f));
        }
    }
}
