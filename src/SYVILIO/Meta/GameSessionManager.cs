/*
 * A singleton component that starts a game session and routes scene loads. In Awake the first
 * instance takes over and later duplicates destroy themselves; it then deep-copies the editor
 * player data and makes sure the master scene is loaded before sending Ready to every
 * IGameSessionCallbacks component in the active scene. Later loads go through BeginLoadScene,
 * which stores an optional story knot and hands the load to SceneLoadHandler. FinishLoadScene lets
 * that pending load finish. OnSceneLoadComplete then sends Ready to the new scene's callbacks and
 * passes a non-empty knot to StoryUi.
 */
using System.Collections.Generic;
using Sirenix.Serialization;
using SYVILIO.Exploration.Dialogue;
using UnityEngine;
using UnityEngine.SceneManagement;

namespace SYVILIO.Meta
{
    [RequireComponent(typeof(SceneLoadHandler))]
    public class GameSessionManager : MonoBehaviour
    {
        public static GameSessionManager Instance { get; private set; } = null;
        public SceneReference masterScene;
        public SceneReference emptyScene;
        public PlayerDataAsset debugPlayerData;
        
        /// <summary>
        /// A shared buffer that GetComponentsInChildren refills for each root object, so only that
        /// root's callbacks are iterated.
        /// </summary>
        private static List<IGameSessionCallbacks> _cachedCallbacks = new List<IGameSessionCallbacks>();
        // Player data field
        public PlayerData playerData {get; private set;}
        // Scene handling:
        // -Track currently loaded scene
        // -Load/unload scenes
        public SceneLoadHandler sceneLoadHandler {get;private set;}
        /// <summary>
        /// True only when Awake had to load the master scene itself. It becomes false once any load
        /// goes through BeginLoadScene.
        /// </summary>
        public bool directSceneLoad { get; private set; }
        private Logger _logger;
        private AsyncOperation _masterSceneLoadOp;
        private string _storyKnotToLoad;
        
        private void Awake()
        {
            // A second manager destroys its whole GameObject and returns before touching Instance
            // or the player data.
            if (Instance != null && Instance != this)
            {
                Destroy(gameObject);
                return;
            }
            Instance = this;
            CombatConstants.Instance.SetFadeParams();
            
            Debug.Log("Using player data from editor");
            // The binary round trip gives an independent copy, so session changes to the player
            // data are not written back into the asset.
            PlayerData data = SerializationUtility.DeserializeValue<PlayerData>(
                SerializationUtility.SerializeValue(debugPlayerData.playerData, DataFormat.Binary), DataFormat.Binary);
            InitializeWithPlayerData(data);
            
            _logger = new Logger(this);
            sceneLoadHandler = GetComponent<SceneLoadHandler>();
            
            // An invalid scene here means the master scene is not loaded. It is then loaded
            // additively, and Ready waits for that load to complete.
            if (!SceneManager.GetSceneByBuildIndex(masterScene.BuildIndex).IsValid())
            {
                directSceneLoad = true;
                _masterSceneLoadOp = SceneManager.LoadSceneAsync(masterScene.BuildIndex, LoadSceneMode.Additive);
                _masterSceneLoadOp.completed += OnMasterSceneLoaded;
            }
            else
            {
                OnMasterSceneLoaded(null);
            }
        }

        private void OnMasterSceneLoaded(AsyncOperation op)
        {
            // An additive load does not change the active scene, so Ready goes to the scene that
            // was already active.
            SendReadyCallbacks(SceneManager.GetActiveScene());
        }
        
        private void SendReadyCallbacks(Scene scene)
        {
            foreach (GameObject rootGo in scene.GetRootGameObjects())
            {
                rootGo.GetComponentsInChildren(_cachedCallbacks);
                foreach (IGameSessionCallbacks cb in _cachedCallbacks)
                {
                    cb.Ready();
                }
            }
        }
        
        public void InitializeWithPlayerData(PlayerData playerData)
        {
            this.playerData = playerData;
        }
        
        public void BeginLoadScene(int buildIndex)
        {
            BeginLoadScene(buildIndex, null);
        }
        
        public void BeginLoadScene(int buildIndex, string storyKnot)
        {
            if (_logger.v1) _logger.LogVerbose($"Scene load requested for build index {buildIndex}");
            directSceneLoad = false;
            _storyKnotToLoad = storyKnot;
            sceneLoadHandler.BeginLoadingScene(buildIndex, OnSceneLoadComplete);
            
        }

        public void BeginLoadEmpty(string storyKnot)
        {
            BeginLoadScene(emptyScene.BuildIndex, storyKnot);
        }

        public void FinishLoadScene()
        {
            sceneLoadHandler.AllowSceneLoadToFinish();
        }
        
        private void OnSceneLoadComplete(Scene newScene)
        {
            SendReadyCallbacks(newScene);
            
            // Both null and empty knots are skipped.
            if (_storyKnotToLoad != null && _storyKnotToLoad != string.Empty)
            {
                StoryUi.Instance.SetPathString(_storyKnotToLoad);
            }
            // Cleared so a later load without a knot does not replay this one.
            _storyKnotToLoad = null;
        }

        private void OnDestroy()
        {
            // This check stops a destroyed duplicate from clearing the live singleton.
            if (Instance == this)
            {
                Instance = null;
            }
        }
    }
}
