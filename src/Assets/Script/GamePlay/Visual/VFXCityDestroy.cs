/*
 * Hides a city's source icon while a destruction effect plays, then shows it again and returns the
 * effect object to SimpleObjectPool once the second cloud particle system has stopped. Initialize
 * must run for each use, because it clears the one-shot flag that Update checks.
 */
namespace Assets.Script.GamePlay.Visual
{
    using Assets.Script.UI;
    using Assets.Script.Utilities;
    using UnityEngine;

    public class VFXCityDestroy : MonoBehaviour
    {
        [SerializeField]
        private ParticleSystem _cloud1;
        [SerializeField]
        private ParticleSystem _cloud2;
        private bool _isIconShown;

        public SourceIcon CityIcon { get; set; }

        public void Initialize(SourceIcon cityIcon)
        {
            this.CityIcon = cityIcon;
            // Cleared here so that an object taken back from the pool can finish its cycle again.
            this._isIconShown = false;
            if (this.CityIcon != null)
            {
                this.CityIcon.OnFadeForDestroyVFX(true);
            }
        }

        private void Update()
        {
            if (!this._isIconShown && this._cloud2.isStopped)
            {
                this._isIconShown = true;
                if (this.CityIcon != null)
                {
                    this.CityIcon.OnFadeForDestroyVFX(false);
                }
                SimpleObjectPool.Instance.RecycleObject(base.gameObject);
            }
        }
    }
}
