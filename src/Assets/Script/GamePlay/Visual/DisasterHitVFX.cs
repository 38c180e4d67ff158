/*
 * Each frame until it hits, casts a sphere from the effect toward the planet's centre. A hit on a
 * map region or sea surface shakes the camera, records the struck block and starts a countdown.
 * After destroyTime of game time, the object goes back to the pool. Reset re-arms the cast. Start
 * runs only once per object, so a reused pooled instance relies on Reset being called.
 */
using UnityEngine;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Skill;
using Assets.Script.Utilities;

namespace Assets.Script.GamePlay.Visual
{
    public class DisasterHitVFX : MonoBehaviour
    {
        [SerializeField]
        private SphereCollider sCollider;

        [SerializeField]
        private float destroyTime = 5;
        /// <summary>
        /// Game time since the hit. It is set back to zero only when a hit happens.
        /// </summary>
        private float destroyTimeCounter;

        [HideInInspector]
        public EDisasterType disasterType;

        private string touchLayer_Region = "MapRegion";
        private string touchLayer_Sea = "Sea";

        private float radius;

        private bool isHitBlock;
        private Assets.Script.Data.Block affectBlock;

        private void Start()
        {
            Reset();
        }

        #region Reset

        public void Reset()
        {
            // The collider radius serves as both the sphere size and the cast distance.
            radius = sCollider.radius;
            isHitBlock = false;
        }

        #endregion

        private void Update()
        {
            if (!isHitBlock)
            {
                Vector3 hitObjectPos = sCollider.transform.position;
                Vector3 earthPos = WorldManager.Instance.m_planetEarth.position;

                Vector3 vecObjectToEarth = hitObjectPos - earthPos;
                // The direction points from the effect toward the planet's centre.
                Ray ray = new Ray(hitObjectPos, -vecObjectToEarth);

                RaycastHit hitInfo;

                // Each layer adds one bit, so only colliders on these two layers can stop the
                // cast.
                int layerMask = 1 << UnityEngine.LayerMask.NameToLayer(touchLayer_Region)
                                | 1 << UnityEngine.LayerMask.NameToLayer(touchLayer_Sea);

                if (Physics.SphereCast(ray, radius, out hitInfo, radius, layerMask))
                {
                    StartFadeOut();
                    CameraControl.Instance.ShakeScreen(true);

                    isHitBlock = true;

                    // GetComponent returns null when the struck collider has no Block.
                    affectBlock = hitInfo.transform.GetComponent<Block>();
                }
            }
            else
            {
                // Uses TimeManager's delta, so the countdown follows game time.
                destroyTimeCounter += TimeManager.Instance.deltaTime;
                if (destroyTimeCounter > destroyTime)
                {
                    RecycleObject();
                }
            }
        }

        private void StartFadeOut()
        {
            destroyTimeCounter = 0;
        }

        private void RecycleObject()
        {
            if (gameObject != null)
            {
                SimpleObjectPool.Instance.RecycleObject(gameObject);
            }
        }
    }
}
