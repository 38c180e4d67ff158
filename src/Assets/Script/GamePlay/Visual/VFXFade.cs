/*
 * Pauses and resumes a disaster model's fade-out animation in step with the game state. Initialize
 * subscribes to EventManager's state-change event, finds DisasterBase on the same object and the
 * Animator on its Model, and tags that Model. OnDestroy removes the subscription. StartFadeOut
 * sets the animator's isFadeOut parameter, and only after that do pause and resume events change
 * the animator's speed.
 */
namespace Assets.Script.GamePlay.Visual
{
    using Assets.Script.Manager;
    using Assets.Script.Skill;
    using System;
    using UnityEngine;

    public class VFXFade : MonoBehaviour
    {
        private DisasterBase _disaster;
        private Animator _animator;
        private bool _isStartFadingOut;

        private void _onGameStateChangeEvent(object o, GameStateChangeEventArgs args)
        {
            // Before the fade begins, state changes are ignored. After it begins, GAME_PAUSE stops
            // the animator at speed 0, GAME_ON sets it back to 1, and other states leave it as it
            // is.
            if (this._isStartFadingOut)
            {
                if (args.current == TimeManager.EGameState.GAME_PAUSE)
                {
                    if (this._animator != null)
                    {
                        this._animator.speed = 0f;
                    }
                }
                else if ((args.current == TimeManager.EGameState.GAME_ON) && (this._animator != null))
                {
                    this._animator.speed = 1f;
                }
            }
        }

        private void OnDestroy()
        {
            // The manager instance is checked first, so destroying this object still works when no
            // EventManager exists.
            if (EventManager.Instance != null)
            {
                EventManager.Instance.OnGameStateChange -= new EventHandler<GameStateChangeEventArgs>(this._onGameStateChangeEvent);
            }
        }

        public void Initialize()
        {
            EventManager.Instance.OnGameStateChange += new EventHandler<GameStateChangeEventArgs>(this._onGameStateChangeEvent);
            this._disaster = base.transform.GetComponent<DisasterBase>();
            this._animator = this._disaster.Model.GetComponent<Animator>();
            this._disaster.Model.gameObject.tag = WorldManager.Instance.tag_animator;
            this._isStartFadingOut = false;
        }

        public void StartFadeOut()
        {
            // If there is no Animator, the fade never starts and the flag stays false, so pause
            // handling stays off.
            if (this._animator != null)
            {
                this._animator.SetBool("isFadeOut", true);
                this._isStartFadingOut = true;
            }
        }
    }
}
