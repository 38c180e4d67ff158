/*
 * Lets the player plot a path for a disaster by dragging over the sea, moves the disaster along
 * that path each frame, and saves and restores the paths. Each disaster unique id maps to a
 * DisasterTrackLine that holds the path points; track lines are pooled as children of
 * DisasterManager's DisasterTrackRoot and are hidden rather than destroyed. Drag begin, drag and
 * end build the path as great-circle points at radius 63.71 around the planet and then trim it.
 * Update follows the path and turns the camera while the cursor is near the edge of the view.
 * CreateDisasterTrackLine must have run for an id before Move, ApplyPath or the drag methods,
 * because they index the dictionary directly.
 */
using System;
using System.Collections.Generic;
using Assets.Script.Cameras;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.SaveLoad;
using Assets.Script.Skill;
using Assets.Script.UI;
using Assets.Script.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;

namespace Assets.Script.Data {
    public class DisasterController : MonoBehaviour, ISerializableData {
        /// <summary>
        /// Raised by OnPointerClick, OnPointerDown and OnPointerUp, with this controller as the
        /// first argument.
        /// </summary>
        public event Callback<DisasterController, PointerEventData> onPointerClick;
        public event Callback<DisasterController, PointerEventData> onPointerDown;
        public event Callback<DisasterController, PointerEventData> onPointerUp;
        /// <summary>
        /// Looked up lazily from WorldManager's sea object and cached; while no sea object exists
        /// it stays null and the lookup is tried again on the next access.
        /// </summary>
        public Collider seaCollider {
            get {
                if (_seaCollider == null) {
                    GameObject seaObj = WorldManager.Instance.GetSeaObject();
                    if (seaObj != null) {
                        _seaCollider = seaObj.GetComponent<Collider>();
                    }
                }
                return _seaCollider;
            }
        }
        /// <summary>
        /// Largest angle, in radians, between neighbouring path points; arcs are cut into
        /// RoundToInt(arc / 0.01) pieces, so an arc of 0.034 becomes 3 points.
        /// </summary>
        private const float MIN_SUB_ARC = 0.01f;
        /// <summary>
        /// Last screen position seen by the drag methods; ProcessAutoMove reuses it every frame,
        /// because the cursor may stay still while the camera moves under it.
        /// </summary>
        private Vector3 _cursorPos = Vector3.zero;
        /// <summary>
        /// Disaster that Update moves; it is set by OnInit or by Deserialize.
        /// </summary>
        private Assets.Script.Skill.DisasterBase _onControlDisaster = null;
        private Collider _seaCollider = null;
        /// <summary>
        /// Maps a disaster unique id to its track line; removing an entry only hides the line, so
        /// it can be reused.
        /// </summary>
        private Dictionary<int, DisasterTrackLine> _trackDictionary = new Dictionary<int, DisasterTrackLine>();
        private void OnDestroy () {
            _DestroyDisasterTracks();
        }

        /// <summary>
        /// Hides every tracked line, which returns it to the pool, and then empties the map.
        /// </summary>
        private void _DestroyDisasterTracks() {
            foreach (DisasterTrackLine track in _trackDictionary.Values) {
                if (track != null) {
                    this.DestroyDisasterTrackLine(track);
                }
            }
            _trackDictionary.Clear();
        }

        /// <summary>
        /// Does nothing for an id that has no track.
        /// </summary>
        public void DestroyDisasterTrack(int disasterUniqueId) {
            if (_trackDictionary.ContainsKey(disasterUniqueId)) {
                this.DestroyDisasterTrackLine(_trackDictionary[disasterUniqueId]);
                _trackDictionary.Remove(disasterUniqueId);
            }
        }

        /// <summary>
        /// Replaces the whole path: indices are reset and the path cleared, then arcs run from
        /// `from` to toList[0] and on through each later pair. toList must not be empty. A segment
        /// stops at its first unavailable position, but the next segment is still built from its
        /// own start point.
        /// </summary>
        public void Move(DisasterBase disaster, Vector3 from, List<Vector3> toList) {
            int uniqueId = disaster.UniqueId;
            _trackDictionary[uniqueId].TrackIndex = 0;
            _trackDictionary[uniqueId].TrackInvalidIndex = -1;
            _trackDictionary[uniqueId].ClearTrackPath();
            _DoMove(disaster, from, toList[0]);
            for (int i = 0; i < toList.Count - 1; i++) {
                Vector3 prevPos = toList[i];
                Vector3 pos = toList[i + 1];
                _DoMove(disaster, prevPos, pos);
            }
        }

        /// <summary>
        /// Starts drawing at the disaster's current index and passes the range up to the last
        /// point, together with the invalid index, to the track line.
        /// </summary>
        public void ApplyPath(DisasterBase disaster) {
            Vector3 planetPos = WorldManager.Instance.m_planetEarth.position;
            _trackDictionary[disaster.UniqueId].TrackBeginIndex = _trackDictionary[disaster.UniqueId].TrackIndex;
            _trackDictionary[disaster.UniqueId].ApplyPath(planetPos, _trackDictionary[disaster.UniqueId].TrackBeginIndex, _trackDictionary[disaster.UniqueId].GetTrackPath().Count - 1, _trackDictionary[disaster.UniqueId].TrackInvalidIndex);
        }

        /// <summary>
        /// A null listener returns before anything is stored, so no disaster is controlled and no
        /// track is created. The pointer down and pointer up handlers subscribed here are empty.
        /// </summary>
        public void OnInit (InputListener listener, int uniqueId, Assets.Script.Skill.DisasterBase disaster) {
            if (listener == null) {
                return;
            }
            listener.onPointerDown += OnPointerDownDisaterInternal;
            listener.onPointerUp += OnPointerUpDisaterInternal;
            listener.onPointerClick += OnPointerClickDisaterInternal;
            listener.onBeginDrag += OnBeginDrag;
            listener.onDrag += OnDrag;
            listener.onEndDrag += OnEndDrag;
            this._onControlDisaster = disaster;
            CreateDisasterTrackLine(uniqueId);
        }

        /// <summary>
        /// Returns the existing line for a known id. Otherwise it reuses the first inactive child
        /// of DisasterTrackRoot, which only gets Reset, or it builds a new one. A new line is named
        /// after the child count before it is added (3 children gives "DisasterTrack-3"), put on
        /// the "Disaster" layer, and initialised with the valid and invalid materials and 1.2.
        /// </summary>
        public DisasterTrackLine CreateDisasterTrackLine (int diasterUniqueId) {
            if (_trackDictionary.ContainsKey(diasterUniqueId)) {
                return _trackDictionary[diasterUniqueId];
            }
            DisasterTrackLine trackLine = null;
            Transform child = null;
            int count = DisasterManager.Instance.DisasterTrackRoot.childCount;
            for (int i = 0; i < count; i++) {
                child = DisasterManager.Instance.DisasterTrackRoot.GetChild(i);
                // An inactive child is free, because DestroyDisasterTrackLine only deactivates
                // lines.
                if (!child.gameObject.activeSelf) {
                    trackLine = child.GetComponent<DisasterTrackLine>();
                    child.gameObject.SetActive(true);
                    trackLine.Reset();
                    break;
                }
            }
            if (trackLine == null) {
                GameObject obj = new GameObject(string.Format("DisasterTrack-{0}", count));
                obj.gameObject.layer = LayerMask.NameToLayer ("Disaster");
                trackLine = obj.AddComponent<DisasterTrackLine>();
                trackLine.transform.SetParent(DisasterManager.Instance.DisasterTrackRoot, false);
                trackLine.Initialize(DisasterManager.Instance.MatDisasterTrackValid, DisasterManager.Instance.MatDisasterTrackInvalid, 1.2f);
            }
            _trackDictionary.Add(diasterUniqueId, trackLine);
            trackLine.gameObject.SetActive(true);
            return trackLine;
        }

        /// <summary>
        /// Deactivates the line instead of destroying it, so CreateDisasterTrackLine can pick it up
        /// again.
        /// </summary>
        public void DestroyDisasterTrackLine(DisasterTrackLine line) {
            if (line == null) {
                return;
            }
            line.gameObject.SetActive(false);
        }

        /// <summary>
        /// Resets and hides every child of the track root, whether or not it is in the map, then
        /// empties the map; every child is expected to carry a DisasterTrackLine.
        /// </summary>
        public void ResetDisasterTrackLines() {
            DisasterTrackLine trackLine = null;
            Transform child = null;
            int count = DisasterManager.Instance.DisasterTrackRoot.childCount;
            for (int i = 0; i < count; i++) {
                child = DisasterManager.Instance.DisasterTrackRoot.GetChild(i);
                trackLine = child.GetComponent<DisasterTrackLine>();
                trackLine.Reset();
                trackLine.gameObject.SetActive(false);
            }
            this._trackDictionary.Clear();
        }

        /// <summary>
        /// Moves the disaster velocity * deltaTime along its path this frame. Starting from its
        /// current position, it uses up whole segments and advances TrackIndex until the rest of
        /// the budget fits inside one segment, then stops partway along it. For example, velocity 2
        /// and deltaTime 0.5 give a budget of 1; a point 0.4 away is reached, and the disaster ends
        /// 0.6 along the next segment.
        /// </summary>
        private void ProcessMovePath (DisasterBase disaster) {
            int uniqueId = disaster.UniqueId;
            if (!_trackDictionary.ContainsKey(uniqueId)) {
                return;
            }
            // An index outside the path, for example on an empty path after ClearTrackPath, means
            // there is nothing to follow.
            if (_trackDictionary[uniqueId].TrackIndex < 0 || _trackDictionary[uniqueId].TrackIndex >= _trackDictionary[uniqueId].GetTrackPath().Count) {
                return;
            }
            Vector3 planetPos = WorldManager.Instance.m_planetEarth.position;
            Vector3 prevPosition = disaster.transform.position;
            Vector3 nextPosition = _trackDictionary[uniqueId].GetTrackPath()[_trackDictionary[uniqueId].TrackIndex];
            float totalVelocity = disaster.velocity * TimeManager.Instance.deltaTime;
            float travelDistance = 0f;
            _trackDictionary[uniqueId].TrackBeginIndex = _trackDictionary[uniqueId].TrackIndex;
            while (travelDistance < totalVelocity) {
                nextPosition = _trackDictionary[uniqueId].GetTrackPath()[_trackDictionary[uniqueId].TrackIndex];
                Vector3 from = nextPosition - prevPosition;
                float pathDistance = from.magnitude;
                float subVelocity = totalVelocity - travelDistance;
                // The remaining budget ends inside this segment, so the disaster stops on the
                // segment line.
                if (pathDistance >= subVelocity) {
                    prevPosition = prevPosition + from.normalized * subVelocity;
                    nextPosition = prevPosition;
                    // The slot before the target is overwritten with the stop point rather than a
                    // point being inserted; the path keeps its length and the drawn part starts at
                    // the disaster. At index 0 there is no earlier slot, so the begin index stays
                    // at 0.
                    if (_trackDictionary[uniqueId].TrackIndex > 0) {
                        _trackDictionary[uniqueId].GetTrackPath()[_trackDictionary[uniqueId].TrackIndex - 1] = prevPosition;
                        _trackDictionary[uniqueId].TrackBeginIndex = _trackDictionary[uniqueId].TrackIndex - 1;
                    }
                    break;
                } else {
                    travelDistance += pathDistance;
                    prevPosition = nextPosition;
                    if (_trackDictionary[uniqueId].TrackInvalidIndex < 0 && _trackDictionary[uniqueId].TrackIndex < _trackDictionary[uniqueId].GetTrackPath().Count - 1
                        || _trackDictionary[uniqueId].TrackInvalidIndex >= 0 && _trackDictionary[uniqueId].TrackIndex < _trackDictionary[uniqueId].TrackInvalidIndex - 1) {
                        _trackDictionary[uniqueId].TrackIndex++;
                        _trackDictionary[uniqueId].TrackBeginIndex = _trackDictionary[uniqueId].TrackIndex;
                    } else {
                        // The end of the usable path is reached; any leftover budget this frame is
                        // dropped.
                        break;
                    }
                }
            }
            // Faces the planet centre from the position before this frame's move, then takes the
            // new position.
            disaster.transform.LookAt(planetPos);
            disaster.transform.position = nextPosition;
            // Only enhanced disasters redraw their track each frame, starting from
            // TrackBeginIndex.
            if (disaster.enhanced) {
                _trackDictionary[disaster.UniqueId].ApplyPath(planetPos, _trackDictionary[disaster.UniqueId].TrackBeginIndex, _trackDictionary[disaster.UniqueId].GetTrackPath().Count - 1, _trackDictionary[disaster.UniqueId].TrackInvalidIndex);
            }
        }

        /// <summary>
        /// Runs only while the game state is GAME_ON; path following happens before the camera
        /// auto-move.
        /// </summary>
        void Update () {
            if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON) {
                return;
            }
            if (_onControlDisaster != null) {
                ProcessMovePath(_onControlDisaster);
                ProcessAutoMove(_onControlDisaster);
            }
        }

        /// <summary>
        /// Appends points along the great circle from `from` to `to` on the sphere of radius 63.71
        /// around the planet. The first point is one step past `from`, so the start is not
        /// repeated, and Max(1, ...) still adds `to` when the arc rounds to zero parts. The loop
        /// stops at the first position the disaster reports as unavailable.
        /// </summary>
        private void _DoMove (DisasterBase disaster, Vector3 from, Vector3 to) {
            int uniqueId = disaster.UniqueId;
            float minSubArc = MIN_SUB_ARC;
            Vector3 planetPos = WorldManager.Instance.m_planetEarth.position;
            Vector3 fromVec = (from - planetPos).normalized;
            Vector3 toVec = (to - planetPos).normalized;
            float arc = Mathf.Acos(Vector3.Dot(fromVec, toVec));
            int partCount = Mathf.Max(1, Mathf.RoundToInt(arc / minSubArc));
            float partProgress = 1.0f / partCount;
            Vector3 partVec = Vector3.one;
            for (int i = 0; i < partCount; i++) {
                partVec = Vector3.Slerp(fromVec, toVec, (i + 1) * partProgress);
                Vector3 partPosition = partVec * 63.71f + planetPos;
                if (!disaster.IsAvailablePosition(partPosition)) {
                    break;
                }
                _trackDictionary[uniqueId].InsertTrackPath(partPosition);
            }
        }

        /// <summary>
        /// While a drag is active, this checks where the last cursor position hits the sea. minArc
        /// = acos(63.71 / camera distance) is the angle at the planet centre between the camera
        /// axis and the horizon, so rate runs from 0 under the camera to 1 at the horizon. For
        /// example, a distance of 127.42 gives minArc 60 degrees, and a hit 40 degrees off the axis
        /// gives rate 0.67.
        /// </summary>
        private void ProcessAutoMove (DisasterBase disaster) {
            if (disaster == null || !disaster.IsDragging) {
                return;
            }
            Camera cam = CameraControl.Instance.targetCamera;
            Ray ray = cam.ScreenPointToRay(_cursorPos);
            RaycastHit hitInfo;
            if (!(seaCollider.Raycast(ray, out hitInfo, 10000f))) {
                return;
            }
            Vector3 vpCamPos = cam.ScreenToViewportPoint(this._cursorPos);
            Vector3 planetPos = WorldManager.Instance.m_planetEarth.position;
            Vector3 camPos = CameraControl.Instance.targetCamera.transform.position;
            Vector3 seaPos = hitInfo.point;
            Vector3 camPath = camPos - planetPos;
            float len = camPath.magnitude;
            float minArc = Mathf.Acos(63.71f / len);
            Vector3 camToBorder = seaPos - planetPos;
            float arc = Mathf.Acos(Vector3.Dot(camToBorder.normalized, camPath.normalized));
            float rate = arc / minArc;
            Rect rcCam = CameraControl.Instance.targetCamera.rect;
            float checkRange = 0.1f;
            // Triggers when the hit point is past 0.65 of the way to the horizon, or when the
            // cursor is within 0.1 of the bottom of the camera viewport.
            if (rate > 0.65f || (rate <= 0.65f && vpCamPos.y < rcCam.yMin + checkRange)) {
                Debug.Log(string.Format("{0}, {1}", rate, vpCamPos.y));
                Vector3 rotateNormal = Vector3.Cross(camPath, camToBorder);
                Vector3 camFrom = camToBorder;
                // Turns the hit direction by 10 degrees per second around the normal of the plane
                // through the camera axis and the hit point, using Unity's Time.deltaTime rather
                // than TimeManager.
                Vector3 camTo = Quaternion.AngleAxis(-10 * Time.deltaTime, rotateNormal) * camToBorder;
                this.AutoMove(disaster, camFrom, camTo);
            }
        }

        /// <summary>
        /// Moves the camera first, then casts a ray again from the same screen position, which now
        /// lands on a different sea point. The path is then extended to that point in the same way
        /// as DoOnDrag, so the path can keep growing while the cursor stays still. The path must
        /// hold at least one point, and availability is checked on DisasterManager's selected
        /// disaster rather than on the disaster passed in.
        /// </summary>
        private void AutoMove(DisasterBase disaster, Vector3 camfrom, Vector3 camto) {
            CameraControl.Instance.ChangeUnityCameraMove(camfrom, camto);
            Camera cam = CameraControl.Instance.targetCamera;
            Ray ray = cam.ScreenPointToRay(_cursorPos);
            RaycastHit hitInfo;
            if (!(seaCollider.Raycast(ray, out hitInfo, 10000f))) {
                return;
            }
            Vector3 planetPos = WorldManager.Instance.m_planetEarth.position;
            Vector3 seaPos = hitInfo.point;
            Vector3 toVec = (seaPos - planetPos).normalized;
            int pathLen = _trackDictionary[disaster.UniqueId].GetTrackPath().Count - 1;
            Vector3 lastPosition = _trackDictionary[disaster.UniqueId].GetTrackPath()[pathLen];
            Vector3 partPosition = toVec * 63.71f + planetPos;
            float minSubArc = MIN_SUB_ARC;
            Vector3 fromVec = (lastPosition - planetPos).normalized;
            float arc = Mathf.Acos(Vector3.Dot(fromVec, toVec));
            // Targets closer than MIN_SUB_ARC to the last point add nothing, which stops a still
            // cursor from stacking points.
            if (arc > minSubArc) {
                int partCount = Mathf.Max(1, Mathf.RoundToInt(arc / minSubArc));
                float partProgress = 1.0f / partCount;
                Vector3 partVec = Vector3.one;
                for (int i = 0; i < partCount; i++) {
                    partVec = Vector3.Slerp(fromVec, toVec, (i + 1) * partProgress);
                    partPosition = partVec * 63.71f + planetPos;
                    _trackDictionary[disaster.UniqueId].InsertTrackPath(partPosition);
                    _trackDictionary[disaster.UniqueId].TrackPathLen += (partPosition - lastPosition).magnitude;
                    lastPosition = partPosition;
                    if (_trackDictionary[disaster.UniqueId].TrackInvalidIndex < 0) {
                        if (_trackDictionary[disaster.UniqueId].TrackMaxPathLen < _trackDictionary[disaster.UniqueId].TrackPathLen || !DisasterManager.Instance.selectedDisaster.IsAvailablePosition(partPosition)) {
                            _trackDictionary[disaster.UniqueId].TrackInvalidIndex = _trackDictionary[disaster.UniqueId].GetTrackPath().Count - 1;
                        }
                    }
                }
            }
        }

        /// <summary>
        /// A click that ends a drag is ignored.
        /// </summary>
        public void OnPointerClick (PointerEventData eventData) {
            if (eventData.dragging) {
                return;
            }
            Debug.Log("OnPointerClick");
            if (onPointerClick != null) {
                onPointerClick(this, eventData);
            }
        }

        public void OnPointerDown (PointerEventData eventData) {
            Debug.Log("OnPointerDown");
            if (onPointerDown != null) {
                onPointerDown(this, eventData);
            }
        }

        public void OnPointerUp (PointerEventData eventData) {
            Debug.Log("OnPointerUp");
            if (onPointerUp != null) {
                onPointerUp(this, eventData);
            }
        }

        /// <summary>
        /// Drag handlers act on DisasterManager's selected disaster, not on the controlled
        /// disaster, and only when it is interactable and enhanced and the game state is GAME_ON.
        /// </summary>
        public void OnBeginDrag (PointerEventData eventData) {
            if (DisasterManager.Instance.selectedDisaster == null) { return; }
            if (!DisasterManager.Instance.selectedDisaster.interactable) { return; }
            if (!DisasterManager.Instance.selectedDisaster.enhanced) { return; }
            if (TimeManager.Instance.GetGameState() != TimeManager.EGameState.GAME_ON) { return; }
            this.DoBeginDrag(DisasterManager.Instance.selectedDisaster, eventData.position, eventData.pressEventCamera);
        }

        /// <summary>
        /// Starts a new path; if the press misses the sea, dragging never starts and the old path
        /// is kept. The path is cleared and filled from the disaster's position to the hit point.
        /// Only availability, not length, marks the invalid index here, and only the first
        /// offending point is marked.
        /// </summary>
        public void DoBeginDrag (DisasterBase disaster, Vector3 position, Camera pressEventCamera) {
            Ray ray = pressEventCamera.ScreenPointToRay(position);
            RaycastHit hitInfo;
            if (!(seaCollider.Raycast(ray, out hitInfo, 10000f))) {
                return;
            }
            disaster.IsDragging = true;
            _trackDictionary[disaster.UniqueId].ClearTrackPath();
            _trackDictionary[disaster.UniqueId].TrackIndex = 0;
            _trackDictionary[disaster.UniqueId].TrackInvalidIndex = -1;
            _trackDictionary[disaster.UniqueId].TrackPathLen = 0;
            // The length limit is the distance the disaster can cover in its lifetime; velocity 2
            // and lifeTime 30 allow 60 units of path.
            _trackDictionary[disaster.UniqueId].TrackMaxPathLen = DisasterManager.Instance.selectedDisaster.velocity * DisasterManager.Instance.selectedDisaster.lifeTime;
            Vector3 planetPos = WorldManager.Instance.m_planetEarth.position;
            Vector3 seaPos = hitInfo.point;
            this._cursorPos = position;
            Vector3 lastPosition = disaster.transform.position;
            float minSubArc = MIN_SUB_ARC;
            Vector3 fromVec = (lastPosition - planetPos).normalized;
            Vector3 toVec = (seaPos - planetPos).normalized;
            float arc = Mathf.Acos(Vector3.Dot(fromVec, toVec));
            int partCount = Mathf.Max(1, Mathf.RoundToInt(arc / minSubArc));
            float partProgress = 1.0f / partCount;
            Vector3 partVec = Vector3.one;
            for (int i = 0; i < partCount; i++) {
                partVec = Vector3.Slerp(fromVec, toVec, (i + 1) * partProgress);
                seaPos = partVec * 63.71f + planetPos;
                _trackDictionary[disaster.UniqueId].InsertTrackPath(seaPos);
                _trackDictionary[disaster.UniqueId].TrackPathLen += (seaPos - lastPosition).magnitude;
                lastPosition = seaPos;
                if (_trackDictionary[disaster.UniqueId].TrackInvalidIndex < 0 && !DisasterManager.Instance.selectedDisaster.IsAvailablePosition(seaPos)) {
                    _trackDictionary[disaster.UniqueId].TrackInvalidIndex = _trackDictionary[disaster.UniqueId].GetTrackPath().Count - 1;
                }
            }
        }

        public void OnDrag (PointerEventData eventData) {
            if (!DisasterManager.Instance.selectedDisaster) { return; }
            if (!DisasterManager.Instance.selectedDisaster.IsDragging || !DisasterManager.Instance.selectedDisaster.interactable || !DisasterManager.Instance.selectedDisaster.enhanced) { return; }
            this.DoOnDrag(DisasterManager.Instance.selectedDisaster, eventData.position, eventData.pressEventCamera);
        }

        /// <summary>
        /// Extends the path from its last point to the new sea hit; the path must be non-empty,
        /// which DoBeginDrag ensures. Once the invalid index is set, it stays at the first point
        /// that went past TrackMaxPathLen or was unavailable, and later points are still added
        /// until DoEndDrag trims them.
        /// </summary>
        public void DoOnDrag (DisasterBase disaster, Vector3 position, Camera pressEventCamera) {
            Ray ray = pressEventCamera.ScreenPointToRay(position);
            RaycastHit hitInfo;
            if (!(seaCollider.Raycast(ray, out hitInfo, 10000f))) {
                return;
            }
            Vector3 planetPos = WorldManager.Instance.m_planetEarth.position;
            Vector3 lastPosition = _trackDictionary[disaster.UniqueId].GetTrackPath()[_trackDictionary[disaster.UniqueId].GetTrackPath().Count - 1];
            Vector3 seaPos = hitInfo.point;
            this._cursorPos = position;
            float minSubArc = MIN_SUB_ARC;
            Vector3 fromVec = (lastPosition - planetPos).normalized;
            Vector3 toVec = (seaPos - planetPos).normalized;
            float arc = Mathf.Acos(Vector3.Dot(fromVec, toVec));
            if (arc > minSubArc) {
                int partCount = Mathf.Max(1, Mathf.RoundToInt(arc / minSubArc));
                float partProgress = 1.0f / partCount;
                Vector3 partVec = Vector3.one;
                for (int i = 0; i < partCount; i++) {
                    partVec = Vector3.Slerp(fromVec, toVec, (i + 1) * partProgress);
                    seaPos = partVec * 63.71f + planetPos;
                    _trackDictionary[disaster.UniqueId].InsertTrackPath(seaPos);
                    _trackDictionary[disaster.UniqueId].TrackPathLen += (seaPos - lastPosition).magnitude;
                    lastPosition = seaPos;
                    if (_trackDictionary[disaster.UniqueId].TrackInvalidIndex < 0) {
                        if (_trackDictionary[disaster.UniqueId].TrackMaxPathLen < _trackDictionary[disaster.UniqueId].TrackPathLen || !DisasterManager.Instance.selectedDisaster.IsAvailablePosition(seaPos)) {
                            _trackDictionary[disaster.UniqueId].TrackInvalidIndex = _trackDictionary[disaster.UniqueId].GetTrackPath().Count - 1;
                        }
                    }
                }
            }
        }

        public void OnEndDrag (PointerEventData eventData) {
            if (DisasterManager.Instance.selectedDisaster == null) { return; }
            if (!DisasterManager.Instance.selectedDisaster.interactable) { return; }
            if (!DisasterManager.Instance.selectedDisaster.enhanced) { return; }
            this.DoEndDrag(DisasterManager.Instance.selectedDisaster, eventData.position);
        }

        /// <summary>
        /// Removes everything from the first invalid point to the end; with 40 points and invalid
        /// index 25, 15 points are removed, leaving 0 to 24. The invalid index stays 25, so
        /// ProcessMovePath still stops at point 24, now the last one.
        /// </summary>
        public void DoEndDrag (DisasterBase disaster, Vector3 position) {
            disaster.IsDragging = false;
            this._cursorPos = position;
            if (_trackDictionary[disaster.UniqueId].TrackInvalidIndex >= 0) {
                _trackDictionary[disaster.UniqueId].RemoveTrackPathRange(_trackDictionary[disaster.UniqueId].TrackInvalidIndex, _trackDictionary[disaster.UniqueId].GetTrackPath().Count - _trackDictionary[disaster.UniqueId].TrackInvalidIndex);
            }
        }

        /// <summary>
        /// Clears the selection and unsubscribes itself, so it acts on at most one world click per
        /// subscription.
        /// </summary>
        void OnClickWorldMap(object sender, ClickOnWorldEventArgs args) {
            if (DisasterManager.Instance.selectedDisaster == null)
                return;
            DisasterManager.Instance.selectedDisaster = null;
            EventManager.Instance.OnClickWorld -= OnClickWorldMap;
        }

        void OnPointerDownDisaterInternal(PointerEventData eventData) {
        }
        
        void OnPointerUpDisaterInternal(PointerEventData eventData) {
        }
        
        /// <summary>
        /// The (object) cast tests for a plain null reference rather than Unity's overloaded
        /// equality. The info panel opens in Normal mode for an enhanced disaster and in First mode
        /// otherwise. Clicking the disaster that is already selected only reopens the panel.
        /// </summary>
        void OnPointerClickDisaterInternal(PointerEventData eventData) {
            DisasterBase disaster = eventData.pointerPress.GetComponent<DisasterBase>();
            if ((object)disaster == null || !disaster.interactable || eventData.dragging) {
                return;
            }
            (UIManager.Instance.ShowPanel(UIPanelType.InGame_DisasterInfo, true, false) as Panel_DisasterInfo).SetInfo(disaster.enhanced ? Panel_DisasterInfo.EMode.Normal : Panel_DisasterInfo.EMode.First, disaster);
            if (disaster != DisasterManager.Instance.selectedDisaster) {
                DisasterManager.Instance.selectedDisaster = disaster;
                return;
            }
        }

        /// <summary>
        /// T writes each member as its integer, so the saved keys are "0" to "5"; reordering or
        /// inserting members changes the keys that Deserialize reads.
        /// </summary>
        private enum SaveLoadItem {
            TRACKBEGININDEX,
            TRACKINDEX,
            TRACKINVALIDINDEX,
            DISASTERPOSITION,
            TRACKPATHLIST,
            TRACKLIST
        }

        private string T(SaveLoadItem item) {
            return ((int)item).ToString();
        }

        /// <summary>
        /// Writes one entry per track: "K" holds the id as a string, and "V" holds the three
        /// indices, the disaster's position and every path point in order. Each id must resolve to
        /// a live disaster through GetDisasterByUniqueId. TrackPathLen and TrackMaxPathLen are not
        /// saved.
        /// </summary>
        public virtual Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            List<object> trackData = new List<object>();
            foreach (KeyValuePair<int, DisasterTrackLine> pair in _trackDictionary) {
                Dictionary<string, object> disData = new Dictionary<string, object>();
                disData["K"] = pair.Key.ToString();
                Dictionary<string, object> trackLineData = new Dictionary<string, object>();
                trackLineData.Add(T(SaveLoadItem.TRACKBEGININDEX), pair.Value.TrackBeginIndex);
                trackLineData.Add(T(SaveLoadItem.TRACKINDEX), pair.Value.TrackIndex);
                trackLineData.Add(T(SaveLoadItem.TRACKINVALIDINDEX), pair.Value.TrackInvalidIndex);
                trackLineData.Add(T(SaveLoadItem.DISASTERPOSITION), DisasterManager.Instance.GetDisasterByUniqueId(pair.Key).transform.position.ToJsonObj());
                List<object> trackPositionData = new List<object>();
                for (int i = 0; i < pair.Value.GetTrackPath().Count; i++) {
                    trackPositionData.Add(pair.Value.GetTrackPath()[i].ToJsonObj());
                }
                trackLineData.Add(T(SaveLoadItem.TRACKPATHLIST), trackPositionData);
                disData["V"] = trackLineData;
                trackData.Add(disData);
            }
            data[T(SaveLoadItem.TRACKLIST)] = trackData;
            return data;
        }
        
        /// <summary>
        /// Returns all current tracks to the pool, then recreates one track per saved id, restores
        /// its indices, moves its disaster, and appends the saved points in order. Finally the
        /// DisasterBase on this GameObject becomes the controlled disaster.
        /// </summary>
        public virtual void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            this._DestroyDisasterTracks();
            List<object> trackData = data[T(SaveLoadItem.TRACKLIST)] as List<object>;
            for (int i = 0; trackData != null && i < trackData.Count; i++) {
                object item = trackData[i];
                Dictionary<string, object> disData = item as Dictionary<string, object>;
                // Convert.ToInt32 parses the string key that Serialize wrote.
                int disasterUniqueId = Convert.ToInt32(disData["K"]);
                CreateDisasterTrackLine(disasterUniqueId);
                Dictionary<string, object> trackLineData = disData["V"] as Dictionary<string, object>;
                _trackDictionary[disasterUniqueId].TrackBeginIndex = Convert.ToInt32(trackLineData[T(SaveLoadItem.TRACKBEGININDEX)]);
                _trackDictionary[disasterUniqueId].TrackIndex = Convert.ToInt32(trackLineData[T(SaveLoadItem.TRACKINDEX)]);
                _trackDictionary[disasterUniqueId].TrackInvalidIndex = Convert.ToInt32(trackLineData[T(SaveLoadItem.TRACKINVALIDINDEX)]);
                Vector3 disasterPosition = (trackLineData[T(SaveLoadItem.DISASTERPOSITION)] as Dictionary<string, object>).ToVector3();
                Assets.Script.Skill.DisasterBase disaster = DisasterManager.Instance.GetDisasterByUniqueId(disasterUniqueId);
                disaster.transform.position = disasterPosition;
                List<object> trackPositionData = trackLineData[T(SaveLoadItem.TRACKPATHLIST)] as List<object>;
                for (int j = 0; trackPositionData != null && j < trackPositionData.Count; j++) {
                    Vector3 trackPosition = (trackPositionData[j] as Dictionary<string, object>).ToVector3();
                    _trackDictionary[disasterUniqueId].InsertTrackPath(trackPosition);
                }
            }
            this._onControlDisaster = GetComponent<Assets.Script.Skill.DisasterBase>();
        }
    }
}
