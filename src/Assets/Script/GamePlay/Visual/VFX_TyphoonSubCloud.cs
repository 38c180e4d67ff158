/*
 * Keeps a particle system's start speed proportional to the object's x scale, relative to its
 * scale at Start.
 */
namespace Assets.Script.GamePlay.Visual
{
    using UnityEngine;

    public class VFX_TyphoonSubCloud : MonoBehaviour
    {
        private float initStartSpeed;
        private Vector3 initLocalScale;
        private Vector3 lastLocalScale;

        private void Start()
        {
            this.initLocalScale = base.transform.localScale;
            this.lastLocalScale = this.initLocalScale;
            this.initStartSpeed = base.transform.GetComponent<ParticleSystem>().startSpeed;
        }

        private void Update()
        {
            if (this.lastLocalScale != base.transform.localScale)
            {
                // Only the x scale is used. For example, an initial x of 2 and start speed of 10,
                // with a current x of 3, give 10 × 1.5 = 15. This is recalculated only when the
                // scale changes.
                float num = base.transform.localScale.x / this.initLocalScale.x;
                base.transform.GetComponent<ParticleSystem>().startSpeed = this.initStartSpeed * num;
                this.lastLocalScale = base.transform.localScale;
            }
        }
    }
}
