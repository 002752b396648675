/*
 * Describes an ability as a database entry, and gives the inspector a dropdown that lists
 * abilities from the shared database by id. At runtime the ability turns itself into a combat
 * action by passing itself and the acting unit to its serialized action object.
 */
using Sirenix.OdinInspector;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Serialization;
using SYVILIO.Combat;
using SYVILIO.Combat.Actions;

namespace SYVILIO.Meta {
	public class AbilityIdAttribute : StaticValueDropdownAttribute {
		public bool allowSpecial;
		public override IEnumerable<IValueDropdownItem> GetItems() {

			yield return new ValueDropdownItem("<none>", string.Empty);
			foreach (Ability ability in SYVILIODatabase.Instance.abilities) {

				// Special abilities are left out of the dropdown unless allowSpecial is set on the
				// attribute.
				if (ability.isSpecial && !allowSpecial) {
					continue;
				}
				yield return new ValueDropdownItem(ability.name + " (" + ability.id + ")", ability.id);
			}
		}
	}

	[Serializable]
    public class Ability :  IDatabaseEntry , ISerializationCallbackReceiver
	{
		public string _id;
		public string id { get { return _id; } }
		[FormerlySerializedAs("category")] public string _category;
		public string category { get { return _category; } }

		[FormerlySerializedAs("name")] public string _name = "Ability";
		public string name { get { return _name; } }

		public string job = "";
		public Sprite icon;
		public bool isSpecial = false;

		[SerializeReference] public UnitActionObject combatAction;
		public void OnBeforeSerialize() {
			// A missing id is only logged, so serialization still goes ahead.
			if(this._id == null || this._id == "") {
				Debug.LogError("Item " + name + " doesn't have id!!");
			}
		}
		public void OnAfterDeserialize() {
		}
		public UnitAction CreateCombatAction(CombatUnit executor)
        {
			// combatAction must be assigned first; a null reference here throws.
			return combatAction.Create(this, executor);
        }
    }
}
