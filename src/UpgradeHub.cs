using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

// This object is basically a dictionary from name to ModifierList, which is the data structure that stores all the accumulated modifiers for one specific stat.
public class UpgradeHub
{
    public Dictionary<string, ModifierList> multiplierMap {get; private set;} = new Dictionary<string, ModifierList>();

	public static string CharacterSpeedIdentifier = "CharacterSpeed";
	public static string MoveSpeedIdentifier = "MoveSpeed";
	public static string AttackSpeedIdentifier = "AttackSpeed";
	public static string WeaponDamageIdentifier = "WeaponDamage";
	public static string ElementDamageIdentifier = "ElementDamage";
    public static string ChargeDurationIdentifier = "ChargeDuration";
    public static string HitstunDurationMultiplierIdentifier = "HitstunDurationMultiplier";

    /// <summary>
    /// Null or empty names get a fresh list each call that is never stored, so modifiers and
    /// listeners put on it are lost. Other names get one list, created on first request and reused
    /// after.
    /// </summary>
    public ModifierList GetModifierList(string type)
    {
        if (type == null || type.Length == 0)
            return new ModifierList("Null");

        if ( !multiplierMap.TryGetValue(type, out ModifierList list) )
        {
            list = new ModifierList(type);

            multiplierMap[type] = list;
        }

        return list;
    }
}
