using System;
using UnityEngine;

/// <summary>
/// Generic class capable of wrapping it's value with overriden GUI.
/// </summary>
/// <typeparam name="T"></typeparam>
[Serializable]
public class Override<T> where T : struct
{
    [SerializeField]
    private bool m_IsEnabled;

    [SerializeField]
    private T m_Value;

    public Override()
    {
        m_IsEnabled = false;
        m_Value = default(T);
    }

    public Override(bool isEnabled, T value)
    {
        m_IsEnabled = isEnabled;
        m_Value = value;
    }

    /// <summary>
    /// The stored value is returned only while enabled.
    /// </summary>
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
    public T? value
    {
        get => m_IsEnabled ? m_Value : (T?)null;
        // Assigning null disables but keeps the stored value, so enabling again brings it back.
        set
        {
            if (!value.HasValue)
            {
                m_IsEnabled = false;
                return;
            }
            m_IsEnabled = true;
            m_Value = value.Value;
        }
    }


    /// <summary>
    /// The value is stored but disabled, so value reads null and valueOr returns the fallback until
    /// enabled.
    /// </summary>
    public static implicit operator Override<T>(T value)
    {
        return new Override<T>() { m_IsEnabled = false, m_Value = value };
    }
}
