/*
 * Abstract Unity component for a character placed on the globe. It tracks the source node it stays
 * at and the one it stayed at before, a target position, the remaining move time and a visibility
 * state, and it forwards pointer clicks to subscribers. Subclasses supply Initialize, Reset and
 * RealizePosition. Serialize writes the saved state into a dictionary keyed by SaveLoadItem
 * numbers. Deserialize reads the same keys back, restores the transform and, for a visible
 * character, snaps it back onto the sphere around CameraControl.Instance.EarthCenterPosition.
 */
using Assets.Script.Cameras;
using Assets.Script.Manager;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Script.Data
{
    public abstract class BaseCharacter
        : MonoBehaviour,
            IPointerClickHandler
    {
        public GameObject SelectImg;

        [HideInInspector]
        public int ID = -1;

        // 0:隐藏状态，隐藏状态下不显示角色，也不能用eco操作
        // 1:显示状态，角色显示出来，也可以用eco操作，但不显示在线
        // 2:上线状态，角色显示出来，也可以用eco操作，同时显示在线
        public int ActiveState;

        /// <summary>
        /// Holds the stay ID from before the latest SetPreStayId call, so the first call copies
        /// StaySourceId's initial -1 into it.
        /// </summary>
        [HideInInspector]
        public int PreStaySourceId = -1;

        [HideInInspector]
        public int StaySourceId = -1;

        [HideInInspector]
        public System.Collections.Generic.List<int> Abilities =
            new System.Collections.Generic.List<int>();

        public SourceNode cityObj;

        [HideInInspector]
        public int EnergyPoint;

        public int ReBirthTimeCount;

        /// <summary>
        /// The distance from the globe centre at which Deserialize places a visible character.
        /// </summary>
        public float DistanceFromEarthCenter = 64.0f;
        protected float _travelSpeed;

        public event Callback<PointerEventData> onPointerClick;

        /// <summary>
        /// Starts at (-1, -1, -1) until it is set through TargetPosition or restored by
        /// Deserialize.
        /// </summary>
        protected Vector3 _targetPosition = new Vector3(-1, -1, -1);
        public Vector3 TargetPosition
        {
            get { return _targetPosition; }
            set { _targetPosition = value; }
        }

        protected int movingTimeLeft;
        protected float xOffset;
        protected float yOffset;

        public abstract void Initialize();
        public abstract void Reset();
        public abstract void RealizePosition();

        /// <summary>
        /// Unity's event system calls this when the object is clicked. With no subscribers, the
        /// null check makes it a no-op.
        /// </summary>
        public void OnPointerClick(PointerEventData eventData)
        {
            if (onPointerClick != null)
            {
                onPointerClick(eventData);
            }
        }

        public int MovingTimeLeft
        {
            get { return movingTimeLeft; }
            set { movingTimeLeft = value; }
        }

        /// <summary>
        /// Activates the object only when ActiveState is 1 or 2, so a hidden character (0) stays
        /// inactive. Hide, by contrast, deactivates the object whatever its state.
        /// </summary>
        public void Show()
        {
            if (ActiveState > 0)
            {
                gameObject.SetActive(true);
            }
        }

        public virtual void Hide()
        {
            gameObject.SetActive(false);
        }

        /// <summary>
        /// Moves the current stay into PreStaySourceId before storing the new one, so the pair
        /// always records the last two IDs passed in. Passing -1 clears the stay but leaves cityObj
        /// pointing at the previous node.
        /// </summary>
        public virtual void SetPreStayId(int sourceId)
        {
            PreStaySourceId = StaySourceId;
            StaySourceId = sourceId;

            if (sourceId != -1)
            {
                cityObj = WorldManager.Instance.GetSourceNode(sourceId);
            }
        }

        /// <summary>
        /// Returns 0 for an ID of 0 or less. Otherwise it fills WorldManager's shared
        /// regionCityTableDic from static data the first time this source ID is seen, then returns
        /// that entry's BelongRegion.
        /// </summary>
        public int GetStayRegionId()
        {
            if (StaySourceId <= 0)
            {
                return 0;
            }
            if (WorldManager.Instance.regionCityTableDic.ContainsKey(StaySourceId) == false)
            {
                WorldManager.Instance.regionCityTableDic.Add(
                    StaySourceId,
                    StaticDataManager
                        .GetInstance()
                        .Get<Assets.Script.Plugin.Models.RegionCityStatic>(StaySourceId)
                );
            }
            return WorldManager.Instance.regionCityTableDic[StaySourceId].BelongRegion;
        }

        /// <summary>
        /// Member order matters because T turns each item into its integer as a string, so
        /// REBIRTHTIMECOUNT is "0" and CURRENTPOS is "6". Reordering or inserting members changes
        /// the keys that saved games are read with.
        /// </summary>
        private enum SaveLoadItem
        {
            REBIRTHTIMECOUNT,
            PRESTAYSOURCEID,
            STAYSOURCEID,
            MOVINGTIMELEFT,
            ACTIVESTATE,
            TARGETPOSITION,
            CURRENTPOS,
        }

        private string T(SaveLoadItem item)
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// Both positions are stored as nested dictionaries with "x", "y" and "z" float entries:
        /// one for TargetPosition and one for the transform's world position.
        /// </summary>
        public virtual System.Collections.Generic.Dictionary<string, object> Serialize(
            SerializationContext context
        )
        {
            var contents = new System.Collections.Generic.Dictionary<string, object>();
            contents[T(SaveLoadItem.REBIRTHTIMECOUNT)] = ReBirthTimeCount;
            contents[T(SaveLoadItem.PRESTAYSOURCEID)] = PreStaySourceId;
            contents[T(SaveLoadItem.STAYSOURCEID)] = StaySourceId;
            contents[T(SaveLoadItem.MOVINGTIMELEFT)] = movingTimeLeft;
            contents[T(SaveLoadItem.ACTIVESTATE)] = ActiveState;

            System.Collections.Generic.Dictionary<
                string,
                object
            > configureGoalPosition = new System.Collections.Generic.Dictionary<string, object>();

            configureGoalPosition.Add("x", TargetPosition.x);
            configureGoalPosition.Add("y", TargetPosition.y);
            configureGoalPosition.Add("z", TargetPosition.z);

            contents[T(SaveLoadItem.TARGETPOSITION)] = configureGoalPosition;

            System.Collections.Generic.Dictionary<
                string,
                object
            > configureCurrentPosition = new System.Collections.Generic.Dictionary<string, object>();

            configureCurrentPosition.Add("x", this.transform.position.x);
            configureCurrentPosition.Add("y", this.transform.position.y);
            configureCurrentPosition.Add("z", this.transform.position.z);

            contents[T(SaveLoadItem.CURRENTPOS)] = configureCurrentPosition;

            return contents;
        }

        /// <summary>
        /// Every key written by Serialize must be present, because the indexer is used directly.
        /// Integers go through Convert.ToInt32, so boxed numeric types other than int are accepted.
        /// </summary>
        public virtual void Deserialize(
            SerializationContext context,
            CWDictionary<string, object> data
        )
        {
            PreStaySourceId = System.Convert.ToInt32(data[T(SaveLoadItem.PRESTAYSOURCEID)]);
            StaySourceId = System.Convert.ToInt32(data[T(SaveLoadItem.STAYSOURCEID)]);
            movingTimeLeft = System.Convert.ToInt32(data[T(SaveLoadItem.MOVINGTIMELEFT)]);
            ActiveState = System.Convert.ToInt32(data[T(SaveLoadItem.ACTIVESTATE)]);
            ReBirthTimeCount = System.Convert.ToInt32(data[T(SaveLoadItem.REBIRTHTIMECOUNT)]);

            // The nested value must be a Dictionary<string, object>. Any other type makes the as
            // cast yield null, and the following index then throws.
            var goalPostion =
                data[T(SaveLoadItem.TARGETPOSITION)]
                    as System.Collections.Generic.Dictionary<string, object>;
            _targetPosition.x = System.Convert.ToSingle(goalPostion["x"]);
            _targetPosition.y = System.Convert.ToSingle(goalPostion["y"]);
            _targetPosition.z = System.Convert.ToSingle(goalPostion["z"]);

            Vector3 nowPostion = new Vector3();
            var regionPostion =
                data[T(SaveLoadItem.CURRENTPOS)]
                    as System.Collections.Generic.Dictionary<string, object>;
            nowPostion.x = System.Convert.ToSingle(regionPostion["x"]);
            nowPostion.y = System.Convert.ToSingle(regionPostion["y"]);
            nowPostion.z = System.Convert.ToSingle(regionPostion["z"]);
            this.transform.position = nowPostion;

            // For a visible character the saved position only supplies a direction. The character
            // turns to face the centre and is placed DistanceFromEarthCenter back along that line.
            // For example, with the centre at the origin and a saved position of (0, 0, -100),
            // forward becomes (0, 0, 1) and the final position is (0, 0, -64).
            if (ActiveState > 0)
            {
                Show();
                transform.LookAt(CameraControl.Instance.EarthCenterPosition);
                transform.position =
                    CameraControl.Instance.EarthCenterPosition
                    - transform.forward.normalized * DistanceFromEarthCenter;
            }
        }
    }
}
