/*
 * Loads the database asset lazily and answers id lookups from dictionaries built from its four
 * serialized lists. Before the first scene loads, InitializeMaps goes through Instance, which
 * loads the asset, and copies each list into its map, so lookups made in Awake already find their
 * entries. The public getters read only the maps. An empty or null id returns the default value
 * with no log, while an id that is not mapped also logs a message.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Meta
{
    /// <summary>
    /// Id lookup for abilities, jobs, special units and items, loaded from a Resources asset named
    /// "SYVILIODatabase".
    /// </summary>
    public class SYVILIODatabase : ScriptableObject
    {
        #region Singleton
        // the singleton instance of the database
        private static SYVILIODatabase _instance;

        // a getter for the instance; loaded from resources on first access
        public static SYVILIODatabase Instance
        {
            // A failed load is not cached, so each later access calls Resources.Load again until
            // the asset is found.
            get
            {
                // if we don't have an instance
                if (!_instance)
                {
                    // retrieve our instance
                    var resource = Resources.Load<SYVILIODatabase>("SYVILIODatabase");

                    // if our resource don't exist, return
                    if (resource == null)
                        return null;

                    // set our instance to the retrieved resource
                    _instance = resource;
                }

                // return our instance
                return _instance;
            }
        }
        #endregion Singleton


        #region Fields
        /// <summary>
        /// The lookup maps are built once at start-up, so entries added to these lists later are
        /// not found by the getters.
        /// </summary>
        [SerializeField] private List<Ability> _abilities = new List<Ability>();
        public List<Ability> abilities { get { return _abilities; } }

        [SerializeField] private List<SpecialUnit> _specialUnits = new List<SpecialUnit>();
        public List<SpecialUnit> specialUnits { get { return _specialUnits; } }

        [SerializeField] private List<Job> _jobs = new List<Job>();
        public List<Job> jobs { get { return _jobs; } }

        [SerializeField] private List<Item> _items = new List<Item>();
        public List<Item> items { get { return _items; } }

        /// <summary>
        /// These maps are filled only by InitializeMaps and are keyed by each entry's id.
        /// </summary>
        Dictionary<string, Ability> idToAbilityMap = new Dictionary<string, Ability>();
        Dictionary<string, Job> idToJobMap = new Dictionary<string, Job>();
        Dictionary<string, SpecialUnit> idToSpecialUnitMap = new Dictionary<string, SpecialUnit>();
        Dictionary<string, Item> idToItemMap = new Dictionary<string, Item>();
        #endregion Fields

        #region Private
        /// <summary>
        /// Runs once before the first scene loads.
        /// </summary>
        [RuntimeInitializeOnLoadMethod(RuntimeInitializeLoadType.BeforeSceneLoad)]
        private static void InitializeMaps()
        {
            InitializeMap<Ability>(Instance.abilities, Instance.idToAbilityMap);
            InitializeMap<Job>(Instance.jobs, Instance.idToJobMap);
            InitializeMap<SpecialUnit>(Instance.specialUnits, Instance.idToSpecialUnitMap);
            InitializeMap<Item>(Instance.items, Instance.idToItemMap);
        }

        private static void InitializeMap<T>(List<T> list, Dictionary<string, T> map) where T:IDatabaseEntry
        {
            foreach (var entry in list)
            {
                // This is an indexer assignment, so with duplicate ids the later list entry
                // replaces the earlier one instead of throwing.
                map[entry.id] = entry;
            }
        }

        /// <summary>
        /// Example: GetJob("") returns the default with no log, while GetJob("x") for an unmapped x
        /// logs "id x not mapped to any" followed by the type name, and then returns the default.
        /// </summary>
        private static T Get<T>(string id, List<T> list, Dictionary<string, T> map) where T:IDatabaseEntry
        {
            if (string.IsNullOrEmpty(id))
            {
                return default;
            }

            if (!map.TryGetValue(id, out T resource))
            {
                Debug.Log(string.Format("id {0} not mapped to any {1}", id, typeof(T)));
                return default;
            }
            else
            {
                return resource;
            }
        }

        #endregion Private

        #region Public
        public static Ability GetAbility(string id)
        {
            return Get(id, SYVILIODatabase.Instance.abilities, SYVILIODatabase.Instance.idToAbilityMap);
        }

        public static Job GetJob(string id)
        {
            return Get(id, SYVILIODatabase.Instance.jobs, SYVILIODatabase.Instance.idToJobMap);
        }

        public static SpecialUnit GetSpecialUnit(string id)
        {
            return Get(id, SYVILIODatabase.Instance.specialUnits, SYVILIODatabase.Instance.idToSpecialUnitMap);
        }

        public static Item GetItem(string id)
        {
            return Get(id, SYVILIODatabase.Instance.items, SYVILIODatabase.Instance.idToItemMap);
        }

        public static Item GetItem(ItemId id)
        {
            // Takes the string out of the ItemId and follows the same path as the string overload.
            return Get(id.id, SYVILIODatabase.Instance.items, SYVILIODatabase.Instance.idToItemMap);
        }
        
        #endregion Public
    }
}
