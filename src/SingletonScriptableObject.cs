/*
 * Gives each ScriptableObject subtype T a lazily loaded shared instance. The first Instance read
 * loads an asset from Resources named after the type, or after its SingletonScriptableObjectName
 * attribute, then calls OnInitialize on that load. A failed load logs an error and returns null,
 * and the next read tries again.
 */
using UnityEngine;
using Sirenix.Utilities;

public abstract class SingletonScriptableObject<T> : ScriptableObject where T : ScriptableObject
{
    private static T _instance = null;
    public static T Instance
    {
        get
        {
            if (_instance == null)
            {
                var type = typeof(T);
                string name = type.Name;
                var attribute = type.GetAttribute<SingletonScriptableObjectName>();
                if (attribute != null)
                {
                    name = attribute.overrideName;
                }
                _instance = Resources.Load<T>(name);

                if (_instance == null)
                {
                    Debug.LogError($"Could not find singleton ScriptableObject of type {typeof(T)} with name {name}!");
                }
                else
                {
                    (_instance as SingletonScriptableObject<T>).OnInitialize();
                }
            }
            return _instance;
        }
    }

    protected virtual void OnInitialize()
    {
    }
}
