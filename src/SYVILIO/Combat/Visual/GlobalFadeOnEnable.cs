/*
 * While this object is enabled, every FadeManager found in the scene at that moment is faded.
 * Disabling it unfades every FadeManager found at that point.
 */
using UnityEngine;

namespace SYVILIO.Combat.Visual {
    public class GlobalFadeOnEnable : MonoBehaviour {
        void OnEnable() {
            foreach (var fadeManager in FindObjectsByType<FadeManager>(FindObjectsSortMode.None)) {
                fadeManager.DoFade();
            }
        }

        void OnDisable() {
            foreach (var fadeManager in FindObjectsByType<FadeManager>(FindObjectsSortMode.None)) {
                fadeManager.DoUnfade();
            }
        }
    }
}
