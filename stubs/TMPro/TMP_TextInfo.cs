// Stand-in for TMPro.TMP_TextInfo (TextMeshPro): what a text's last mesh update found, written from the game's callers.
namespace TMPro
{
    public class TMP_TextInfo
    {
        /// <summary>Characters of the parsed text (rich-text tags excluded, spaces included).</summary>
        public int characterCount;
    }
}
