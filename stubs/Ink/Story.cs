// Stand-in for Ink.Runtime Story, Choice, VariablesState and StoryException (ink runtime): runs a small subset of ink source, written from the game's callers.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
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

    /// <summary>The story's global variables (VAR), read and written by name.</summary>
    public class VariablesState
    {
        internal readonly Dictionary<string, object> values = new Dictionary<string, object>();

        /// <summary>Null for an unknown name; setting one that no VAR declares throws, as in ink.</summary>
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

    /// <summary>
    /// Reads ink SOURCE (not compiled JSON), this subset: knots `=== name ===` and stitches
    /// `= name`; text lines with trailing `#tag`s and an optional `-> target`; `# tag` lines, which
    /// belong to the next line of text; choices `* text`, `* [text]`, `* a [b] c` (shown a b,
    /// output a c), `+` for sticky ones, with `#tag`s and `-> target` on the line and any lines
    /// below them as their body up to the next choice, a gather `- ` or the knot's end; diverts
    /// `-> knot`, `-> knot.stitch`, `-> END`/`-> DONE`; `VAR`/`CONST name = value`; `{name}` in
    /// text; `~ name = a + b - c` (`+=`, `-=`, `temp` too); `//` and `/* */` comments. Reaching the
    /// end of a knot ends the story. Anything else is not understood: a `{` other than `{name}`
    /// makes the constructor throw.
    /// </summary>
    public class Story
    {
        private enum Op
        {
            Text,
            Tag,
            Divert,
            Jump,
            Assign,
            Choices,
            End,
        }

        private sealed class ChoiceDef
        {
            public int id;
            public string display;
            public List<string> tags;
            public bool sticky;
            public int body;
        }

        private sealed class Instr
        {
            public Op op;
            public string text;
            public List<string> tags;
            public string target;
            public string scope;
            public int jump;
            public List<ChoiceDef> choices;
            public string variable;
            public string expression;
            public int line;
        }

        private const int StepLimit = 100000;
        private static readonly Regex DivertPattern = new Regex(@"->\s*([A-Za-z_][A-Za-z0-9_]*(?:\.[A-Za-z_][A-Za-z0-9_]*)?)");
        private static readonly Regex InterpolationPattern = new Regex(@"\{([^{}]*)\}");
        private static readonly Regex IdentifierPattern = new Regex(@"^[A-Za-z_][A-Za-z0-9_]*$");

        private readonly List<Instr> _instrs = new List<Instr>();
        private readonly Dictionary<string, int> _knots = new Dictionary<string, int>();
        private readonly HashSet<int> _chosen = new HashSet<int>();
        private readonly VariablesState _variables = new VariablesState();
        private int _pointer;
        private List<string> _currentTags = new List<string>();
        private List<Choice> _currentChoices = new List<Choice>();
        private List<ChoiceDef> _offered = new List<ChoiceDef>();

        // Parser state.
        private string _knot;
        private int _sectionStart;
        private Instr _block;
        private readonly List<Instr> _blockJumps = new List<Instr>();
        private int _lineNumber;

        public Story(string inkSource)
        {
            Parse(inkSource ?? string.Empty);
            _pointer = 0;
            Settle();
        }

        public VariablesState variablesState
        {
            get { return _variables; }
        }

        /// <summary>True while a line of text (or tags) comes before the next choices or the end.</summary>
        public bool canContinue
        {
            get { return HasOutputAhead(); }
        }

        /// <summary>Tags of the line returned by the last Continue.</summary>
        public List<string> currentTags
        {
            get { return _currentTags; }
        }

        /// <summary>The choices offered once the story has run up to them.</summary>
        public List<Choice> currentChoices
        {
            get { return _currentChoices; }
        }

        /// <summary>Runs to the next line of text and returns it with "\n".</summary>
        public string Continue()
        {
            if (!HasOutputAhead())
            {
                throw new StoryException("Can't continue - should check canContinue before calling Continue");
            }

            List<string> tags = new List<string>();
            string text = null;
            for (int steps = 0; text == null; steps++)
            {
                CheckSteps(steps);
                Instr instr = _instrs[_pointer];
                switch (instr.op)
                {
                    case Op.Text:
                        text = Interpolate(instr.text);
                        tags.AddRange(instr.tags);
                        _pointer++;
                        break;
                    case Op.Tag:
                        tags.Add(instr.text);
                        _pointer++;
                        break;
                    case Op.Choices:
                        if (Available(instr).Count == 0)
                        {
                            _pointer = instr.jump;
                        }
                        else
                        {
                            // Tags standing just before the choices make an empty line of their own.
                            text = string.Empty;
                        }

                        break;
                    case Op.End:
                        text = string.Empty;
                        break;
                    default:
                        Step(instr);
                        break;
                }
            }

            _currentTags = tags;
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
            if (!choice.sticky)
            {
                _chosen.Add(choice.id);
            }

            _pointer = choice.body;
            Settle();
        }

        /// <summary>Jumps to a knot ("name") or stitch ("knot.stitch").</summary>
        public void ChoosePathString(string path)
        {
            if (path == null || !_knots.TryGetValue(path, out int start))
            {
                throw new StoryException($"Content at path not found: {path}");
            }

            _pointer = start;
            Settle();
        }

        // ---- running ----

        private bool HasOutputAhead()
        {
            int pointer = _pointer;
            for (int steps = 0; ; steps++)
            {
                CheckSteps(steps);
                Instr instr = _instrs[pointer];
                switch (instr.op)
                {
                    case Op.Text:
                    case Op.Tag:
                        return true;
                    case Op.Assign:
                        pointer++;
                        break;
                    case Op.Jump:
                        pointer = instr.jump;
                        break;
                    case Op.Divert:
                        pointer = Resolve(instr);
                        break;
                    case Op.Choices:
                        if (Available(instr).Count > 0)
                        {
                            return false;
                        }

                        pointer = instr.jump;
                        break;
                    default:
                        return false;
                }
            }
        }

        /// <summary>
        /// When no more text comes before the choices or the end, runs the assignments and diverts
        /// up to them and offers the choices, as ink does on reaching a choice point.
        /// </summary>
        private void Settle()
        {
            _offered = new List<ChoiceDef>();
            _currentChoices = new List<Choice>();
            if (HasOutputAhead())
            {
                return;
            }

            for (int steps = 0; ; steps++)
            {
                CheckSteps(steps);
                Instr instr = _instrs[_pointer];
                if (instr.op == Op.End)
                {
                    return;
                }

                if (instr.op == Op.Choices)
                {
                    _offered = Available(instr);
                    if (_offered.Count == 0)
                    {
                        _pointer = instr.jump;
                        continue;
                    }

                    for (int i = 0; i < _offered.Count; i++)
                    {
                        _currentChoices.Add(new Choice { text = Interpolate(_offered[i].display), index = i, tags = new List<string>(_offered[i].tags) });
                    }

                    return;
                }

                Step(instr);
            }
        }

        private void Step(Instr instr)
        {
            switch (instr.op)
            {
                case Op.Assign:
                    _variables.values[instr.variable] = Evaluate(instr.expression, instr.line);
                    _pointer++;
                    break;
                case Op.Jump:
                    _pointer = instr.jump;
                    break;
                case Op.Divert:
                    _pointer = Resolve(instr);
                    break;
                default:
                    _pointer++;
                    break;
            }
        }

        private List<ChoiceDef> Available(Instr block)
        {
            List<ChoiceDef> available = new List<ChoiceDef>();
            foreach (ChoiceDef choice in block.choices)
            {
                if (choice.sticky || !_chosen.Contains(choice.id))
                {
                    available.Add(choice);
                }
            }

            return available;
        }

        private int Resolve(Instr divert)
        {
            if (divert.scope != null && _knots.TryGetValue(divert.scope + "." + divert.target, out int stitch))
            {
                return stitch;
            }

            if (_knots.TryGetValue(divert.target, out int knot))
            {
                return knot;
            }

            throw new StoryException($"line {divert.line}: divert target not found: -> {divert.target}");
        }

        private static void CheckSteps(int steps)
        {
            if (steps > StepLimit)
            {
                throw new StoryException("the story loops through diverts without any text");
            }
        }

        private string Interpolate(string text)
        {
            return InterpolationPattern.Replace(text, match => Format(_variables[match.Groups[1].Value.Trim()]));
        }

        private static string Format(object value)
        {
            switch (value)
            {
                case null:
                    return string.Empty;
                case bool flag:
                    return flag ? "true" : "false";
                case IFormattable formattable:
                    return formattable.ToString(null, CultureInfo.InvariantCulture);
                default:
                    return value.ToString();
            }
        }

        /// <summary>Operands (numbers, "strings", true/false, variables) joined by + and -.</summary>
        private object Evaluate(string expression, int line)
        {
            object result = null;
            char op = '+';
            int start = 0;
            bool inString = false;
            for (int i = 0; i <= expression.Length; i++)
            {
                bool atEnd = i == expression.Length;
                if (!atEnd && expression[i] == '"')
                {
                    inString = !inString;
                    continue;
                }

                if (!atEnd && (inString || (expression[i] != '+' && expression[i] != '-') || expression.Substring(start, i - start).Trim().Length == 0))
                {
                    continue;
                }

                object operand = Operand(expression.Substring(start, i - start).Trim(), line);
                result = result == null ? operand : Combine(result, op, operand, line);
                if (!atEnd)
                {
                    op = expression[i];
                    start = i + 1;
                }
            }

            return result;
        }

        private object Operand(string token, int line)
        {
            if (token.Length >= 2 && token[0] == '"' && token[token.Length - 1] == '"')
            {
                return token.Substring(1, token.Length - 2);
            }

            if (token == "true" || token == "false")
            {
                return token == "true";
            }

            if (int.TryParse(token, NumberStyles.Integer, CultureInfo.InvariantCulture, out int integer))
            {
                return integer;
            }

            if (float.TryParse(token, NumberStyles.Float, CultureInfo.InvariantCulture, out float number))
            {
                return number;
            }

            if (IdentifierPattern.IsMatch(token) && _variables.values.TryGetValue(token, out object value))
            {
                return value;
            }

            throw new StoryException($"line {line}: cannot evaluate '{token}'");
        }

        private static object Combine(object a, char op, object b, int line)
        {
            if (a is string || b is string)
            {
                if (op == '+')
                {
                    return Format(a) + Format(b);
                }

                throw new StoryException($"line {line}: cannot subtract strings");
            }

            if (a is int x && b is int y)
            {
                return op == '+' ? x + y : x - y;
            }

            float fa = Convert.ToSingle(a, CultureInfo.InvariantCulture);
            float fb = Convert.ToSingle(b, CultureInfo.InvariantCulture);
            return op == '+' ? fa + fb : fa - fb;
        }

        // ---- parsing ----

        private void Parse(string source)
        {
            source = Regex.Replace(source, @"/\*.*?\*/", match => new string('\n', match.Value.Split('\n').Length - 1), RegexOptions.Singleline);
            string[] lines = source.Split('\n');
            _knot = null;
            _sectionStart = 0;
            for (int i = 0; i < lines.Length; i++)
            {
                _lineNumber = i + 1;
                string line = lines[i];
                int comment = line.IndexOf("//", StringComparison.Ordinal);
                if (comment >= 0)
                {
                    line = line.Substring(0, comment);
                }

                ParseLine(line.Trim());
            }

            CloseSection();
            Validate();
        }

        private void ParseLine(string line)
        {
            if (line.Length == 0 || line.StartsWith("INCLUDE ", StringComparison.Ordinal) || line.StartsWith("EXTERNAL ", StringComparison.Ordinal) || line.StartsWith("TODO", StringComparison.Ordinal))
            {
                return;
            }

            if (line.StartsWith("==", StringComparison.Ordinal))
            {
                CloseSection();
                _knot = line.Trim('=', ' ', '\t');
                _knots[_knot] = _instrs.Count;
                _sectionStart = _instrs.Count;
            }
            else if (line[0] == '=')
            {
                // A knot with no content of its own starts at its first stitch.
                if (_instrs.Count > _sectionStart || _block != null)
                {
                    CloseSection();
                }

                string stitch = line.Trim('=', ' ', '\t');
                _knots[_knot == null ? stitch : _knot + "." + stitch] = _instrs.Count;
                _sectionStart = _instrs.Count;
            }
            else if (line.StartsWith("VAR ", StringComparison.Ordinal) || line.StartsWith("CONST ", StringComparison.Ordinal))
            {
                string declaration = line.Substring(line.IndexOf(' ') + 1);
                int equals = declaration.IndexOf('=');
                if (equals < 0)
                {
                    throw Error("a VAR needs a value");
                }

                _variables.values[declaration.Substring(0, equals).Trim()] = Evaluate(declaration.Substring(equals + 1).Trim(), _lineNumber);
            }
            else if (line[0] == '~')
            {
                ParseAssignment(line.Substring(1).Trim());
            }
            else if (line[0] == '*' || line[0] == '+')
            {
                ParseChoice(line);
            }
            else if (line[0] == '-' && !line.StartsWith("->", StringComparison.Ordinal))
            {
                CloseBlock();
                ParseLine(line.TrimStart('-', ' ', '\t'));
            }
            else
            {
                ParseContent(line);
            }
        }

        private void ParseAssignment(string statement)
        {
            if (statement.StartsWith("temp ", StringComparison.Ordinal))
            {
                statement = statement.Substring(5).Trim();
            }

            int equals = statement.IndexOf('=');
            if (equals <= 0)
            {
                throw Error("expected `~ name = value`");
            }

            string variable = statement.Substring(0, equals).Trim();
            string expression = statement.Substring(equals + 1).Trim();
            char last = variable[variable.Length - 1];
            if (last == '+' || last == '-')
            {
                variable = variable.Substring(0, variable.Length - 1).Trim();
                expression = variable + " " + last + " " + expression;
            }

            Emit(new Instr { op = Op.Assign, variable = variable, expression = expression });
        }

        private void ParseChoice(string line)
        {
            int markers = 0;
            while (markers < line.Length && (line[markers] == '*' || line[markers] == '+' || char.IsWhiteSpace(line[markers])))
            {
                markers++;
            }

            bool sticky = line[0] == '+';
            SplitLine(line.Substring(markers), out string text, out List<string> tags, out string divert);
            string display = text;
            string output = text;
            int open = text.IndexOf('[');
            int close = text.IndexOf(']');
            if (open >= 0 && close > open)
            {
                string before = text.Substring(0, open);
                string inside = text.Substring(open + 1, close - open - 1);
                string after = text.Substring(close + 1);
                display = Collapse(before + inside);
                output = Collapse(before + after);
            }

            if (_block == null)
            {
                _block = Emit(new Instr { op = Op.Choices, choices = new List<ChoiceDef>() });
            }
            else
            {
                _blockJumps.Add(Emit(new Instr { op = Op.Jump }));
            }

            _block.choices.Add(new ChoiceDef { id = _instrs.Count, display = display, tags = tags, sticky = sticky, body = _instrs.Count });
            if (output.Length > 0)
            {
                Emit(new Instr { op = Op.Text, text = output, tags = new List<string>() });
            }

            EmitDivert(divert);
        }

        private void ParseContent(string line)
        {
            SplitLine(line, out string text, out List<string> tags, out string divert);
            if (text.Length > 0)
            {
                Emit(new Instr { op = Op.Text, text = text, tags = tags });
            }
            else
            {
                foreach (string tag in tags)
                {
                    Emit(new Instr { op = Op.Tag, text = tag });
                }
            }

            EmitDivert(divert);
        }

        private void SplitLine(string line, out string text, out List<string> tags, out string divert)
        {
            divert = null;
            Match match = DivertPattern.Match(line);
            if (match.Success)
            {
                divert = match.Groups[1].Value;
                line = line.Remove(match.Index, match.Length);
            }
            else if (line.Contains("->"))
            {
                throw Error("a divert needs a target");
            }

            string[] parts = line.Split('#');
            text = Collapse(parts[0]);
            tags = new List<string>();
            for (int i = 1; i < parts.Length; i++)
            {
                string tag = parts[i].Trim();
                if (tag.Length > 0)
                {
                    tags.Add(tag);
                }
            }
        }

        private void EmitDivert(string target)
        {
            if (target == null)
            {
                return;
            }

            if (target == "END" || target == "DONE")
            {
                Emit(new Instr { op = Op.End });
            }
            else
            {
                Emit(new Instr { op = Op.Divert, target = target, scope = _knot });
            }
        }

        private Instr Emit(Instr instr)
        {
            instr.line = _lineNumber;
            _instrs.Add(instr);
            return instr;
        }

        /// <summary>Ends the open choices: every choice body goes on after them.</summary>
        private void CloseBlock()
        {
            if (_block == null)
            {
                return;
            }

            _blockJumps.Add(Emit(new Instr { op = Op.Jump }));
            foreach (Instr jump in _blockJumps)
            {
                jump.jump = _instrs.Count;
            }

            _block.jump = _instrs.Count;
            _block = null;
            _blockJumps.Clear();
        }

        private void CloseSection()
        {
            CloseBlock();
            Emit(new Instr { op = Op.End });
        }

        private void Validate()
        {
            foreach (Instr instr in _instrs)
            {
                if (instr.op == Op.Divert)
                {
                    Resolve(instr);
                }

                List<string> texts = new List<string>();
                if (instr.op == Op.Text)
                {
                    texts.Add(instr.text);
                }

                if (instr.op == Op.Choices)
                {
                    instr.choices.ForEach(choice => texts.Add(choice.display));
                }

                foreach (string text in texts)
                {
                    foreach (Match match in InterpolationPattern.Matches(text))
                    {
                        if (!_variables.values.ContainsKey(match.Groups[1].Value.Trim()))
                        {
                            throw new StoryException($"line {instr.line}: only {{variable}} of a declared VAR is supported, not {match.Value}");
                        }
                    }
                }
            }
        }

        private static string Collapse(string text)
        {
            return Regex.Replace(text, @"\s+", " ").Trim();
        }

        private StoryException Error(string message)
        {
            return new StoryException($"line {_lineNumber}: {message}");
        }
    }
}
