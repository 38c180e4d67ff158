using System;
using System.Linq;

using UnityEngine;

using Conditions = System.Diagnostics.ConditionalAttribute;
using UnityEngine.EventSystems;

using Assets.Script.Manager;
using Assets.Script.Cameras;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.Utilities;
using Assets.Script.UI;
using Assets.Script.SaveLoad;

namespace Assets.Script.Data
{
    /// <summary>
    /// Character player.
    /// </summary>
    /// 

    public class CharacterPlayer : BaseCharacter
    {
        public GameObject Plane;
        public GameObject Shining;

        /// <summary>
        /// called every update
        /// </summary>
        public void OnUpdate(float deltaTime)
        {
            float localScale = 1.5f;
            transform.localScale = new Vector3(localScale, localScale, 1);
            if (TargetPosition.z != -1) {
                if ((CameraControl.Instance.EarthCenterPosition - TargetPosition).magnitude != DistanceFromEarthCenter) {
                    TargetPosition = CameraControl.Instance.EarthCenterPosition - (CameraControl.Instance.EarthCenterPosition - TargetPosition).normalized * DistanceFromEarthCenter;
                }
                //to the target direction
                Vector3 v = TargetPosition - transform.localPosition;
                if (v.x > 0) {
                    Plane.transform.localEulerAngles= new Vector3(0, 180, 0);
                } else {
                    Plane.transform.localEulerAngles = new Vector3(0, 0, 0);
                }
                //to the target next tick position
                Vector3 travelStep = v.normalized * _travelSpeed;
                transform.Translate(travelStep * deltaTime, Space.World);

                //if arrive destination
                Vector3 d = TargetPosition - transform.position;   
                bool reachTarget = d.x * v.x < 0 ? true : false;
                if (d.magnitude < 0.2 || reachTarget) {
                    transform.position = TargetPosition;
                    TargetPosition = new Vector3(-1, -1, -1);
                }
                Shining.SetActive(false);
            } else {
                Shining.SetActive(false);
            }
            transform.LookAt(CameraControl.Instance.EarthCenterPosition);
            transform.position = CameraControl.Instance.EarthCenterPosition - transform.forward.normalized * DistanceFromEarthCenter; 
        }

        /// <summary>
        /// Is charachter traveling.
        /// </summary>
        public bool IsTraveling
        { 
            get { return(TargetPosition.z != -1);}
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
            ActiveState = (int)EvilState.HIDE;
            movingTimeLeft = CharacterManager.Instance.evilMovingLimit;
            Plane.SetActive(false);
            TargetPosition = new Vector3(-1, -1, -1);
            _travelSpeed = this.GetTravelSpeed();
            this.onPointerClick += OnClick;
            xOffset = 5;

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
        /// when set prestay id is called, level will cause region evil into traveled list
        /// </summary>

        public override void SetPreStayId(int sourceId)
        {
            base.SetPreStayId(sourceId);

            //if player come to a new region, set it to traveled region
            int regionId = GetStayRegionId();

            if (!CharacterManager.Instance.PlayerTraveledRegion.Contains(regionId))
            {
                CharacterManager.Instance.PlayerTraveledRegion.Add(regionId);
            }
        }

        public void UpdateStay()
        {
        }
    }
}
