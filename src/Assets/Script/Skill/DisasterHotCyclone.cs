/*
 * Hot-cyclone disaster with two loops. The per-frame Update runs the zoom-in or zoom-out animation
 * unless the game is paused. The OnUpdate tick scans nearby targets, applies damage, checks the
 * temperature effect and counts down the lifetime, fading near the end and asking DisasterManager
 * to destroy it at zero.
 */
namespace Assets.Script.Skill
{
    using Assets.Script.GamePlay.Visual;
    using Assets.Script.Manager;
    using Assets.Script.Utilities;
    using UnityEngine;

    public class DisasterHotCyclone : DisasterBase
    {
        /// <summary>
        /// OnStart resets this flag to false, and _PlayHitVfx sets it, so the hit effect plays at
        /// most once per start.
        /// </summary>
        private bool _isPlayedHitVfx;
        public override void OnStart()
        {
            base.OnStart();
            _isPlayedHitVfx = false;
        }

        public void Update()
        {
            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_PAUSE)
            {
                return;
            }

            if (_isZoomIn)
            {
                OnZoomIn();
            }
            else if (_isZoomOut)
            {
                OnZoomOut();
            }
        }

        /// <summary>
        /// This override replaces base.OnUpdate without calling it.
        /// </summary>
        public override void OnUpdate()
        {
            // find result
            ScanAffected(affectRadius);
            CalculateDamage();
            CheckTemperatureVFX();

            _lifeTime--;

            // Once lifeTime reaches _fadeGameTime, the fade is started again on every later tick.
            // For example, with _fadeGameTime 3 and 5 ticks left, the tick leaving 4 does nothing,
            // the ticks leaving 3 to 1 fade, and the tick leaving 0 destroys it.
            if (_lifeTime <= _fadeGameTime)
            {
                fadeComponent = GetComponent<VFXFade>();
                if (fadeComponent != null)
                {
                    fadeComponent.StartFadeOut();
                }

                if (_lifeTime <= 0)
                {
                    DisasterManager.Instance.DestroyDisaster(this);
                }
            }
        }

        private void _PlayHitVfx()
        {
            if (_isPlayedHitVfx)
            {
                return;
            }

            // hit_vfx
            var hit = DisasterManager.Instance.CreateDisasterHitVfx(TriggerInBlockDisasterType);
            if (hit != null)
            {
                // The effect sits on the affected block and faces the same way as the cyclone.
                hit.transform.position = affectBlock.transform.position;
                hit.transform.forward = transform.forward;
                WorldManager.Instance.InitializeObjectPlaySpeed(hit);
            }

            _isPlayedHitVfx = true;
        }
    }
}
