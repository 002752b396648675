using System.Collections.Generic;
using UnityEngine;

/// <summary>
/// Sets a colour property on its renderers through a property block, so the shared materials are
/// left unchanged.
/// </summary>
public class ModifyShaderProperty : MonoBehaviour
{
    [SerializeField] private string colorProperty = "_Color";
    [SerializeField] private List<Renderer> renderers;

    private void Awake()
    {
        // The renderers default to those on this object and its children.
        this.Autofill(ref renderers, true, AutofillMode.LookInChildren);
    }

    public void SetColor(Color color)
    {
        MaterialPropertyBlock block = MaterialPropertyBlockUtil.Instance;
        foreach (Renderer r in renderers)
        {
            r.GetPropertyBlock(block);
            block.SetColor(colorProperty, color);
            r.SetPropertyBlock(block);
        }
    }
}
