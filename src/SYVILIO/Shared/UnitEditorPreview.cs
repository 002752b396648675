/*
 * Declares no members; the attribute makes its Unity callbacks run in edit mode too.
 */
using UnityEngine;

namespace SYVILIO.Shared
{
    [ExecuteInEditMode]
	public class UnitEditorPreview : MonoBehaviour
	{
	}
}
