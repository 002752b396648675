// Stand-in for UnityEngine.Renderer and SpriteRenderer (Unity engine): materials and property blocks, nothing is drawn.
using System.Collections.Generic;

namespace UnityEngine
{
    public class Renderer : Component
    {
        [SerializeField] private bool m_Enabled = true;
        [SerializeField] private Material m_Material;
        private Dictionary<string, object> _block = new Dictionary<string, object>();

        public bool enabled { get => m_Enabled; set => m_Enabled = value; }
        public Material sharedMaterial { get => m_Material; set => m_Material = value; }

        public void GetPropertyBlock(MaterialPropertyBlock dest)
        {
            dest._properties.Clear();
            foreach (KeyValuePair<string, object> p in _block)
            {
                dest._properties[p.Key] = p.Value;
            }
        }

        public void SetPropertyBlock(MaterialPropertyBlock properties) =>
            _block = properties == null ? new Dictionary<string, object>() : new Dictionary<string, object>(properties._properties);
    }

    public class SpriteRenderer : Renderer
    {
        [SerializeField] private Sprite m_Sprite;
        /// <summary>
        /// Unlike Unity's SpriteRenderer, no color property reads or writes this field, so only
        /// serialized data sets it.
        /// </summary>
        [SerializeField] private Color m_Color = Color.white;

        public Sprite sprite { get => m_Sprite; set => m_Sprite = value; }
    }
}
