// The `show` command: the UI a player would see (active objects with their texts and state), then the sections the domains add.
using System;
using System.Collections.Generic;
using System.Globalization;
using System.Text;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace Host
{
    public static class Show
    {
        static readonly List<(string title, Func<string> render)> sections = new List<(string, Func<string>)>();

        /// <summary>
        /// Adds a section printed after the UI. render returns its lines, or null/empty when it has nothing to show
        /// (e.g. the combat board outside combat). Register it in a domain's scene registration.
        /// </summary>
        public static void AddSection(string title, Func<string> render)
        {
            sections.Add((title, render));
        }

        public static void Clear()
        {
            sections.Clear();
        }

        public static string Screen()
        {
            var sb = new StringBuilder();
            var scenes = new List<string>();
            foreach (GameObject root in EngineHost.LoadedRoots())
            {
                if (!scenes.Contains(root.scene.name))
                {
                    scenes.Add(root.scene.name);
                }
            }

            sb.AppendLine($"== screen at {Time.time.ToString("0.00", CultureInfo.InvariantCulture)} s, scenes: {string.Join(", ", scenes)} ==");
            foreach (GameObject root in EngineHost.LoadedRoots())
            {
                Append(sb, root, 0);
            }

            foreach ((string title, Func<string> render) in sections)
            {
                string body;
                try
                {
                    body = render();
                }
                catch (Exception e)
                {
                    body = $"error: {e.GetType().Name}: {e.Message}";
                }

                if (!string.IsNullOrEmpty(body))
                {
                    sb.AppendLine($"-- {title} --");
                    sb.AppendLine(body.TrimEnd());
                }
            }

            return sb.ToString().TrimEnd();
        }

        // Writes go and its children when they show something; an object that shows nothing itself is written only
        // as the parent of one that does. Inactive objects, disabled canvases and CanvasGroups at alpha 0 hide all below.
        static bool Append(StringBuilder sb, GameObject go, int depth)
        {
            if (!go.activeSelf)
            {
                return false;
            }

            if (Hides(go))
            {
                return false;
            }

            var below = new StringBuilder();
            bool any = false;
            foreach (Transform child in go.transform)
            {
                any |= Append(below, child.gameObject, depth + 1);
            }

            string own = Describe(go);
            if (own.Length == 0 && !any)
            {
                return false;
            }

            sb.Append(' ', depth * 2).Append(go.name).AppendLine(own);
            sb.Append(below);
            return true;
        }

        /// <summary>True when go is active in hierarchy and nothing above it hides it (see Append).</summary>
        public static bool IsVisible(GameObject go)
        {
            if (!go.activeInHierarchy)
            {
                return false;
            }

            for (Transform t = go.transform; t != null; t = t.parent)
            {
                if (Hides(t.gameObject))
                {
                    return false;
                }
            }

            return true;
        }

        static bool Hides(GameObject go)
        {
            CanvasGroup group = go.GetComponent<CanvasGroup>();
            Canvas canvas = go.GetComponent<Canvas>();
            return (group != null && group.enabled && group.alpha <= 0f) || (canvas != null && !canvas.enabled);
        }

        static string Describe(GameObject go)
        {
            var sb = new StringBuilder();
            TMP_Text text = go.GetComponent<TMP_Text>();
            TMP_InputField input = go.GetComponent<TMP_InputField>();
            Button button = go.GetComponent<Button>();
            Slider slider = go.GetComponent<Slider>();
            if (text != null && text.enabled && !string.IsNullOrEmpty(text.text))
            {
                sb.Append(" \"").Append(text.text.Replace("\n", "\\n")).Append('"');
            }

            if (button != null && button.enabled)
            {
                sb.Append(button.IsInteractable() ? " [button]" : " [button, disabled]");
            }

            if (input != null && input.enabled)
            {
                sb.Append(" [input \"").Append(input.text).Append("\"]");
            }

            if (slider != null && slider.enabled)
            {
                sb.Append(" [slider ").Append(slider.value.ToString(CultureInfo.InvariantCulture)).Append('/')
                    .Append(slider.maxValue.ToString(CultureInfo.InvariantCulture)).Append(']');
            }

            return sb.ToString();
        }
    }
}
