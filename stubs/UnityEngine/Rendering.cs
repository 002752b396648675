// Stand-in for UnityEngine's rendering assets (Unity engine): Shader, Material, MaterialPropertyBlock, textures, Sprite, TextAsset.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public sealed class Shader : Object
    {
        private static readonly Dictionary<string, Shader> _byName = new Dictionary<string, Shader>();
        private static readonly Dictionary<string, float> _globalFloats = new Dictionary<string, float>();

        /// <summary>Every named shader exists here; the same name gives the same Shader.</summary>
        public static Shader Find(string name)
        {
            // Unity returns null for a shader name it cannot find, but this stub makes a new
            // Shader for any name, so Find never gives null.
            if (!_byName.TryGetValue(name, out Shader shader) || shader == null)
            {
                shader = new Shader { name = name };
                _byName[name] = shader;
            }
            return shader;
        }

        public static void SetGlobalFloat(string name, float value) => _globalFloats[name] = value;

        internal static void Reset() => _globalFloats.Clear();
    }

    /// <summary>Named float/colour properties.</summary>
    public class Material : Object
    {
        /// <summary>
        /// Unity's Material has SetFloat, GetFloat, SetColor and similar accessors; this stub has
        /// none, so properties only arrive by copying from another material.
        /// </summary>
        internal Dictionary<string, object> _properties = new Dictionary<string, object>();

        public Material(Shader shader)
        {
            this.shader = shader;
            name = shader != null ? shader.name : string.Empty;
        }

        public Material(Material source)
        {
            shader = source.shader;
            name = source.name;
            _properties = new Dictionary<string, object>(source._properties);
        }

        public Shader shader { get; set; }

        /// <summary>Shader property lists are not modelled: every property of mat is copied.</summary>
        public void CopyMatchingPropertiesFromMaterial(Material mat)
        {
            foreach (KeyValuePair<string, object> p in mat._properties)
            {
                _properties[p.Key] = p.Value;
            }
        }
    }

    public sealed class MaterialPropertyBlock
    {
        internal Dictionary<string, object> _properties = new Dictionary<string, object>();

        public void SetFloat(string name, float value) => _properties[name] = value;
        public void SetColor(string name, Color value) => _properties[name] = value;
    }

    public class Texture : Object
    {
        public virtual int width { get; set; }
        public virtual int height { get; set; }
    }

    public enum RenderTextureFormat
    {
        ARGB32 = 0,
        Depth = 1,
        ARGBHalf = 2,
        Default = 7,
        ARGBFloat = 11
    }

    public class RenderTexture : Texture
    {
        public RenderTexture(int width, int height, int depth, RenderTextureFormat format = RenderTextureFormat.Default)
        {
            this.width = width;
            this.height = height;
            this.depth = depth;
            this.format = format;
        }

        public int depth { get; set; }
        public RenderTextureFormat format { get; set; }
    }

    public sealed class Sprite : Object
    {
    }

    public class TextAsset : Object
    {
        private readonly string _text;

        public TextAsset() : this(string.Empty)
        {
        }

        public TextAsset(string text)
        {
            _text = text ?? string.Empty;
        }

        public string text => _text;
        public override string ToString() => _text;
    }
}
