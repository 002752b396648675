using Sirenix.OdinInspector;
using System.Collections;
using System.Collections.Generic;
using SYVILIO.Shared;
using UnityEngine;
using UnityEngine.Serialization;

namespace SYVILIO.Meta {
	public class SpecialUnitIdAttribute : StaticValueDropdownAttribute {
		public override IEnumerable<IValueDropdownItem> GetItems() {

			yield return new ValueDropdownItem("<none>", string.Empty);
			foreach (SpecialUnit specialUnit in SYVILIODatabase.Instance.specialUnits) {

				yield return new ValueDropdownItem(specialUnit.name + " (" + specialUnit.id + ")", specialUnit.id);
			}
		}
    }

}
