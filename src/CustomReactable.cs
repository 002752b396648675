/*
 * Wraps a value of type T and raises OnValueChanged when it is set to something the supplied
 * comparer reports as different. Equality operators, Equals, GetHashCode and ToString defer to the
 * wrapped value, and an implicit conversion lets the wrapper be used as a T.
 */
using System;
using UnityEngine;
using UnityEngine.Events;

public class CustomReactable<T> : ReadOnlyReactable<T> {
    private T _value;
    private Func<T, T, bool> comparer;
    public T value {
        get => _value;
        set {
            // The comparer gets the old value, then the new one; false means they differ, so the
            // value is stored and listeners run. With (a, b) => a == b, setting 3 over 3 does
            // nothing.
            if (comparer?.Invoke(_value, value) == false) {
                _value = value;
                OnValueChanged?.Invoke();
            }
        }
    }

    public UnityAction OnValueChanged { get; set; }

    public CustomReactable(T value, Func<T, T, bool> comparer) {
        this.comparer = comparer;

        OnValueChanged = null;
        // Assigning the field directly means construction never fires OnValueChanged.
        this._value = value;
    }

    public static implicit operator T(CustomReactable<T> reactable) {
        return reactable._value;
    }

    public override bool Equals(System.Object obj) {

        if (obj is Reactable<T> binding) {
            return _value.Equals(binding._value);
        }

        return _value.Equals(obj);
    }

    public override int GetHashCode() {
        return _value.GetHashCode();
    }

    public static bool operator ==(CustomReactable<T> a, CustomReactable<T> b) {
        // If both are null, or both are same instance, return true.
        if (System.Object.ReferenceEquals(a, b)) {
            return true;
        }

        // If one is null, but not both, return false.
        if (((object)a == null) || ((object)b == null)) {
            if (((object)a == null) && ((object)b == null)) {
                return true;
            }
            // Comparing exactly one null operand throws instead of returning false, so != against
            // null throws too.
            throw new System.NullReferenceException($"Comparing non-null {typeof(CustomReactable<T>)} to null");
        }

        // Return true if the fields match:
        return a._value.Equals(b._value);
    }

    public static bool operator !=(CustomReactable<T> a, CustomReactable<T> b) =>
        !(a == b);

    public static bool operator ==(CustomReactable<T> a, T b) {
        return a._value.Equals(b);
    }

    public static bool operator !=(CustomReactable<T> a, T b) =>
        !(a == b);

    public static bool operator ==(T b, CustomReactable<T> a) {
        return a._value.Equals(b);
    }

    public static bool operator !=(T b, CustomReactable<T> a) =>
        !(a == b);

    public override string ToString() {
        return _value.ToString();
    }
}
