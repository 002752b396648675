/*
 * Runs in edit mode and only holds a RawImage reference.
 */
using UnityEngine;
using UnityEngine.UI;

namespace SYVILIO.Exploration.Dialogue
{
    [ExecuteInEditMode]
    public class DialogueStageUIEditor : MonoBehaviour
    {
        public RawImage image;

    }
}
