using System;
using UnityEngine;

/// <summary>
/// Generic class capable of wrapping it's value with overriden GUI.
/// </summary>
/// <typeparam name="T"></typeparam>
[Serializable]
public class ClassOverride<T> where T : class
{
    [SerializeField]
    private bool m_IsEnabled;

    [SerializeField]
    private T m_Value;

    public ClassOverride()
    {
        m_IsEnabled = false;
        m_Value = default(T);
    }

    public ClassOverride(bool isEnabled, T value)
    {
        m_IsEnabled = isEnabled;
        m_Value = value;
    }

    public T valueOr(T defaultValue)
    {
        if (!m_IsEnabled)
            return defaultValue;
        return m_Value;
    }

    public bool isEnabled
    {
        get => m_IsEnabled;
        set => m_IsEnabled = value;
    }

    // When interacting with user space code, the value semantics is to treat
    // it as a nullable
    public T value
    {
        // Null both when disabled and when enabled holding null.
        get => m_IsEnabled ? m_Value : null;
        // Unlike Override<T>, setting never changes isEnabled, even when assigning null.
        set => m_Value = value;
    }


    /// <summary>
    /// The value is stored but disabled, so value reads null until isEnabled is set.
    /// </summary>
    public static implicit operator ClassOverride<T>(T value)
    {
        return new ClassOverride<T>() { m_IsEnabled = false, m_Value = value };
    }
}
