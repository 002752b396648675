// Stand-in for the ink runtime (Ink.Runtime Story, Choice, VariablesState, StoryException), written from the game's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text.RegularExpressions;

namespace Ink.Runtime
{
    public class StoryException : Exception
    {
        public StoryException(string message)
            : base(message)
        {
        }
    }

    public class Choice
    {
        public string text { get; set; }

        public int index { get; set; }

        public List<string> tags;
    }

    // The story's VAR globals, by name.
    public class VariablesState
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        // Null for an unknown name; setting a name no VAR declares throws, as in ink.
        public object this[string variableName]
        {
            get
            {
                return values.TryGetValue(variableName, out object value) ? value : null;
            }
            set
            {
                if (!values.ContainsKey(variableName))
                {
                    throw new StoryException($"Cannot assign to a variable ({variableName}) that hasn't been declared in the story");
                }

                values[variableName] = value;
            }
        }
    }

    // Reads this subset of ink source, one statement a line:
    //   VAR name = value           "text", a number, true or false
    //   === knot ===
    //   # tag                      applies to the next text line
    //   Text, {name} of a VAR, trailing #tags
    //   * [Choice] #tags -> knot   once-only; a knot's choices come last
    //   -> knot  or  -> END        last in its knot
    // Anything else throws a StoryException naming the line.
    public class Story
    {
        private sealed class Line
        {
            public string text;
            public List<string> tags;
            public int number;
        }

        private sealed class ChoiceDef
        {
            public string text;
            public List<string> tags;
            public string target;
            public int number;
        }

        private sealed class Knot
        {
            public string name;
            public List<Line> lines = new List<Line>();
            public List<ChoiceDef> choices = new List<ChoiceDef>();
            public string divert;
            public int divertNumber;
        }

        private static readonly Regex NamePattern = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");
        private static readonly Regex VariablePattern = new Regex(@"\{([A-Za-z_][A-Za-z0-9_]*)\}");

        private readonly Dictionary<string, Knot> _knots = new Dictionary<string, Knot>();
        private readonly VariablesState _variables = new VariablesState();
        private readonly HashSet<ChoiceDef> _chosen = new HashSet<ChoiceDef>();
        private readonly string[] _source;
        private Knot _knot;
        private int _next;
        private List<string> _currentTags = new List<string>();
        private List<Choice> _currentChoices = new List<Choice>();
        private List<ChoiceDef> _offered = new List<ChoiceDef>();

        /// <summary>
        /// Parses ink source text directly, with the narrow grammar described above; the ink
        /// runtime's Story constructor instead takes the compiled story JSON produced by the ink
        /// compiler.
        /// </summary>
        public Story(string inkSource)
        {
            _source = (inkSource ?? string.Empty).Split('\n');
            _knot = Parse();
            Settle();
        }

        public VariablesState variablesState
        {
            get { return _variables; }
        }

        // True while a line of text comes before the choices or the end.
        public bool canContinue
        {
            get { return _knot != null && _next < _knot.lines.Count; }
        }

        // Tags of the line the last Continue returned.
        public List<string> currentTags
        {
            get { return _currentTags; }
        }

        public List<Choice> currentChoices
        {
            get { return _currentChoices; }
        }

        // Returns the next line of text with "\n".
        public string Continue()
        {
            if (!canContinue)
            {
                throw new StoryException("Can't continue - should check canContinue before calling Continue");
            }

            Line line = _knot.lines[_next++];
            _currentTags = new List<string>(line.tags);
            string text = Interpolate(line.text);
            Settle();
            return text + "\n";
        }

        public void ChooseChoiceIndex(int choiceIdx)
        {
            if (choiceIdx < 0 || choiceIdx >= _offered.Count)
            {
                throw new StoryException($"choice out of range: {choiceIdx} (there are {_offered.Count} choices)");
            }

            ChoiceDef choice = _offered[choiceIdx];
            _chosen.Add(choice);
            Enter(choice.target);
            Settle();
        }

        /// <summary>
        /// Only a knot name is looked up here, as this subset has no stitches; the ink runtime also
        /// accepts paths such as knot.stitch.
        /// </summary>
        public void ChoosePathString(string path)
        {
            if (path == null || !_knots.ContainsKey(path))
            {
                throw new StoryException($"Content at path not found: {path}");
            }

            Enter(path);
            Settle();
        }

        // ---- running ----

        private void Enter(string target)
        {
            _knot = target == "END" ? null : _knots[target];
            _next = 0;
        }

        // Past a knot's last line: follows its divert, or offers its choices not yet taken.
        private void Settle()
        {
            _offered = new List<ChoiceDef>();
            _currentChoices = new List<Choice>();
            for (int hops = 0; _knot != null && _next == _knot.lines.Count && _knot.divert != null; hops++)
            {
                if (hops > _knots.Count)
                {
                    throw new StoryException($"the diverts from knot {_knot.name} loop without any text");
                }

                Enter(_knot.divert);
            }

            if (canContinue || _knot == null)
            {
                return;
            }

            foreach (ChoiceDef choice in _knot.choices)
            {
                if (!_chosen.Contains(choice))
                {
                    _currentChoices.Add(new Choice { text = Interpolate(choice.text), index = _offered.Count, tags = new List<string>(choice.tags) });
                    _offered.Add(choice);
                }
            }
        }

        private string Interpolate(string text)
        {
            return VariablePattern.Replace(text, match => Format(_variables[match.Groups[1].Value]));
        }

        private static string Format(object value)
        {
            if (value is bool flag)
            {
                return flag ? "true" : "false";
            }

            return Convert.ToString(value, CultureInfo.InvariantCulture);
        }

        // ---- parsing ----

        // Reads the knots and VARs; returns the content before the first knot.
        private Knot Parse()
        {
            Knot root = new Knot { name = "(top)" };
            Knot knot = root;
            List<string> tags = new List<string>();
            int tagNumber = 0;
            for (int number = 1; number <= _source.Length; number++)
            {
                string line = _source[number - 1].Trim();
                if (line.Length == 0)
                {
                    continue;
                }

                if (line[0] == '#')
                {
                    tagNumber = tags.Count == 0 ? number : tagNumber;
                    tags.AddRange(Tags(line.Split('#')));
                    continue;
                }

                bool isText = !line.StartsWith("==") && !line.StartsWith("VAR ") && !line.StartsWith("->") && line[0] != '*';
                if (tags.Count > 0 && !isText)
                {
                    throw Error(tagNumber, "a tag line must be followed by a line of text");
                }

                if (line.StartsWith("=="))
                {
                    string name = line.Trim('=', ' ', '\t');
                    if (!NamePattern.IsMatch(name) || _knots.ContainsKey(name))
                    {
                        throw Error(number, "a knot needs a new name: === name ===");
                    }

                    knot = new Knot { name = name };
                    _knots[name] = knot;
                }
                else if (line.StartsWith("VAR "))
                {
                    ParseVar(line.Substring(4), number);
                }
                else if (knot.divert != null)
                {
                    throw Error(number, "nothing may follow the divert that ends a knot");
                }
                else if (line[0] == '*')
                {
                    knot.choices.Add(ParseChoice(line, number));
                }
                else if (knot.choices.Count > 0)
                {
                    throw Error(number, "only more choices may follow a knot's choices");
                }
                else if (line.StartsWith("->"))
                {
                    knot.divert = Target(line.Substring(2), number);
                    knot.divertNumber = number;
                }
                else if (line[0] == '~' || line[0] == '+' || line[0] == '-' || line[0] == '=' || line.StartsWith("//") || line.StartsWith("/*") || line.StartsWith("CONST ") || line.Contains("->"))
                {
                    throw Error(number, "not in the ink subset this stand-in reads");
                }
                else
                {
                    string[] parts = line.Split('#');
                    tags.AddRange(Tags(parts));
                    knot.lines.Add(new Line { text = parts[0].Trim(), tags = tags, number = number });
                    tags = new List<string>();
                }
            }

            if (tags.Count > 0)
            {
                throw Error(tagNumber, "a tag line must be followed by a line of text");
            }

            Validate(root);
            foreach (Knot each in _knots.Values)
            {
                Validate(each);
            }

            return root;
        }

        // `* [text] #tags -> knot`.
        private ChoiceDef ParseChoice(string line, int number)
        {
            int open = line.IndexOf('[');
            int close = line.IndexOf(']');
            int arrow = line.IndexOf("->", StringComparison.Ordinal);
            if (open < 0 || close < open || arrow < close || line.Substring(1, open - 1).Trim().Length > 0)
            {
                throw Error(number, "a choice reads * [text] #tags -> knot");
            }

            string between = line.Substring(close + 1, arrow - close - 1).Trim();
            if (between.Length > 0 && between[0] != '#')
            {
                throw Error(number, "a choice reads * [text] #tags -> knot");
            }

            return new ChoiceDef
            {
                text = line.Substring(open + 1, close - open - 1).Trim(),
                tags = Tags(between.Split('#')),
                target = Target(line.Substring(arrow + 2), number),
                number = number,
            };
        }

        private void ParseVar(string declaration, int number)
        {
            int equals = declaration.IndexOf('=');
            string name = equals < 0 ? string.Empty : declaration.Substring(0, equals).Trim();
            string value = declaration.Substring(equals + 1).Trim();
            if (!NamePattern.IsMatch(name))
            {
                throw Error(number, "a VAR reads VAR name = value");
            }

            if (value.Length >= 2 && value[0] == '"' && value[value.Length - 1] == '"')
            {
                _variables.values[name] = value.Substring(1, value.Length - 2);
            }
            else if (value == "true" || value == "false")
            {
                _variables.values[name] = value == "true";
            }
            else if (int.TryParse(value, NumberStyles.Integer, CultureInfo.InvariantCulture, out int integer))
            {
                _variables.values[name] = integer;
            }
            else if (float.TryParse(value, NumberStyles.Float, CultureInfo.InvariantCulture, out float real))
            {
                _variables.values[name] = real;
            }
            else
            {
                throw Error(number, "a VAR value must be \"text\", a number, true or false");
            }
        }

        // The trimmed, non-empty tags of "text #a #b" split on '#' (the first part is not a tag).
        private static List<string> Tags(string[] parts)
        {
            List<string> tags = new List<string>();
            for (int i = 1; i < parts.Length; i++)
            {
                if (parts[i].Trim().Length > 0)
                {
                    tags.Add(parts[i].Trim());
                }
            }

            return tags;
        }

        private string Target(string target, int number)
        {
            target = target.Trim();
            if (!NamePattern.IsMatch(target))
            {
                throw Error(number, "a divert reads -> knot or -> END");
            }

            return target;
        }

        // Diverts reach a knot or END; {name} in text names a VAR.
        private void Validate(Knot knot)
        {
            CheckTarget(knot.divert, knot.divertNumber);
            foreach (Line line in knot.lines)
            {
                CheckText(line.text, line.number);
            }

            foreach (ChoiceDef choice in knot.choices)
            {
                CheckText(choice.text, choice.number);
                CheckTarget(choice.target, choice.number);
            }
        }

        private void CheckTarget(string target, int number)
        {
            if (target != null && target != "END" && !_knots.ContainsKey(target))
            {
                throw Error(number, $"divert target not found: -> {target}");
            }
        }

        private void CheckText(string text, int number)
        {
            foreach (Match match in VariablePattern.Matches(text))
            {
                if (!_variables.values.ContainsKey(match.Groups[1].Value))
                {
                    throw Error(number, $"{match.Value} names no VAR");
                }
            }

            string rest = VariablePattern.Replace(text, string.Empty);
            if (rest.Contains('{') || rest.Contains('}'))
            {
                throw Error(number, "only {name} of a VAR is supported in text");
            }
        }

        private StoryException Error(int number, string message)
        {
            return new StoryException($"line {number} \"{_source[number - 1].Trim()}\": {message}");
        }
    }
}
