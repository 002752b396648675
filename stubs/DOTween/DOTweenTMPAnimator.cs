// Stand-in for DG.Tweening.DOTweenTMPAnimator (DOTween Pro): per-character colour and offset of a TMP text, set directly or tweened, written from the game's callers.
using System.Collections.Generic;
using TMPro;
using UnityEngine;

namespace DG.Tweening
{
    /// <summary>
    /// Holds a colour and an offset for each character of the text (read from textInfo by Refresh)
    /// and tweens them; the char tweens are targeted at the text, so they die with it.
    /// </summary>
    public class DOTweenTMPAnimator
    {
        private readonly TMP_Text _target;
        private readonly List<Color> _colors = new List<Color>();
        private readonly List<Vector3> _offsets = new List<Vector3>();

        public DOTweenTMPAnimator(TMP_Text target)
        {
            _target = target;
            Refresh();
        }

        /// <summary>Re-reads the characters: every one back to white and no offset.</summary>
        public void Refresh()
        {
            _colors.Clear();
            _offsets.Clear();
            int count = _target.textInfo.characterCount;
            for (int i = 0; i < count; i++)
            {
                _colors.Add(Color.white);
                _offsets.Add(Vector3.zero);
            }
        }

        public void SetCharColor(int charIndex, Color color)
        {
            _colors[charIndex] = color;
        }

        public void SetCharOffset(int charIndex, Vector3 offset)
        {
            _offsets[charIndex] = offset;
        }

        /// <summary>Tweens the character's alpha to endValue.</summary>
        public Tweener DOFadeChar(int charIndex, float endValue, float duration)
        {
            CheckIndex(charIndex);
            return new ValueTweener<float>(_target, () => _colors[charIndex].a, a =>
            {
                Color color = _colors[charIndex];
                color.a = a;
                _colors[charIndex] = color;
            }, endValue, duration, DOTween.LerpFloat);
        }

        public Tweener DOOffsetChar(int charIndex, Vector3 endValue, float duration)
        {
            CheckIndex(charIndex);
            return new ValueTweener<Vector3>(_target, () => _offsets[charIndex], v => _offsets[charIndex] = v, endValue, duration, DOTween.LerpVector3);
        }

        /// <summary>Shakes the character's offset in the text plane; it ends where it started.</summary>
        public Tweener DOShakeCharOffset(int charIndex, float duration, float strength, int vibrato = 10, float randomness = 90f, bool fadeOut = true)
        {
            CheckIndex(charIndex);
            return new ShakeTweener(_target, () => _offsets[charIndex], v => _offsets[charIndex] = v, duration, strength, vibrato, randomness, fadeOut, true);
        }

        private void CheckIndex(int charIndex)
        {
            if (charIndex < 0 || charIndex >= _colors.Count)
            {
                throw new System.ArgumentOutOfRangeException(nameof(charIndex), $"DOTweenTMPAnimator: character {charIndex} does not exist (the text has {_colors.Count}; call Refresh after changing it)");
            }
        }
    }
}
