// Fades a disaster's highlight colour in on a block's materials over DisasterManager.highlightFadeSpeed game rounds, and out again; onHighlightFadeEnd when faded out.
using System;
using Assets.Script.Data;
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.GamePlay.Visual
{
    /// <summary>
    /// Three calls drive the fade in order. StartFadeIn sets the block, the colour and the
    /// direction. Update then raises _alpha each frame until it holds at 1. StartFadeOut reverses
    /// the direction, and once _alpha reaches 0 the effect is switched off and onHighlightFadeEnd
    /// runs.
    /// </summary>
    public class HighlightFadeOnBlock : MonoBehaviour
    {
        public Action onHighlightFadeEnd;

        private Block _block;
        private Color _color;
        private float _alpha;
        /// <summary>
        /// +1 while fading in, -1 while fading out, 0 while idle; Update does nothing at 0.
        /// </summary>
        private float _direction;

        // from the start of a fade in until the end of the fade out
        public bool IsInFading { get; private set; }

        public void StartFadeIn(Block block, Color color)
        {
            _block = block;
            _color = color;
            _direction = 1f;
            IsInFading = true;
            _ApplyHighlight(1);
        }

        public void StartFadeOut()
        {
            _direction = -1f;
        }

        private void Update()
        {
            if (_direction == 0f)
            {
                return;
            }
            // For example, with highlightFadeSpeed 2 and a TimeManager deltaTime of 0.5, _alpha
            // moves by 0.25 per frame; Clamp01 keeps it within 0..1.
            _alpha = Mathf.Clamp01(_alpha + _direction * TimeManager.Instance.deltaTime / DisasterManager.Instance.highlightFadeSpeed);
            if (_direction > 0f && _alpha >= 1f)
            {
                _direction = 0f;
            }
            else if (_direction < 0f && _alpha <= 0f)
            {
                _direction = 0f;
                IsInFading = false;
                // isHighlight 0 turns the effect off on every material before the callback runs,
                // so the callback already sees the block unhighlighted.
                _ApplyHighlight(0);
                if (onHighlightFadeEnd != null)
                {
                    onHighlightFadeEnd();
                }
                return;
            }
            _ApplyHighlight(1);
        }

        private void _ApplyHighlight(int isHighlight)
        {
            Color color = _color;
            // Scales the colour's own alpha, e.g. an alpha of 0.8 at _alpha 0.5 gives 0.4.
            color.a = _color.a * _alpha;
            // Renderer.materials returns this renderer's own material instances, so other blocks
            // using the same material are not changed.
            foreach (Material material in _block.meshRenderer.materials)
            {
                material.SetInt("isHighlight", isHighlight);
                material.SetColor("highlightColor", color);
            }
        }
    }
}
