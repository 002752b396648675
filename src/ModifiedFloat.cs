using System;
using System.Linq;
using System.Collections.Generic;

using UnityEngine;
using UnityEngine.Events;

// This type allows for a Float field of an object to be 'moddable', meaning add/multiply/flat-add and set values can be applied, which GetValue will calculate
// This is helpful for 'configure at runtime' things that dont wanna require a lot of plumbing to support other mutation systems.
// See ModifierList to get a context of how these modifiers are stored and applied at runtime.
// We canonicalize the modifier format here, since its serialized in the prefab/scene. We want to be able to change the modifier types at runtime easily since we are emitting the modifier type programmatically at various places. We no longer want to map to weird things like '/' so we convert that mapping here too.
[Serializable]
public class ModifiedFloat : ISerializationCallbackReceiver
{
    [SerializeField]
    private float _baseValue;

    public float baseValue {get {return _baseValue;}}

    [SerializeField]
    private List<Modifier> modifiers = new List<Modifier>();

    /// <summary>
    /// Replaces every '/' with '_'; null passes through unchanged.
    /// </summary>
    private static string CanonicalizeModifier(string modifier)
    {
        if (modifier != null && modifier.Contains('/'))
        {
            return modifier.Replace('/', '_');
        }
        return modifier;
    }

    /// <summary>
    /// Keyed by the caller's delegate, holding one wrapper per modifier so the same wrappers can be
    /// removed later.
    /// </summary>
    Dictionary<Action<ModifiedFloat>, List<UnityAction<ModifierList>>> subscriptions = new Dictionary<Action<ModifiedFloat>, List<UnityAction<ModifierList>>>();

    public ModifiedFloat(float value)
    {
        _baseValue = value;
    }
    public ModifiedFloat(float value, string modifierType)
    {
        _baseValue = value;
        modifiers = new List<Modifier> {
            new Modifier() { identifier = modifierType }
        };
    }
    /// <summary>
    /// modifierTypes must not be null.
    /// </summary>
    public ModifiedFloat(float value, List<string> modifierTypes)
    {
        _baseValue = value;
        modifiers = new List<Modifier>(modifierTypes.Select(x=>new Modifier{identifier=x}));
    }

    [Serializable]
    public class Modifier
    {
        [ModifierIdentifier]
        public string identifier;

        public override string ToString()
        {
            return identifier;
        }
    }

    /// <summary>
    /// A null hub gives the base value unmodified. Otherwise each modifier's list takes the
    /// previous result as its base, in list order. Example: base 10, first list adds 0.5 giving 15,
    /// second has flat 2 giving 17.
    /// </summary>
    public float GetValue(UpgradeHub upgradeHub)
    {
        if (upgradeHub == null) return baseValue;

        float retval = baseValue;

        foreach (var modifier in modifiers)
        {
            // Unknown identifiers get a new list created and kept in the hub.
            retval = upgradeHub.GetModifierList(modifier.identifier).GetValue(retval);
        }

        return retval;
    }

    /// <summary>
    /// onUpdate must not be null, since it is used as a dictionary key. upgradeHub must be the same
    /// hub later passed to UnsubscribeFromUpdates.
    /// </summary>
    public void SubscribeToUpdates(UpgradeHub upgradeHub, Action<ModifiedFloat> onUpdate)
    {
        var updatesAdded = new List<UnityAction<ModifierList>>();
        foreach (var modifier in modifiers)
        {
            UnityAction<ModifierList> wrapper = delegate {
                onUpdate?.Invoke(this);
            };

            upgradeHub.GetModifierList(modifier.identifier).OnMultiplierListChanged.AddListener(wrapper);
            updatesAdded.Add(wrapper);
        }
        // The new wrappers are already attached; removal only detaches the stored old ones, and
        // must happen before Add, which would throw on the duplicate key.
        if (subscriptions.ContainsKey(onUpdate))
        {
            Debug.LogWarning($"{onUpdate} Subscribed twice, removing previous subscription");
            UnsubscribeFromUpdates(upgradeHub, onUpdate);
        }
        subscriptions.Add(onUpdate, updatesAdded);
    }

    public void UnsubscribeFromUpdates(UpgradeHub upgradeHub, Action<ModifiedFloat> onUpdate)
    {
        List<UnityAction<ModifierList>> updatesAdded = null;

        // An unknown delegate logs an error and changes nothing.
        if (!subscriptions.TryGetValue(onUpdate, out updatesAdded))
        {
            Debug.LogError($"Tried to unsubscribe but no listeners were found for {onUpdate}");
            return;
        }

        // Every stored wrapper is removed from every modifier's list.
        foreach (var modifier in modifiers)
        {
            foreach (var update in updatesAdded)
            {
                upgradeHub.GetModifierList(modifier.identifier).OnMultiplierListChanged.RemoveListener(update);
            }
        }

        subscriptions.Remove(onUpdate);
    }

    void ISerializationCallbackReceiver.OnAfterDeserialize() {}
    /// <summary>
    /// Runs before Unity writes the object, so the stored identifiers are canonical and the list is
    /// never written as null.
    /// </summary>
    void ISerializationCallbackReceiver.OnBeforeSerialize() {
        if (modifiers == null) {
            modifiers = new List<Modifier>();
        }

        foreach (var item in modifiers) {
                item.identifier = CanonicalizeModifier(item.identifier);
            }
    }
}
