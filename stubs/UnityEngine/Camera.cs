// Stand-in for UnityEngine.Camera (Unity engine): orthographic or perspective projection between screen pixels and the world.
using System;

namespace UnityEngine
{
    public class Camera : Behaviour
    {
        [SerializeField] private bool m_Orthographic;
        [SerializeField] private float m_OrthographicSize = 5f;
        [SerializeField] private float m_FieldOfView = 60f;
        [SerializeField] private float m_NearClipPlane = 0.3f;
        [SerializeField] private float m_FarClipPlane = 1000f;
        [SerializeField] private float m_Depth;
        [SerializeField] private RenderTexture m_TargetTexture;

        /// <summary>The first enabled camera, on an active object tagged "MainCamera", in the loaded scenes.</summary>
        public static Camera main
        {
            get
            {
                foreach (GameObject go in EngineHost.AllSceneObjects())
                {
                    if (!go.activeInHierarchy || !go.CompareTag("MainCamera"))
                    {
                        continue;
                    }
                    foreach (Component c in go._components)
                    {
                        if (c is Camera cam && cam.isActiveAndEnabled)
                        {
                            return cam;
                        }
                    }
                }
                return null;
            }
        }

        public bool orthographic { get => m_Orthographic; set => m_Orthographic = value; }
        public float orthographicSize { get => m_OrthographicSize; set => m_OrthographicSize = value; }
        public RenderTexture targetTexture { get => m_TargetTexture; set => m_TargetTexture = value; }

        public int pixelWidth => m_TargetTexture != null ? m_TargetTexture.width : Screen.width;
        public int pixelHeight => m_TargetTexture != null ? m_TargetTexture.height : Screen.height;
        public float aspect => (float)pixelWidth / pixelHeight;

        /// <summary>Half the view's width and height at distance 1 (perspective) or in world units (orthographic).</summary>
        private Vector2 HalfExtent
        {
            get
            {
                float halfHeight = m_Orthographic ? m_OrthographicSize : (float)Math.Tan(m_FieldOfView * 0.5f * Mathf.Deg2Rad);
                return new Vector2(halfHeight * aspect, halfHeight);
            }
        }

        /// <summary>Ray from the near plane through the pixel (x, y); direction normalized.</summary>
        public Ray ScreenPointToRay(Vector3 pos)
        {
            Transform t = transform;
            Vector2 half = HalfExtent;
            float vx = pos.x / pixelWidth * 2f - 1f, vy = pos.y / pixelHeight * 2f - 1f;
            Vector3 offset = t.right * (vx * half.x) + t.up * (vy * half.y);
            if (m_Orthographic)
            {
                return new Ray(t.position + offset + t.forward * m_NearClipPlane, t.forward);
            }
            Vector3 direction = (t.forward + offset).normalized;
            return new Ray(t.position + direction * (m_NearClipPlane / Vector3.Dot(direction, t.forward)), direction);
        }

        /// <summary>Pixel x, y of a world point, z = its distance in front of the camera.</summary>
        public Vector3 WorldToScreenPoint(Vector3 position)
        {
            Transform t = transform;
            Vector3 d = position - t.position;
            float lx = Vector3.Dot(d, t.right), ly = Vector3.Dot(d, t.up), lz = Vector3.Dot(d, t.forward);
            Vector2 half = HalfExtent;
            float scale = m_Orthographic ? 1f : lz;
            float vx = lx / (half.x * scale), vy = ly / (half.y * scale);
            return new Vector3((vx + 1f) * 0.5f * pixelWidth, (vy + 1f) * 0.5f * pixelHeight, lz);
        }
    }
}
