/*
 * Serializable database entry for a named special unit, with a category and a display model;
 * read-only properties sit over public backing fields.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using UnityEngine.Serialization;

namespace SYVILIO.Meta
{
    [Serializable]
    public class SpecialUnit : IDatabaseEntry, ISerializationCallbackReceiver
    {
        #region Fields
        public string _id;
        /// <summary>
        /// FormerlySerializedAs lets data saved under the old field names load into the renamed
        /// fields.
        /// </summary>
        [FormerlySerializedAs("category")] public string _category;
        [FormerlySerializedAs("name")] public string _name;

        public Shared.UnitDisplay model;
        #endregion Fields

        public string id { get { return _id; } }
        public string category { get { return _category; } }
        public string name { get { return _name; } }

        public void OnBeforeSerialize()
        {
            // This runs every time Unity serializes the entry, so an entry without an id logs this
            // error repeatedly.
            if (string.IsNullOrEmpty(_id))
            {
                Debug.LogError("Item " + name + " doesn't have id!!");
            }
        }

        public void OnAfterDeserialize()
        { }
    }
}
