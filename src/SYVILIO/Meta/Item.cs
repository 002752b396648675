/*
 * Defines an item as a database entry with a list of polymorphic components serialized by
 * reference, and lets callers look up those components by type. It also provides an inspector
 * dropdown that lists the database's items by category, name and a shortened id.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using SYVILIO.Combat.Actions;
using SYVILIO.Combat;

namespace SYVILIO.Meta {
    [Serializable]
    public class Item : IDatabaseEntry, ISerializationCallbackReceiver {
        public string _id;
        public string id { get { return _id; } }
        [FormerlySerializedAs("category")] public string _category;
        public string category { get { return _category; } }
        [FormerlySerializedAs("name")] public string _name = "Item";
        public string name { get { return _name; } }
        public Sprite icon;
        public bool isStackable;

        [SerializeReference] public List<IItemComponent> components = new List<IItemComponent>();
        public void OnBeforeSerialize() {
            if (this._id == null || this._id == "") {
                Debug.LogError("Item " + name + " doesn't have id!!");
            }
        }

        public void OnAfterDeserialize() {

        }

        /// <summary>
        /// Matches only the exact runtime type, so a subclass of T is not returned.
        /// </summary>
        public T GetComponent<T>() where T : class, IItemComponent {
            foreach (var component in components) {
                if (component.GetType() == typeof(T))
                    return component as T;
            }

            return null;
        }

        /// <summary>
        /// Uses the same exact-type test as GetComponent.
        /// </summary>
        public bool HasComponent<T>() where T : class, IItemComponent {
            foreach (var component in components) {
                if (component.GetType() == typeof(T)) {
                    return true;
                }
            }

            return false;
        }

        /// <summary>
        /// Unlike GetComponent, this uses an as-cast, so it returns the first component that is a T
        /// or derives from it.
        /// </summary>
        public bool TryGetComponent<T>(out T comp) where T : class, IItemComponent {
            foreach (var component in components) {
                comp = component as T;
                if (comp != null) {
                    return true;
                }
            }

            comp = null;
            return false;
        }
    }

    public class ItemIdAttribute : StaticValueDropdownAttribute {
        public override IEnumerable<IValueDropdownItem> GetItems() {

            // The first entry stores an empty string, which stands for no item.
            yield return new ValueDropdownItem("<none>", string.Empty);
            foreach (Item item in SYVILIODatabase.Instance.items) {

                // Shows at most the first five characters of the id.
                yield return new ValueDropdownItem($"{item.category}/{item.name} ({item.id.Substring(0, Mathf.Min(5, item.id.Length))})", item.id);
            }
        }
    }
}
