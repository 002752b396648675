using System;
using System.Collections.Generic;
using System.Linq;
using TMPro;
using UnityEngine;

namespace SYVILIO.Console
{
    /// <summary>
    /// Runs typed lines: the first word picks a command by name and the other words are its
    /// arguments. Replies are appended to the output text.
    /// </summary>
    public class DevConsole : MonoBehaviour
    {
        public static DevConsole Instance { get; private set; }

        public TMP_InputField input;
        public TextMeshProUGUI output;

        readonly Dictionary<string, IDevCmd> _commands = new Dictionary<string, IDevCmd>(StringComparer.OrdinalIgnoreCase);

        void Awake()
        {
            // Runs while the console is still shown, before DevConsoleOpener hides it in Start.
            Instance = this;
            Register(new SkipDevCmd());
            Register(new WinDevCmd());
            input.onSubmit.AddListener(Run);
        }

        void Register(IDevCmd command)
        {
            _commands[command.name] = command;
        }

        void Run(string line)
        {
            input.text = string.Empty;
            Output("> " + line);

            List<string> words = line.Split(' ', StringSplitOptions.RemoveEmptyEntries).ToList();
            if (words.Count == 0)
            {
                OutputError("No command given");
                return;
            }

            if (!_commands.TryGetValue(words[0], out IDevCmd command))
            {
                OutputError($"Unknown command: {words[0]}");
                return;
            }

            words.RemoveAt(0);
            command.Execute(words);
        }

        public void Output(string text)
        {
            output.text += text + "\n";
        }

        public void OutputError(string text)
        {
            output.text += "Error: " + text + "\n";
        }

        void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }
    }
}
