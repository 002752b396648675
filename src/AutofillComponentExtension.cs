using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Where Autofill looks for a component. LookEverywhere tries the object, its children, its
/// parents and then the loaded scenes, in that order.
/// </summary>
public enum AutofillMode
{
    LookOnlyInSelf,
    LookInChildren,
    LookInParents,
    LookEverywhere
}

public static class AutofillComponentExtension
{
    /// <summary>
    /// Fills the field only while it is empty. With autofillInSelf the object itself is tried
    /// first, then the places the mode names.
    /// </summary>
    public static void Autofill<T>(this Component self, ref T field, bool autofillInSelf = false, AutofillMode autofillMode = AutofillMode.LookEverywhere) where T : Component
    {
        if (field != null) return;

        if (autofillInSelf) field = self.GetComponent<T>();
        if (field != null) return;

        switch (autofillMode)
        {
            case AutofillMode.LookOnlyInSelf:
                field = self.GetComponent<T>();
                break;
            case AutofillMode.LookInChildren:
                field = self.GetComponentInChildren<T>(true);
                break;
            case AutofillMode.LookInParents:
                field = self.GetComponentInParent<T>();
                break;
            default:
                field = self.GetComponent<T>();
                if (field == null) field = self.GetComponentInChildren<T>(true);
                if (field == null) field = self.GetComponentInParent<T>();
                if (field == null) field = Object.FindObjectOfType<T>();
                break;
        }
    }

    /// <summary>
    /// Fills the list only while it is null or empty, with every match from the first place that
    /// has any.
    /// </summary>
    public static void Autofill<T>(this Component self, ref List<T> field, bool autofillInSelf = false, AutofillMode autofillMode = AutofillMode.LookEverywhere) where T : Component
    {
        if (field != null && field.Count > 0) return;
        if (field == null) field = new List<T>();

        if (autofillInSelf) field.AddRange(self.GetComponents<T>());
        if (field.Count > 0) return;

        switch (autofillMode)
        {
            case AutofillMode.LookOnlyInSelf:
                field.AddRange(self.GetComponents<T>());
                break;
            case AutofillMode.LookInChildren:
                field.AddRange(self.GetComponentsInChildren<T>(true));
                break;
            case AutofillMode.LookInParents:
                field.AddRange(self.GetComponentsInParent<T>(true));
                break;
            default:
                field.AddRange(self.GetComponentsInChildren<T>(true));
                if (field.Count == 0) field.AddRange(self.GetComponentsInParent<T>(true));
                if (field.Count == 0) field.AddRange(Object.FindObjectsByType<T>(FindObjectsSortMode.None));
                break;
        }
    }
}
