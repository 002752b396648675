// Stand-in for UnityEngine.UI.Image (Unity UI): shows a sprite; only the sprite reference is kept, written from the game's callers.
namespace UnityEngine.UI
{
    public class Image : MaskableGraphic
    {
        [SerializeField]
        private Sprite _sprite;

        public Sprite sprite
        {
            get { return _sprite; }
            set { _sprite = value; }
        }
    }
}
