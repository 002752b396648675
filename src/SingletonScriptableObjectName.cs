/*
 * Attribute naming the Resources asset that a singleton ScriptableObject type loads instead of its
 * type name.
 */
using UnityEngine;
using System;

public class SingletonScriptableObjectName : Attribute
{
    public string overrideName;

    public SingletonScriptableObjectName(string overrideName)
    {
        this.overrideName = overrideName;
    }
}
