/*
 * Gives other code read access to a unit model's animator, color modifier and renderers.
 * OnValidate, which Unity calls in the editor, passes those three fields by reference to Autofill
 * with LookInChildren. _outline is not passed to it.
 */
using System.Collections.Generic;
using UnityEngine;

namespace SYVILIO.Shared
{
	public class UnitDisplay : MonoBehaviour
	{
        public Animator _animator;
        public Animator animator => _animator;

        public ModifyShaderProperty _colorModifier;
        public ModifyShaderProperty colorModifier => _colorModifier;

        public List<Renderer> _renderers;
        public List<Renderer> renderers => _renderers;

        public cakeslice.Outline _outline;

        void OnValidate()
        {
            this.Autofill(ref _animator, autofillMode: AutofillMode.LookInChildren);
            this.Autofill(ref _colorModifier, autofillMode: AutofillMode.LookInChildren);
            this.Autofill(ref _renderers, autofillMode: AutofillMode.LookInChildren);
        }
    }
}
