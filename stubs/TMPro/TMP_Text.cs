// Stand-in for TMPro.TMP_Text (TextMeshPro): the text of a TextMeshPro component and its parsed character count, written from the game's callers.
using System.Text;
using UnityEngine;
using UnityEngine.UI;

namespace TMPro
{
    /// <summary>
    /// Holds the text. textInfo describes the text as of the last mesh update: ForceMeshUpdate
    /// updates it at once, otherwise it catches up at the end of the frame (LateUpdate), as
    /// TextMeshPro rebuilds before rendering. Rich-text tags such as &lt;size=75%&gt; are not
    /// characters.
    /// </summary>
    public abstract class TMP_Text : MaskableGraphic
    {
        [SerializeField]
        private string _text = string.Empty;

        private readonly TMP_TextInfo _textInfo = new TMP_TextInfo();
        private bool _dirty = true;

        public string text
        {
            get { return _text; }
            set
            {
                if (_text == value)
                {
                    return;
                }

                _text = value;
                _dirty = true;
            }
        }

        public TMP_TextInfo textInfo
        {
            get { return _textInfo; }
        }

        public void ForceMeshUpdate(bool ignoreActiveState = false, bool forceTextReparsing = false)
        {
            Parse();
        }

        private void LateUpdate()
        {
            if (_dirty)
            {
                Parse();
            }
        }

        private void Parse()
        {
            _textInfo.characterCount = CountVisibleCharacters(_text);
            _dirty = false;
        }

        /// <summary>
        /// Characters left after removing rich-text tags (a '&lt;' up to the next '&gt;' with no
        /// '&lt;' or line break inside); &lt;br&gt; counts as a line break. Spaces and line breaks
        /// count; a surrogate pair counts once.
        /// </summary>
        private static int CountVisibleCharacters(string source)
        {
            if (string.IsNullOrEmpty(source))
            {
                return 0;
            }

            StringBuilder visible = new StringBuilder(source.Length);
            int i = 0;
            while (i < source.Length)
            {
                char c = source[i];
                if (c == '<')
                {
                    int close = TagEnd(source, i);
                    if (close > i + 1)
                    {
                        string tag = source.Substring(i + 1, close - i - 1).Trim().ToLowerInvariant();
                        if (tag == "br" || tag == "br/")
                        {
                            visible.Append('\n');
                        }

                        i = close + 1;
                        continue;
                    }
                }

                visible.Append(c);
                i++;
            }

            int count = 0;
            for (int k = 0; k < visible.Length; k++)
            {
                if (char.IsHighSurrogate(visible[k]) && k + 1 < visible.Length && char.IsLowSurrogate(visible[k + 1]))
                {
                    k++;
                }

                count++;
            }

            return count;
        }

        private static int TagEnd(string source, int open)
        {
            for (int j = open + 1; j < source.Length; j++)
            {
                char c = source[j];
                if (c == '>')
                {
                    return j;
                }

                if (c == '<' || c == '\n')
                {
                    return -1;
                }
            }

            return -1;
        }
    }
}
