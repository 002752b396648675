// Stand-in for UnityEngine.Input (Unity engine): mouse, keys and scroll as set by EngineHost for one frame.
using System.Collections.Generic;

namespace UnityEngine
{
    public static class Input
    {
        private static readonly HashSet<int> _pendingButtons = new HashSet<int>(), _buttons = new HashSet<int>();
        private static readonly HashSet<KeyCode> _pendingKeys = new HashSet<KeyCode>(), _keys = new HashSet<KeyCode>();
        private static Vector2 _pendingScroll, _scroll;

        /// <summary>Pixels from the bottom-left corner, z = 0; kept until set again.</summary>
        public static Vector3 mousePosition { get; internal set; }
        public static Vector2 mouseScrollDelta => _scroll;

        // A click or key press is down and held within its one frame.
        public static bool GetMouseButtonDown(int button) => _buttons.Contains(button);
        public static bool GetKeyDown(KeyCode key) => _keys.Contains(key);

        internal static void QueueClick(int button) => _pendingButtons.Add(button);
        internal static void QueueKey(KeyCode key) => _pendingKeys.Add(key);
        internal static void QueueScroll(Vector2 delta) => _pendingScroll += delta;

        internal static void BeginFrame()
        {
            _buttons.UnionWith(_pendingButtons);
            _keys.UnionWith(_pendingKeys);
            _scroll = _pendingScroll;
            _pendingButtons.Clear();
            _pendingKeys.Clear();
            _pendingScroll = Vector2.zero;
        }

        internal static void EndFrame()
        {
            _buttons.Clear();
            _keys.Clear();
            _scroll = Vector2.zero;
        }

        internal static void Reset()
        {
            EndFrame();
            _pendingButtons.Clear();
            _pendingKeys.Clear();
            _pendingScroll = Vector2.zero;
            mousePosition = Vector3.zero;
        }
    }
}
