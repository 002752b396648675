using System;
using System.Collections.Generic;
using System.Diagnostics;
using Sirenix.OdinInspector;

/// <summary>
/// Conditional("UNITY_EDITOR") removes uses of this attribute from non-editor builds.
/// </summary>
[AttributeUsage(AttributeTargets.All, AllowMultiple = false, Inherited = true)]
[Conditional("UNITY_EDITOR")]
public abstract class StaticValueDropdownAttribute : Attribute
{
    /// <summary>
    /// The number of value items that should be displayed before the search toolbar should be enabled. Default is 10.
    /// </summary>
    public int NumberOfItemsBeforeEnablingSearch;

    /// <summary>
    /// Determines whether or not to allow the list to contain duplicate items if this value dropdown list attribute is used on a list/array. Default is false.
    /// </summary>
    public bool IsUniqueList;

    /// <summary>
    /// Determines whether or not the dropdown should be shown for list items if this value dropdown list attribute is used on a list/array. Default is true.
    /// </summary>
    public bool DrawDropdownForListElements;

    /// <summary>
    /// Determines whether or not the list's '+ button' behaviour should be disabled (showing the dropdown menu instead) if this value dropdown list attribute is used on a list/array. Default is false.
    /// </summary>
    public bool DisableListAddButtonBehaviour;

    /// <summary>
    /// This option will exclude existing values in the list among the selectable values. Only relevant when used with lists. Default is false.
    /// </summary>
    public bool ExcludeExistingValuesInList;

    /// <summary>
    /// Determines whether or not all menu items should be expanded from the start.
    /// </summary>
    public bool ExpandAllMenuItems;

    /// <summary>
    /// <para>Causes the drawer to append the next drawer in the chain rather than override it.</para>
    /// </summary>
    public bool AppendNextDrawer;

    /// <summary>
    /// <para>Disables the GUI, but only when the drawer is appended with AppendNextDrawer . This is useful if you just want to disable other drawers instead of overriding them. This attribute can be added to a property to disable the GUI for that property.</para>
    /// </summary>
    public bool DisableGUIInAppendedDrawer;

    /// <summary>
    /// Determines whether the item you are selecting should be applied with double click. Default is false.
    /// </summary>
    public bool DoubleClickToConfirm;

    /// <summary>
    /// Whether or not to show the search toolbar as flat tree view or collapsible foldout tree view. Default is false.
    /// </summary>
    public bool FlattenTreeView;

    /// <summary>
    /// The width of the dropdown. Default is 0.0 which means the width of the property that the dropdown belongs to.
    /// </summary>
    public int DropdownWidth;

    /// <summary>
    /// The height of the dropdown. Default is 0.0 which means the height will be calculated automatically and adapt to its content.
    /// </summary>
    public int DropdownHeight;

    /// <summary>
    /// The title that the dropdown will display when you click the property in the editor.
    /// </summary>
    public string DropdownTitle;

    /// <summary>
    /// Alphabetically sorts dropdown items. Default is false.
    /// </summary>
    public bool SortDropdownItems;

    /// <summary>
    /// Whether or not to show or hide the child properties of this member. Default is false.
    /// </summary>
    public bool HideChildProperties;

    /// <summary>
    /// Subclasses supply the selectable items. GetItems takes no arguments, so the list can't
    /// depend on the object being inspected.
    /// </summary>
    public abstract IEnumerable<IValueDropdownItem> GetItems();

    /// <summary>
    /// Only these two fields differ from C# defaults. Every other option starts false, 0 or null.
    /// </summary>
    public StaticValueDropdownAttribute()
    {
        NumberOfItemsBeforeEnablingSearch = 10;
        DrawDropdownForListElements = true;
    }
}
