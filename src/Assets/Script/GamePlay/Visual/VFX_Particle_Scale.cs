/*
 * Passes a particle renderer's material the object's camera-space position and world scale through
 * its _Position and _Scale properties, whenever Unity is about to render the object.
 */
namespace Assets.Script.GamePlay.Visual
{
    using Assets.Script.Cameras;
    using UnityEngine;

    public class VFX_Particle_Scale : MonoBehaviour
    {
        private ParticleSystemRenderer renderer;
        private Vector3 lastLossyScale;

        private void OnWillRenderObject()
        {
            // The values are pushed only while the world scale differs from the one recorded in
            // Start.
            if ((this.renderer != null) && (this.lastLossyScale != base.transform.lossyScale))
            {
                this.renderer.material.SetVector("_Position", CameraControl.Instance.targetCamera.worldToCameraMatrix.MultiplyPoint(base.transform.position));
                this.renderer.material.SetVector("_Scale", base.transform.lossyScale);
            }
        }

        private void Start()
        {
            this.renderer = base.transform.GetComponent<ParticleSystemRenderer>();
            this.lastLossyScale = base.transform.lossyScale;
        }
    }
}
