/*
 * Tsunami disaster: on start it rotates its wave child so it faces the center of the affected
 * block's region. On stop, after the base stop logic, it turns that block's landscape into sea.
 * Update plays the zoom animations unless the game is paused.
 */
namespace Assets.Script.Skill
{
    using Assets.Script.Data;
    using Assets.Script.Manager;
    using UnityEngine;

    public class DisasterTsunami : DisasterBase
    {
        /// <summary>
        /// This child is set in the Inspector; if it is left empty, the wave is simply not rotated.
        /// </summary>
        [SerializeField]
        private GameObject WaveObject;

        public override void OnStart()
        {
            base.OnStart();
            _FaceToRegionCenter();
        }

        public override void OnStop()
        {
            base.OnStop();
            // The block's landscape becomes sea only after base.OnStop has finished.
            affectBlock.GetLandscape().ChangeLandscapeByType(ELandscapeChangeType.SEA);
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
        /// Rotates WaveObject about its local z axis so that its up vector turns toward the
        /// region's link point.
        /// </summary>
        private void _FaceToRegionCenter()
        {
            if (affectBlock != null && WaveObject != null)
            {
                var region_center = affectBlock.belongRegion.linkPointObject.transform.position;
                var m_pos = WaveObject.transform.position;
                var second_vec = (region_center - m_pos);
                var angle_vec = WaveObject.transform.up;
                // Vector3.Angle is unsigned, from 0 to 180 degrees, so the sign is worked out
                // separately below.
                var ret = Vector3.Angle(angle_vec, second_vec);
                var third_vec = Vector3.zero - WaveObject.transform.position;
                var cross_vec = Vector3.Cross(angle_vec, second_vec);
                var direction = 1.0f;
                // The sign depends on whether up × toCenter points along the vector from the wave
                // to the world origin. For example, an angle of 30 with a positive dot turns the
                // wave by -30 degrees, and with a zero or negative dot by +30 degrees.
                if (Vector3.Dot(cross_vec, third_vec) > 0.0f)
                {
                    direction = -1.0f;
                }
                else
                {
                    direction = 1.0f;
                }

                WaveObject.transform.Rotate(new Vector3(0.0f, 0.0f, 1.0f), ret * direction, Space.Self);
            }
        }
    }
}
