/*
 * Keeps a serialized list of ScriptableObject references on a component.
 */
using System.Collections.Generic;
using UnityEngine;

public class ReferenceHolder : MonoBehaviour
{
    [SerializeField] private List<ScriptableObject> refs = new List<ScriptableObject>();
}
