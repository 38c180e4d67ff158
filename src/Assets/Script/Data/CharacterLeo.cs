using System.Linq;

using UnityEngine;

using Conditions = System.Diagnostics.ConditionalAttribute;
using UnityEngine.EventSystems;

using Assets.Script.Manager;
using Assets.Script.Cameras;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Data
{
    public class CharacterLeo : BaseCharacter
    {
        public LeoState currentState;

        public float Influence;

        /// <summary>
        /// called every update
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            float localScale = 1.5f;
            transform.localScale = new Vector3(localScale,localScale, 1);
            if (TargetPosition.z != -1) {
                if ((CameraControl.Instance.EarthCenterPosition - TargetPosition).magnitude != DistanceFromEarthCenter)
                {
                    TargetPosition = CameraControl.Instance.EarthCenterPosition - (CameraControl.Instance.EarthCenterPosition - TargetPosition).normalized * DistanceFromEarthCenter;
                }

                //to the target direction
                Vector3 v = TargetPosition - transform.localPosition;

                //to the target next tick position
                Vector3 travelStep = v.normalized * _travelSpeed;

                transform.Translate(travelStep * deltaTime, Space.World);

                //if arrive destination
                Vector3 d = TargetPosition - transform.position;

                bool reachTarget = d.x * v.x < 0 ? true : false;

                if (d.magnitude < 0.2 || reachTarget)
                {
                    transform.position = TargetPosition;
                    TargetPosition = new Vector3(-1, -1, -1);
                }

            } else {
            }

            transform.LookAt(CameraControl.Instance.EarthCenterPosition);
            transform.position = CameraControl.Instance.EarthCenterPosition - transform.forward.normalized * DistanceFromEarthCenter;
        }

        /// <summary>
        /// Is charachter traveling.
        /// </summary>
        public bool IsTraveling
        {
            get { return (TargetPosition.z != -1); }
        }


        /// <summary>
        /// Toos the realize position.
        /// </summary>
        public override void RealizePosition()
        {
            if (IsTraveling)
            {
                //rotate to sourcenode place

                GameObject g = new GameObject();
                g.transform.position = TargetPosition;
                g.transform.LookAt(CameraControl.Instance.EarthCenterPosition);
                g.transform.Translate(new Vector3(xOffset, yOffset, 0), Space.Self);

                //if distance between source to earth is different from character, it will be scale
                TargetPosition = g.transform.position;

                MonoBehaviour.DestroyImmediate(g);
            }
        }

        public override void Initialize()
        {
            movingTimeLeft = CharacterManager.Instance.LeoMovingLimit;

			// initialize the character
			WorldManager.Instance.InitializeObjectPlaySpeed (gameObject);

            Reset();
        }

        /// <summary>
        /// Base on current source node, 
        /// reset to set position offset 0
        /// reset state to t
        /// </summary>

        public override void Reset()
        {
            PreStaySourceId = -1;
            StaySourceId = -1;
            ActiveState = (int)LeoState.HIDE;
            TargetPosition = new Vector3(-1, -1, -1);
            _travelSpeed = this.GetTravelSpeed();
            xOffset = 0;
            yOffset = 0;
            Hide();
        }

        /// <summary>
        /// Raises the on Click event.
        /// Cause to show character talking
        /// </summary>
        /// <param name="eventData"></param>
		public void OnClick(PointerEventData eventData)
		{

		}

        public float GetTravelSpeed()
        {
            return CharacterManager.Instance.characterMoveSpeed;
        }

        /// <summary>
        /// Hide this character.
        /// also active countdown for can be activate again
        /// </summary>

        public override void Hide()
        {
            base.Hide();
            // add count down for can be traveled
            ReBirthTimeCount = WorldManager.Instance.PM_LeoCountdownTime;
        }

        /// <summary>
        /// determine if character leo take effect on a particular sourcenode pollution level
        /// </summary>
        /// <param name="cityId">City identifier.</param>
        /// <returns><c>true</c> if is leo take effect the specified cityId; otherwise, <c>false</c>.</returns>
        public bool IsLeoTakeEffectOnCity(int cityId)
        {
            bool bResult = true;
            if (StaySourceId != cityId)
            {
                // leo doing nothing
                bResult = false;
            }
            else if(StaySourceId == cityId)
            {
                //leo will cause pollution level change

                Region region = WorldManager.Instance.GetSourceNode(cityId).BelongedRegion;

                if (region.leoPollutionChangeValue <= 0)
                {
                    bResult = false;
                }
            }

            return bResult;
        }
    }
}
