using System;

namespace SYVILIO.Exploration.Dialogue
{
    /// <summary>
    /// Cursor-based splitter: _index marks the last consumed separator, so each token starts just
    /// after it and comes back trimmed.
    /// </summary>
    public struct TokenParser
    {
        public string text;
        int _index;
        
        public TokenParser(string text)
        {
            this.text = text;
            // Starts at -1 so the first token begins at character 0.
            _index = -1;
        }

        public ReadOnlySpan<char> UntilEnd()
        {
            ReadOnlySpan<char> contents = text.AsSpan(_index + 1, text.Length - _index - 1).Trim();
            _index = text.Length - 1;
            return contents;
        }

        public ReadOnlySpan<char> NextToken(char separator)
        {
            // With no further separator, the rest of the string is returned as the final token.
            int index = text.IndexOf(separator, _index + 1);
            if(index < 0) return UntilEnd();

            ReadOnlySpan<char> contents = text.AsSpan(_index  + 1, index - _index - 1).Trim();
            _index = index;

            return contents;
        }
        
        public bool HasNextToken()
        {
            return _index < text.Length - 1;
        }
    }
}
