using System;
using System.Collections.Generic;
using Ink.Runtime;
using SYVILIO.Game;
using SYVILIO.Meta;
using TMPro;
using UnityEngine;

namespace SYVILIO.Exploration.Dialogue
{
    /// <summary>
    /// Runs the ink story: shows each line, moves on with a click, offers choices through ChoiceUi
    /// and sends every tag out through OnHandleTag. When the story runs out it hides and raises
    /// OnStoryComplete.
    /// </summary>
    public class StoryUi : MonoBehaviour
    {
        public static StoryUi Instance { get; private set; }

        /// <summary>
        /// The ink source.
        /// </summary>
        public TextAsset story;
        /// <summary>
        /// Shown while a story runs; holds the line text and the choices.
        /// </summary>
        public GameObject panel;
        public TextMeshProUGUI text;
        public List<ChoiceUi> choices;
        public DialogueStageUI stageUi;

        /// <summary>
        /// (name, value) of each tag of a shown line; "actor: Vex" gives ("actor", "Vex").
        /// </summary>
        public event Action<string, string> OnHandleTag;
        public event Action OnStoryComplete;

        public bool IsShown { get; private set; }

        Story _story;
        bool _firstLinePending;

        void Awake()
        {
            Instance = this;
            _story = new Story(story.text);
            panel.SetActive(false);
            HideChoices();
        }

        void Update()
        {
            // The first line waits for an Update, so tag handlers that subscribe in Start (the stage,
            // the backgrounds) see its tags even when the story starts as the master scene loads.
            if (_firstLinePending)
            {
                _firstLinePending = false;
                ContinueStory();
                return;
            }

            // A click first finishes a running actor fade. Otherwise it shows the next line, unless
            // a choice is waiting.
            if (IsShown && Input.GetMouseButtonDown(0))
            {
                if (stageUi.TryInterrupt()) return;
                if (_story.currentChoices.Count > 0) return;
                ContinueStory();
            }
        }

        public void SetPathString(string knotPath)
        {
            _story.ChoosePathString(knotPath);
            IsShown = true;
            panel.SetActive(true);
            _firstLinePending = true;
        }

        /// <summary>
        /// Ends the shown story as if it had run out: the lines up to the end are passed unshown,
        /// each choice with its first option (an input left empty), but their tags still go out, so
        /// a scene tag on the way still switches.
        /// </summary>
        public void DebugSkip()
        {
            if (!IsShown) return;
            while (_story.canContinue || _story.currentChoices.Count > 0)
            {
                if (!_story.canContinue)
                {
                    _story.ChooseChoiceIndex(0);
                    continue;
                }
                _story.Continue();
                foreach (string tag in _story.currentTags)
                {
                    HandleTag(tag);
                }
            }
            EndStory();
        }

        void ContinueStory()
        {
            if (!_story.canContinue)
            {
                EndStory();
                return;
            }

            text.text = _story.Continue().Trim();
            foreach (string tag in _story.currentTags)
            {
                HandleTag(tag);
            }
            ShowChoices();
        }

        void HandleTag(string tag)
        {
            var (name, value) = SplitTag(tag);
            OnHandleTag?.Invoke(name, value);

            // Handle {scene:scene_name}
            if (name.Equals("scene", StringComparison.OrdinalIgnoreCase))
            {
                int buildIndex = SYVILIOSceneUtility.GetBuildIndexBySceneName(value);
                if (buildIndex < 0)
                {
                    Debug.LogError($"Processing scene tag, but no build scene is named {value}!");
                    return;
                }
                GameSessionManager.Instance.BeginLoadScene(buildIndex);
                GameSessionManager.Instance.FinishLoadScene();
            }
        }

        static (string name, string value) SplitTag(string tag)
        {
            var parser = new TokenParser(tag);
            string name = parser.NextToken(':').ToString();
            return (name, parser.UntilEnd().ToString());
        }

        void ShowChoices()
        {
            List<Choice> current = _story.currentChoices;
            for (int i = 0; i < choices.Count; i++)
            {
                choices[i].gameObject.SetActive(i < current.Count);
                if (i >= current.Count) continue;

                // A choice tagged {input:variable} asks for text to store in that ink variable.
                string variable = null;
                foreach (string tag in current[i].tags ?? new List<string>())
                {
                    var (name, value) = SplitTag(tag);
                    if (name.Equals("input", StringComparison.OrdinalIgnoreCase)) variable = value;
                }

                if (variable != null) choices[i].SetAsInput(OnInputConfirm, variable, i);
                else choices[i].SetAsChoice(current[i].text, OnChoice, i);
            }
        }

        void HideChoices()
        {
            foreach (ChoiceUi choice in choices)
            {
                choice.gameObject.SetActive(false);
            }
        }

        void OnChoice(int index)
        {
            HideChoices();
            _story.ChooseChoiceIndex(index);
            ContinueStory();
        }

        void OnInputConfirm(string input, string variableName, int index)
        {
            _story.variablesState[variableName] = input;
            OnChoice(index);
        }

        void EndStory()
        {
            IsShown = false;
            _firstLinePending = false;
            panel.SetActive(false);
            HideChoices();
            stageUi.ClearStage();
            OnStoryComplete?.Invoke();
        }

        void OnDestroy()
        {
            if (Instance == this) Instance = null;
        }
    }
}
