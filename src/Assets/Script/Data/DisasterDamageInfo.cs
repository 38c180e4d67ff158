/*
 * Floating damage text that rises from beginY to endY, holds for stayTime, then fades alpha from
 * beginAlpha toward endAlpha and deactivates its GameObject. At most one stage flag is set at a
 * time, and each End method starts the next stage, so Update runs a single handler per frame. Time
 * comes from TimeManager.deltaTime, and nothing advances unless the game state is GAME_ON. Call
 * Reset before PlayDamage: PlayDamage writes through _text, which only the text property creates.
 */
using Assets.Script.Manager;
using UnityEngine;
using UnityEngine.UI;

namespace Assets.Script.Data
{
    public class DisasterDamageInfo : MonoBehaviour
    {
        private Text _text = null;

        public float stayTime = 1.0f;
        public float endAlpha = 0.0f;
        public float beginAlpha = 1.0f;
        public float fadeSpeed = 10.0f;
        public float beginY = 0.0f;
        public float endY = 10.0f;
        public float raiseSpeed = 3.0f;

        private bool _raise = false;
        private bool _stay = false;
        private bool _fade = false;

        private float _stayLeftTime = 10.0f;

        /// <summary>
        /// Adds and styles a Text component on first access; later reads return that same
        /// component.
        /// </summary>
        public Text text
        {
            get
            {
                if (_text == null)
                {
                    _text                    = gameObject.AddComponent<Text>();
                    _text.font               = WorldManager.Instance.font;
                    _text.fontSize           = 60;
                    _text.fontStyle          = FontStyle.Bold;
                    _text.horizontalOverflow = HorizontalWrapMode.Overflow;
                    _text.verticalOverflow   = VerticalWrapMode.Overflow;
                    _text.color              = Color.yellow;
                    _text.alignment          = TextAnchor.MiddleCenter;
                    _text.rectTransform.sizeDelta = new Vector2(160.0f, 160.0f);
                }
                return _text;
            }
        }

        /// <summary>
        /// Clearing all three flags stops an animation already in progress, so a reused object
        /// starts again from beginY and beginAlpha.
        /// </summary>
        public void Reset()
        {
            _raise = false;
            _stay  = false;
            _fade  = false;

            Vector3 localPosition = transform.localPosition;
            localPosition.y = beginY;
            transform.localPosition = localPosition;

            _stayLeftTime = stayTime;

            Color color = text.color;
            color.a = beginAlpha;
            text.color = color;
        }

        public void PlayDamage(long damage)
        {
            // For example, a damage of 250 shows as "-250".
            _text.text = string.Format("-{0}", damage);

            BeginRaise();
        }

        public void Update()
        {
            if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON)
            {
                return;
            }
            if (_raise)
            {
                OnRaise();
            }
            else if (_stay)
            {
                OnStay();
            }
            else if (_fade)
            {
                OnFade();
            }
        }

        private void BeginRaise()
        {
            _raise = true;

            Vector3 localPosition = transform.localPosition;
            localPosition.y = beginY;
            transform.localPosition = localPosition;
        }

        /// <summary>
        /// Example: with raiseSpeed 3 and deltaTime 0.5 the text climbs 1.5 per frame, so from 0
        /// toward endY 10 the seventh frame reaches 10.5, which is not applied; EndRaise snaps it
        /// to exactly 10.
        /// </summary>
        private void OnRaise()
        {
            Vector3 localPosition = transform.localPosition;
            localPosition.y += raiseSpeed * TimeManager.Instance.deltaTime;

            if (localPosition.y >= endY)
            {
                EndRaise();
            }
            else
            {
                transform.localPosition = localPosition;
            }
        }

        private void EndRaise()
        {
            Vector3 localPosition = transform.localPosition;
            localPosition.y = endY;
            transform.localPosition = localPosition;

            _raise = false;

            BeginStay();
        }

        private void BeginStay()
        {
            _stay = true;
            _stayLeftTime = stayTime;
        }

        private void OnStay()
        {
            _stayLeftTime -= TimeManager.Instance.deltaTime;

            if (_stayLeftTime <= 0)
            {
                EndStay();
            }
        }

        private void EndStay()
        {
            _stayLeftTime = 0.0f;
            _stay         = false;

            BeginFade();
        }

        private void BeginFade()
        {
            _fade = true;

            Color color = _text.color;
            color.a = beginAlpha;
            text.color = color;
        }

        /// <summary>
        /// Example: with the defaults (alpha 1 to 0 at speed 10), a 0.05 step leaves 0.5, and the
        /// next step reaches 0 and ends the fade.
        /// </summary>
        private void OnFade()
        {
            Color color = _text.color;
            float value = color.a;
            value -= fadeSpeed * TimeManager.Instance.deltaTime;
            if (value <= endAlpha)
            {
                EndFade();
            }
            else
            {
                color.a = value;
                text.color = color;
            }
        }

        private void EndFade()
        {
            Color color = _text.color;
            color.a = endAlpha;
            text.color = color;

            _fade = false;

            // Deactivating hides the text, and Update no longer runs until the object is enabled
            // again.
            gameObject.SetActive(false);
        }
    }
}
