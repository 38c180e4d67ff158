/*
 * Moves a disaster spread effect from a start point to an end point along a Slerp arc over
 * spreadTime units of TimeManager time, and saves and restores that progress. Initialize sets the
 * path and places the object at the start. Update advances the counter and moves the object.
 * Serialize and Deserialize carry the two points, the time and the counter, so a loaded effect
 * resumes partway along its path.
 */
namespace Assets.Script.GamePlay.Visual
{
    using Assets.Script.Manager;
    using Assets.Script.SaveLoad;
    using Assets.Script.Utilities;
    using System;
    using System.Collections.Generic;
    using UnityEngine;

    public class VFXDisasterSpread : MonoBehaviour
    {
        private int _spreadTime;
        private float _timeCounter;
        private float _speed;
        private Vector3 _startPosition = Vector3.zero;
        private Vector3 _endPositon = Vector3.zero;
        private Vector3 _directon = Vector3.zero;

        /// <summary>
        /// Reads the same four keys that Serialize writes and passes them to Initialize, which also
        /// rebuilds the derived speed.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            Vector3 startPosition = JsonUtility.FromJson<Vector3>(Convert.ToString(data[this.T(SaveLoadItem.STARTPOSITION)]));
            Vector3 endPosition = JsonUtility.FromJson<Vector3>(Convert.ToString(data[this.T(SaveLoadItem.ENDPOSITION)]));
            int spreadTime = Convert.ToInt32(data[this.T(SaveLoadItem.SPREADTIME)]);
            float timeCounter = Convert.ToSingle(data[this.T(SaveLoadItem.TIMECOUNTER)]);
            this.Initialize(startPosition, endPosition, spreadTime, timeCounter);
        }

        public void Initialize(Vector3 startPosition, Vector3 endPosition, int spreadTime, float timeCounter = 0f)
        {
            this._startPosition = startPosition;
            this._endPositon = endPosition;
            this._spreadTime = spreadTime;
            this._timeCounter = timeCounter;
            // Speed is distance per unit of time; for example, points 10 apart with spreadTime 5
            // give 2. In _UpdatePosition it is only checked for being above zero.
            float magnitude = (endPosition - startPosition).magnitude;
            this._speed = magnitude / ((float) spreadTime);
            this._directon = (endPosition - startPosition) / magnitude;
            base.transform.position = startPosition;
        }

        private void Start()
        {
        }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            return new Dictionary<string, object> { 
                { 
                    this.T(SaveLoadItem.STARTPOSITION),
                    JsonUtility.ToJson(this._startPosition)
                },
                { 
                    this.T(SaveLoadItem.ENDPOSITION),
                    JsonUtility.ToJson(this._endPositon)
                },
                { 
                    this.T(SaveLoadItem.SPREADTIME),
                    this._spreadTime
                },
                { 
                    this.T(SaveLoadItem.TIMECOUNTER),
                    this._timeCounter
                }
            };
        }

        /// <summary>
        /// Keys are the enum's integer value as text, "0" to "3", so reordering SaveLoadItem would
        /// make existing saves read the wrong fields.
        /// </summary>
        private string T(SaveLoadItem item)
        {
            return ((int) item).ToString();
        }

        private void Update()
        {
            this._UpdatePosition();
        }

        private void _UpdatePosition()
        {
            // The object moves only while 0 < counter ≤ spreadTime. A fresh effect starts at 0, so
            // it stays at the start for its first frame, and once the time runs out it stays where
            // the last step left it.
            if (((this._speed > 0f) && (this._timeCounter > 0f)) && (this._timeCounter <= this._spreadTime))
            {
                float vfxSpreadDecay = DisasterManager.Instance.vfxSpreadDecay;
                Vector3 vector = (Vector3) ((this._startPosition + this._endPositon) / 2f);
                Vector3 vector2 = (Vector3) (this._startPosition - (vector * vfxSpreadDecay));
                Vector3 vector3 = (Vector3) (this._endPositon - (vector * vfxSpreadDecay));
                // Both endpoints are shifted by midpoint × decay before the Slerp, and midpoint ×
                // (1 − decay) is added back afterwards. Example: decay 0.5, start (2,0,0) and end
                // (0,2,0) give midpoint (1,1,0) and an arc from (1.5,−0.5,0) to (−0.5,1.5,0);
                // adding (0.5,0.5,0) at t = 0 gives (2,0,0), the start.
                Vector3 vector4 = Vector3.Slerp(vector2, vector3, this._timeCounter / ((float) this._spreadTime));
                base.transform.position = (Vector3) (vector4 + (vector * (1f - vfxSpreadDecay)));
            }
            // The counter advances every frame, even outside the moving range, and uses
            // TimeManager's delta rather than Unity's.
            this._timeCounter += TimeManager.Instance.deltaTime;
        }

        private enum SaveLoadItem
        {
            STARTPOSITION,
            ENDPOSITION,
            SPREADTIME,
            TIMECOUNTER
        }
    }
}
