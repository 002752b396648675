/*
 * Empty marker attribute; ModifiedFloat tags Modifier identifier fields with it.
 */
using System;

public class ModifierIdentifierAttribute : Attribute { }
