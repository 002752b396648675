// Stand-in for UnityEngine.Component and Behaviour (Unity engine): the parts of a GameObject, written from the game's callers.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public class Component : Object
    {
        internal GameObject _gameObject;
        // Lifecycle state kept by the engine loop.
        internal bool _awoken;
        internal bool _enabledCalled;
        internal bool _started;

        public GameObject gameObject => _gameObject;
        public Transform transform => _gameObject?.transform;

        internal virtual bool IsEnabledFlag => true;

        public T GetComponent<T>() => _gameObject.GetComponent<T>();
        public Component GetComponent(Type type) => _gameObject.GetComponent(type);
        public T[] GetComponents<T>() => _gameObject.GetComponents<T>();
        public T GetComponentInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentInChildren<T>(includeInactive);
        public T[] GetComponentsInChildren<T>(bool includeInactive = false) => _gameObject.GetComponentsInChildren<T>(includeInactive);
        public void GetComponentsInChildren<T>(List<T> results) => _gameObject.GetComponentsInChildren(results);
        public void GetComponentsInChildren<T>(bool includeInactive, List<T> result) =>
            _gameObject.GetComponentsInChildren(includeInactive, result);
        public T GetComponentInParent<T>(bool includeInactive = false) => _gameObject.GetComponentInParent<T>(includeInactive);
        public T[] GetComponentsInParent<T>(bool includeInactive = false) => _gameObject.GetComponentsInParent<T>(includeInactive);
    }

    public class Behaviour : Component
    {
        [SerializeField] private bool m_Enabled = true;

        /// <summary>A disabled behaviour gets no Update; changes send OnEnable/OnDisable while its object is active.</summary>
        public bool enabled
        {
            get => m_Enabled;
            set
            {
                if (m_Enabled == value)
                {
                    return;
                }
                m_Enabled = value;
                if (_gameObject == null || !_awoken)
                {
                    return;
                }
                if (!value && _enabledCalled)
                {
                    _enabledCalled = false;
                    Messages.Send(this, "OnDisable");
                }
                else if (value)
                {
                    _gameObject.SyncComponent(this);
                }
            }
        }

        public bool isActiveAndEnabled => m_Enabled && _enabledCalled;

        internal override bool IsEnabledFlag => m_Enabled;
    }
}
