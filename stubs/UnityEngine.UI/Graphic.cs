// Stand-in for UnityEngine.UI.Graphic and MaskableGraphic (Unity UI): base of the drawn UI components, written from the game's callers.
namespace UnityEngine.UI
{
    public abstract class Graphic : MonoBehaviour
    {
        /// <summary>The object's RectTransform (null if the object was made with a plain Transform).</summary>
        public RectTransform rectTransform
        {
            get { return transform as RectTransform; }
        }
    }

    public abstract class MaskableGraphic : Graphic
    {
    }
}
