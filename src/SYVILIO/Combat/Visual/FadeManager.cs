/*
 * Swaps every child renderer's shared material for a faded copy built on the Custom/HeightFade
 * shader, and swaps it back on unfade. Awake records each renderer's original material. Faded
 * copies are cached statically per original material, so all instances share one copy each.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Combat.Visual {
    public class FadeManager : MonoBehaviour {
        private struct RendererAndMaterial {
            public Renderer renderer;
            public Material material;
        }

        private List<RendererAndMaterial> renderers = new List<RendererAndMaterial>();
        private static Shader _cachedShader = null;
        private static Dictionary<Material, FadeMaterial> _cachedMaterials = new Dictionary<Material, FadeMaterial>();
        private static List<Renderer> _cachedRenderers = new List<Renderer>();

        private void Awake() {
            // Inactive children are included, and the static list serves only as a reusable
            // buffer.
            GetComponentsInChildren<Renderer>(true, _cachedRenderers);
            foreach (var r in _cachedRenderers) {
                renderers.Add(new RendererAndMaterial() { renderer = r, material = r.sharedMaterial });
            }
            
            

            if (_cachedShader == null) {
                _cachedShader = Shader.Find("Custom/HeightFade");
            }
        }

        public void DoFade() {
            foreach (var renderer in renderers) {
                renderer.renderer.sharedMaterial = GetFadedMaterial(renderer.material);
                // The shared property block is first loaded from the renderer so its other values
                // survive, then stamped with the time of this fade.
                var mpb = MaterialPropertyBlockUtil.Instance;
                renderer.renderer.GetPropertyBlock(mpb);
                mpb.SetFloat("_LastFadeUpdateTime", Time.timeSinceLevelLoad);
                renderer.renderer.SetPropertyBlock(mpb);
            }
        }

        public void DoUnfade() {
            foreach (var renderer in renderers) {
                // Restores the material recorded in Awake.
                renderer.renderer.sharedMaterial = renderer.material;
            }
        }

        private Material GetFadedMaterial(Material originalMat) {
            if (_cachedMaterials.TryGetValue(originalMat, out var res)) {
                return res.fadedMaterial;
            }

            // Built once per original material. Matching properties are copied, so the copy keeps
            // the original's values for every property the shader shares with it.
            var newMat = new Material(_cachedShader);
            newMat.CopyMatchingPropertiesFromMaterial(originalMat);
            _cachedMaterials[originalMat] = new FadeMaterial() {
                fadedMaterial = newMat
            };
            return newMat;
        }
    }
}
