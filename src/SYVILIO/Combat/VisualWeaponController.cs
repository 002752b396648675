/*
 * Shows a unit's held weapon. VisualWeapon carries a baked local transform. VisualWeaponController
 * instantiates the chosen weapon prefab under the right hand, resets it to that transform and
 * destroys the weapon it replaces.
 */
using DG.Tweening;
using SYVILIO.Meta;
using UnityEngine;

namespace SYVILIO.Combat {
    public class VisualWeapon : MonoBehaviour {
        public Vector3 position;
        public Quaternion rotation;
        public Vector3 scale = Vector3.one;

        /// <summary>
        /// The values are local, so they place the weapon relative to the hand it is parented to.
        /// </summary>
        public void ResetToBakedTransform() {
            transform.localPosition = position;
            transform.localRotation = rotation;
            transform.localScale = scale;
        }
    }
    
    public class VisualWeaponController : MonoBehaviour {
        public GameObject rightHand;
        public GameObject leftHand;
        
        [Space]
        public ItemId previewWeapon;

        private VisualWeapon _currentWeaponPrefab;
        private VisualWeapon _currentWeapon;


        public void SetWeapon(VisualWeapon newWeaponPrefab) {
            // Passing the current prefab again does nothing. Passing null removes the current
            // weapon and leaves the hand empty.
            if (_currentWeaponPrefab != newWeaponPrefab) {
                if (_currentWeapon != null) {
                    Destroy(_currentWeapon.gameObject);
                    _currentWeapon = null;
                }

                if (newWeaponPrefab != null) {
                    var newWeapon = Instantiate(newWeaponPrefab, rightHand.transform); // "false" is default
                    newWeapon.ResetToBakedTransform();
                    _currentWeapon = newWeapon;
                }

                _currentWeaponPrefab = newWeaponPrefab;
            }
        }
    }
}
