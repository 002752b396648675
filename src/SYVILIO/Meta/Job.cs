/*
 * Describes a job as a database entry that holds an ability-use label and a display model. A
 * dropdown attribute lists every job in the shared database by name and id so the inspector can
 * pick one.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using SYVILIO.Shared;
using UnityEngine;
using UnityEngine.Serialization;

namespace SYVILIO.Meta {
	public class JobIdAttribute : StaticValueDropdownAttribute {
		public override IEnumerable<IValueDropdownItem> GetItems() {

			// The first entry stores an empty string, which stands for no job.
			yield return new ValueDropdownItem("<none>", string.Empty);
			foreach (Job job in SYVILIODatabase.Instance.jobs) {

				yield return new ValueDropdownItem(job.name + " (" + job.id + ")", job.id);
			}
		}
	}

	[Serializable]
    public class Job : IDatabaseEntry , ISerializationCallbackReceiver
	{
		public string _id;
		public string id { get { return _id; } }
		[FormerlySerializedAs("category")] public string _category;
		public string category { get { return _category; } }
		[FormerlySerializedAs("name")] public string _name;
		public string name { get { return _name; } }

		public string abilityUseName;
		public UnitDisplay model;

		public void OnBeforeSerialize() {
			// A missing id is only logged, so serialization still goes ahead.
			if(this._id == null || this._id == "") {
				Debug.LogError("Item " + name + " doesn't have id!!");
			}
		}
		public void OnAfterDeserialize() {
		}
	}
}
