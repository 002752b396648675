/*
 * Collects one named stat's additive terms, factors, flat additions and optional override value.
 * Each mutator changes one collection, then raises OnMultiplierListChanged with this list so
 * ModifiedFloat subscribers can recompute.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Events;

// This type is used to store all the modifiers of a 'moddable' Float.
// Consult ModifiedFloat.cs and ModifierIdentifier attribute definition to see how this is being created at runtime.
[Serializable]
public class ModifierList
{
    public string name { get; private set; }
    public List<float> adds { get; private set; } = new List<float>();
    public List<float> multipliers { get; private set; } = new List<float>();
    public List<float> flats { get; private set; } = new List<float>();
    /// <summary>
    /// PositiveInfinity marks no override, but setHasValue is the real flag, and Clear leaves this
    /// value as is.
    /// </summary>
    public float set { get; private set; } = float.PositiveInfinity;
    public bool setHasValue { get; private set; }

    [Serializable]
    public class MultiplierListChangedEvent : UnityEvent<ModifierList> { }
	[SerializeField]
    public MultiplierListChangedEvent OnMultiplierListChanged = new MultiplierListChangedEvent();

    public ModifierList()
    {
    }

    public ModifierList(string name)
    {
        this.name = name;
    }

    /// <summary>
    /// Empties every modifier without raising OnMultiplierListChanged, so listeners are not told.
    /// </summary>
    public void Clear() {
        adds.Clear();
        multipliers.Clear();
        flats.Clear();
        setHasValue = false;
    }
    
    /// <summary>
    /// Adds are summed into a multiplier starting at 1, which each factor then scales; flats shift
    /// the base, and a set value replaces the base, flats included. With adds 0.5 and 0.25, factor
    /// 2 and flat 10 on base 5 this gives 15 * 3.5 = 52.5; with set 20 it gives 70.
    /// </summary>
    public float GetValue(float baseValue = 1f)
    {
        float multiplier = 1;

        foreach (var add in adds)
            multiplier += add; 

        foreach (var factor in multipliers)
            multiplier *= factor;

        foreach (var flat in flats)
            baseValue += flat;

        if (setHasValue)
            baseValue = set;

        return baseValue * multiplier;
    }

    public void MultiplyMultiplier(float multiplier)
    {
        multipliers.Add(multiplier);

        OnMultiplierListChanged.Invoke(this);
    }

    public void UnmultiplyMultiplier(float multiplier)
    {
        // List.Remove drops only the first exactly equal value and does nothing if it is absent,
        // yet the event still fires.
        multipliers.Remove(multiplier);

        OnMultiplierListChanged.Invoke(this);
    }

    public void AddToMultiplier(float add)
    {
        adds.Add(add);

        OnMultiplierListChanged.Invoke(this);
    }

    public void RemoveFromMultiplier(float add)
    {
        adds.Remove(add);

        OnMultiplierListChanged.Invoke(this);
    }

    public void AddFlat(float flat)
    {
        flats.Add(flat);

        OnMultiplierListChanged.Invoke(this);
    }

    public void RemoveFlat(float flat)
    {
        flats.Remove(flat);

        OnMultiplierListChanged.Invoke(this);
    }

    /// <summary>
    /// Only one set value is held; a second call logs and replaces it.
    /// </summary>
    public void AddSet(float set)
    {
        if (setHasValue)
        {
            Debug.LogError(name + ": Overriding set value for multiplier");
        }
        this.set = set;
        setHasValue = true;

        OnMultiplierListChanged.Invoke(this);
    }

    public void RemoveSet(float set)
    {
        // A mismatched value stays in place and no event fires; with no set present it logs, then
        // still resets and notifies.
        if (!setHasValue)
        {
            Debug.LogError(name + ": Trying to remove a setter, but no set modifier was ever applied");
        }
        else if (this.set != set)
        {
            Debug.LogError(string.Format("{0}: Trying to remove a setter, but it's not equivalent to the one that is set so we're ignoring the removal (expected: {1} got: {2})", name, this.set, set));
            return;
        }

        setHasValue = false;
        this.set = float.PositiveInfinity;

        OnMultiplierListChanged.Invoke(this);
    }
}
