/*
 * Tags a button as an equip or unequip action through its public type field.
 */
using System;
using UnityEngine;
using UnityEngine.UI;

namespace SYVILIO.PartyConfiguration
{
    public class PartyConfigurationEquipmentChangeButton : MonoBehaviour
    {
        public enum Type
        {
            Equip,
            Unequip,
        }

        public Type type;
    }
}
