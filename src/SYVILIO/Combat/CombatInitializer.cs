/*
 * Sets up a combat scene and routes its ending. Ready calls InitializeCombat, which gathers the
 * scene's CombatUnits, fills empty player slots from the party, and hands the result to the
 * encounter model's InitializeMap. It then plays the intro cinematic, if one is set, before
 * initializing player input. When the model's state becomes Finished, it starts loading the win or
 * loss scene, plays the matching outro, and completes the load when the outro ends.
 */
using System;
using System.Collections.Generic;
using SYVILIO.Combat;
using UnityEngine.Playables;
using UnityEngine;
using UnityEngine.SceneManagement;
using UnityEngine.Events;
using SYVILIO.Meta;
using SYVILIO.Shared;
using SYVILIO.Ink;

namespace SYVILIO.Combat
{
    public class CombatInitializer : MonoBehaviour, IGameSessionCallbacks
    {
        public CombatEncounterModel combatEncounterModel;

        public PlayerInputController playerInputController;

        public GameObject mapDataSource;

        /// <summary>
        /// Loaded after a win, entering the story at winInkKnot.
        /// </summary>
        public SceneReference winScene;
        public TextAsset story;
        [InkKnot("story")]
        public string winInkKnot;

        public SceneReference lossScene;

        [Space]
        public PlayableDirector introDirector;
        public PlayableDirector winOutroDirector;
        public PlayableDirector lossOutroDirector;

        public void Ready()
        {
            // The map and units are set up before the intro plays, so they already exist during
            // the cinematic.
            InitializeCombat();
            if (introDirector != null)
            {
                CinematicManager.Instance.PlayCinematic(introDirector, OnIntroComplete);
            }
            else
            {
                BeginCombat();
            }
        }

        /// <summary>
        /// uninitializedUnits holds the units whose preinitialized flag is
        /// false. Player-faction slots with no unitToLoad take party members in order. Slots beyond
        /// the party size are destroyed and removed from allUnits before the map is built.
        /// </summary>
        public void InitializeCombat()
        {
            IMapDataSource mapData = mapDataSource.GetComponent<IMapDataSource>();

            List<CombatUnit> uninitializedUnits = new List<CombatUnit>();
            List<CombatUnit> allUnits = new List<CombatUnit>();

            // FindObjectsByType leaves out inactive objects by default, so disabled units do not
            // join the encounter.
            foreach (CombatUnit unit in UnityEngine.Object.FindObjectsByType<CombatUnit>(FindObjectsSortMode.None))
            {
                if (!unit.preinitialized)
                {
                    uninitializedUnits.Add(unit);
                }
                allUnits.Add(unit);
            }
            // Sorting by name makes the unit list and the slots' party order independent of the
            // order FindObjectsByType returns.
            allUnits.Sort((CombatUnit x, CombatUnit y) => x.name.CompareTo(y.name));
            uninitializedUnits.Sort((CombatUnit x, CombatUnit y) => x.name.CompareTo(y.name));

            List<Unit> playerUnits = GameSessionManager.Instance.playerData.party.units;

            int playerUnitIndex = 0;
            for (int i = 0; i < uninitializedUnits.Count; i++)
            {
                CombatUnit unit = uninitializedUnits[i];
                // Only uninitialized slots of the literal "player" faction that have no unitToLoad
                // take party members. Every other unit keeps its own setup.
                if (unit._faction == "player" && unit.unitToLoad == null)
                {
                    if (playerUnitIndex < playerUnits.Count)
                    {
                        // Party members fill slots in name order. Renaming happens after the sort,
                        // so it does not change which slot got which member.
                        unit.Initialize(playerUnits[playerUnitIndex], "player");
                        unit.name = playerUnits[playerUnitIndex].name;
                        playerUnitIndex++;
                    }
                    else
                    {
                        // Destroy only takes effect at the end of the frame, so removing the slot
                        // from allUnits is what keeps it off the map. With three player slots and
                        // two party members, the third slot by name is dropped.
                        allUnits.Remove(unit);
                        Destroy(unit.gameObject);
                    }
                }
            }

            combatEncounterModel.InitializeMap(mapDataSource.transform, mapData, allUnits);

            // Subscribed after InitializeMap, so the switch to NotInCombat made there is not seen
            // here; only later state changes are.
            combatEncounterModel.combatState.OnValueChanged += OnCombatStateChanged;
        }

        private void OnIntroComplete()
        {
            BeginCombat();
        }

        private void BeginCombat()
        {
            playerInputController.Initialize();
        }

        private void OnCombatStateChanged()
        {
            if (combatEncounterModel.combatState.value == CombatState.Finished)
            {
                // Any outcome other than Won, including Undetermined, takes the loss branch.
                if (combatEncounterModel.combatOutcome.value == CombatOutcome.Won)
                {

                    // The scene load starts before the outro, and FinishLoadScene is only called
                    // from the outro's completion callback.
                    GameSessionManager.Instance.BeginLoadScene(winScene.BuildIndex, winInkKnot);

                    CinematicManager.Instance.PlayCinematic(winOutroDirector, OnWinComplete);
                }
                else
                {
                    GameSessionManager.Instance.BeginLoadScene(lossScene.BuildIndex);

                    CinematicManager.Instance.PlayCinematic(lossOutroDirector, OnLossComplete);
                }
            }
        }

        private void OnWinComplete()
        {
            GameSessionManager.Instance.FinishLoadScene();
        }

        private void OnLossComplete()
        {
            GameSessionManager.Instance.FinishLoadScene();
        }
    }
}
