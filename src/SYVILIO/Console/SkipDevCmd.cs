using System.Collections.Generic;
using SYVILIO.Exploration.Dialogue;
using UnityEngine;

namespace SYVILIO.Console
{
    public class SkipDevCmd : IDevCmd
    {
        public string name
        {
            get
            {
                return "skip";
            }
        }
        public void Execute(List<string> args)
        {
            // Uses the first StoryUi found; without one it only reports an error.
            StoryUi story = Object.FindObjectOfType<StoryUi>();
            if (story == null)
            {
                DevConsole.Instance.OutputError("Story not found!");
                return;
            }

            DevConsole.Instance.Output("Skipping to next scene");
            story.DebugSkip();
        }
    }
}
