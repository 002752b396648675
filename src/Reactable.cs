using System.Collections.Generic;
using UnityEngine.Events;

/// <summary>
/// Read side of a reactable value: the value and a callback raised when it changes.
/// </summary>
public interface ReadOnlyReactable<T>
{
    T value { get; }
    UnityAction OnValueChanged { get; set; }
}

/// <summary>
/// A value that notifies OnValueChanged when a different value is stored. Storing an equal value
/// does nothing.
/// </summary>
public class Reactable<T> : ReadOnlyReactable<T>
{
    public T _value;

    public UnityAction OnValueChanged { get; set; }

    public Reactable(T value)
    {
        // The initial value is stored without notifying anyone.
        _value = value;
    }

    public T value
    {
        get => _value;
        set
        {
            if (EqualityComparer<T>.Default.Equals(_value, value)) return;
            _value = value;
            OnValueChanged?.Invoke();
        }
    }

    public override string ToString()
    {
        return _value == null ? "null" : _value.ToString();
    }
}
