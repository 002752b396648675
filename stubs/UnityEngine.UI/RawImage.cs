// Stand-in for UnityEngine.UI.RawImage (Unity UI): shows a texture; only the texture reference is kept, written from the game's callers.
namespace UnityEngine.UI
{
    public class RawImage : MaskableGraphic
    {
        [SerializeField]
        private Texture _texture;

        public Texture texture
        {
            get { return _texture; }
            set { _texture = value; }
        }
    }
}
