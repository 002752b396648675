using System;
using UnityEngine;

// Specialized overrides, could be modified with a generic
// Cannot use the Type class type as GUI label does not show class type value
[System.Serializable]
public class BoolOverride : Override<bool>
{
    /// <summary>
    /// These only forward to the base constructor; isEnabled decides whether the stored value or
    /// the fallback is used.
    /// </summary>
    public BoolOverride(bool isEnabled, bool value): base(isEnabled, value)
    {}
}

[System.Serializable]
public class IntOverride : Override<int>
{
    public IntOverride(bool isEnabled, int value): base(isEnabled, value)
    {}
}


[System.Serializable]
public class FloatOverride : Override<float>
{
    public FloatOverride(bool isEnabled, float value): base(isEnabled, value)
    {}
}

[System.Serializable]
public class UintOverride : Override<uint>
{
    public UintOverride(bool isEnabled, uint value): base(isEnabled, value)
    {}
}


/// <summary>
/// Built on ClassOverride because string is a reference type and Override&lt;T&gt; needs a struct.
/// </summary>
[System.Serializable]
public class StringOverride : ClassOverride<string>
{
    public StringOverride(bool isEnabled, string value): base(isEnabled, value)
    {}
}
