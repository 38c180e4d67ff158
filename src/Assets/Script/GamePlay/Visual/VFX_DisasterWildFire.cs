/*
 * Pulses a wildfire icon's scale over time and asks WorldManager every frame whether to fade the
 * effect.
 */
namespace Assets.Script.GamePlay.Visual
{
    using Assets.Script.Manager;
    using UnityEngine;

    public class VFX_DisasterWildFire : MonoBehaviour
    {
        public SpriteRenderer icon;
        public float iconScale;
        private Vector3 origScale = Vector3.zero;
        private float scaleRelatives = 1f;

        private void Start()
        {
            if (this.icon != null)
            {
                // If iconScale is zero or less, the icon's existing scene scale becomes the base;
                // otherwise a uniform iconScale is used.
                if (this.iconScale <= 0f)
                {
                    this.origScale = this.icon.transform.localScale;
                }
                else
                {
                    this.origScale = new Vector3(this.iconScale, this.iconScale, this.iconScale);
                }
            }
        }

        private void Update()
        {
            if (this.icon != null)
            {
                if (this.iconScale > 0f)
                {
                    this.origScale = new Vector3(this.iconScale, this.iconScale, this.iconScale);
                }
                // The pulse factor |sin(Time.time)|/5 + 1 runs from 1 to 1.2. For example, a base
                // of 2 at Time.time ≈ 1.57 gives 2.4. The result is then multiplied by
                // scaleRelatives from SetScaleRelatives.
                this.icon.transform.localScale = (this.origScale * ((Mathf.Abs(Mathf.Sin(Time.time)) / 5f) + 1f)) * this.scaleRelatives;
            }
            WorldManager.Instance.CheckToFadeVFX(base.transform, 0.2f, 1f, 0);
        }

        public void SetScaleRelatives(float scale)
        {
            this.scaleRelatives = scale;
        }
    }
}
