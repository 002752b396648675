// Stand-in for I2.Loc.LocalizationManager (I2 Localization asset): term lookup in the one shipped language, written from the game's callers.
using System.Collections.Generic;
using System.IO;
using System.Text.Json;
using UnityEngine;

namespace I2.Loc
{
    /// <summary>
    /// Terms come from &lt;EngineHost.ResourcesRoot&gt;/I2Terms.json, a flat JSON object
    /// term -&gt; text, read on first use (again when ResourcesRoot changes).
    /// </summary>
    public static class LocalizationManager
    {
        private const string TermsFileName = "I2Terms.json";

        private static Dictionary<string, string> _terms;
        private static string _termsPath;

        /// <summary>The text of the term, or null when the term is unknown.</summary>
        public static string GetTermTranslation(string Term)
        {
            if (Term == null)
            {
                return null;
            }

            return Terms().TryGetValue(Term, out string text) ? text : null;
        }

        private static Dictionary<string, string> Terms()
        {
            string path = Path.Combine(EngineHost.ResourcesRoot, TermsFileName);
            if (_terms != null && _termsPath == path)
            {
                return _terms;
            }

            _termsPath = path;
            _terms = new Dictionary<string, string>();
            if (!File.Exists(path))
            {
                Debug.LogWarning($"I2 Localization: no terms file at {path}");
                return _terms;
            }

            _terms = JsonSerializer.Deserialize<Dictionary<string, string>>(File.ReadAllText(path)) ?? _terms;
            return _terms;
        }
    }
}
