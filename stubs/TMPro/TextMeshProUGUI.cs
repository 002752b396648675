// Stand-in for TMPro.TextMeshProUGUI (TextMeshPro): the UI text component, written from the game's callers.
namespace TMPro
{
    public class TextMeshProUGUI : TMP_Text
    {
    }
}
