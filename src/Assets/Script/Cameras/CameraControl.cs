/*
 * Keeps a camera orbiting a sphere centred on EarthCenterPosition. The container stays
 * CameraDistanceFromEarth from the centre and faces it, field of view acts as zoom, and the child
 * camera's local height and a pitch tilt are derived from that FOV. An outside caller runs
 * OnUpdate each frame. OnUpdate either advances a scripted move toward _cameraTargetPos and
 * _cameraTargetSize (set by the look-at, release, ability-page and sea-level methods) or reads
 * touches through an IDLE/MOVE/ZOOM state machine with inertia and FOV spring-back. Reset must
 * follow Start and Initialize, because it configures the cameras Start creates and stops the shake
 * component Initialize adds.
 */
using UnityEngine;
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Skill;
using System.Collections;
using UnityEngine.EventSystems;
using Assets.Script.UI;
using Assets.Script.Localization;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using System;
using System.Collections.Generic;

namespace Assets.Script.Cameras
{
    /// <summary>
    /// Works as a singleton: Awake keeps the first instance and removes any later component. Most
    /// methods assume posObj, cameraShake and the extra cameras already exist, so they may only run
    /// after Start, Initialize and Reset.
    /// </summary>
    public class CameraControl : MonoBehaviour
    {
        /// <summary>
        /// Picks which camera UpdateCameraCullingMask edits. SkyCamera has no case there, so
        /// passing it only logs a warning.
        /// </summary>
        public enum ECameraType
        {
            EarthCamera,
            SkyCamera,
            UICamera,
            OverlayCamera,
            EarthUICamera
        }

        /// <summary>
        /// The touch gesture state read by UpdateCameraOnMobile. UpdateCameraPosition forces it
        /// back to IDLE so a scripted move never resumes a half-finished gesture.
        /// </summary>
        private enum Status
        {
            IDLE,
            MOVE,
            ZOOM
        }

        /// <summary>
        /// 海平面上升土地毁灭城市
        /// </summary>
        public List<int> SeaLevelRisingDestroyCity1;
        /// <summary>
        /// Source node ids for the second flood sequence, which starts from block 6010.
        /// SeaLevelRisingCityDestroy walks this list in order, and the last entry is the city whose
        /// destruction ends the sequence.
        /// </summary>
        public List<int> SeaLevelRisingDestroyCity2;

        /// <summary>
        /// Seconds passed to each city's DestroyCityCountDown coroutine when the flood reaches it.
        /// </summary>
        [SerializeField]
        private float _timeDestroyCityCountDown = 1.5f;//城市被淹没的倒计时时间

        /// <summary>
        /// Set by SetCameraPositionForSeaLevelRising and SetTargetPositionForSeaLevelRising, and
        /// cleared by UpdateCameraPosition on arrival. While it is true, OnUpdate runs only the
        /// scripted move and ignores touches. The sea-level coroutines poll it to learn when the
        /// camera has arrived.
        /// </summary>
        private bool _IsInSeaLevelRisingMove;//序列动画移动中
        /// <summary>
        /// Units per second for sea-level moves. UpdateCameraPosition multiplies it by 1.8 while
        /// the container is more than 0.8 times this value away from both the current and the
        /// previous target. With 25 that threshold is 20 units.
        /// </summary>
        public float seaLevelRisingMovingSpeed = 25;//序列动画移动速度
        public float seaLevelRisingFOV = 15;//海平面上升FOV
        public float cityDestroyInterval = 0.4f;//城市破坏间隔

        /// <summary>
        /// Allowed range, x to y, for the dot product of world up and the container's forward
        /// vector while rotation lock is on. With the default (0, 0), only a forward vector with no
        /// vertical component is inside the range.
        /// </summary>
        public Vector2 rotationLockLimitVertical = new Vector2(0, 0);//转动相机限制

        /// <summary>
        /// Scratch object created by Reset. Zoom, frozen FOV spring-back, the ability page, UI
        /// moves and sea-level targeting build their next pose on it before copying it to the
        /// container, so those calls need Reset to have run first.
        /// </summary>
        GameObject posObj;

        /// <summary>
        /// Camera container.
        /// </summary>
        public GameObject cameraContainer;
        /// <summary>
        /// Audio listener object.
        /// </summary>
        public GameObject AudioListenerObj;
        /// <summary>
        /// Target camera, which renderers the scene.
        /// </summary>
        public Camera targetCamera;

        //StartPos
        public Vector3 standardPos = new Vector3(0, 0, -130);
        /// <summary>
        /// Used with MinSize and MaxSize to map FOV to the target camera's local y: y = (MaxSize -
        /// fov) / (MaxSize - MinSize) * maxCameraY - startCameraY. With the defaults, FOV 110 gives
        /// -10, FOV 75 gives 5 and FOV 40 gives 20.
        /// </summary>
        public float startCameraY = 10f;
        public float maxCameraY = 30f;

        /// <summary>
        /// Lower limits on the position and FOV speeds that UpdateCameraPosition computes, so short
        /// moves still finish promptly.
        /// </summary>
        public float moveMinSpeed = 24f;
        public float sizeMinSpeed = 16f;
        /// <summary>
        /// Degrees per second used by UpdateCameraPosition to turn the container's roll back to
        /// zero when rotation lock is on.
        /// </summary>
        public float rotateSpeed = 120f;
        /// <summary>
        /// Durations that UpdateCameraPosition divides distances by to get speeds: tutorial moves
        /// use the first, camera operations and sea-level FOV changes use the second.
        /// </summary>
        public float tutorialMoveTime = 2.5f;
        public float normalMoveTime = 1f;
        public float zoomRateFingerTouch = 1.0f;
        public float zoomRateMouseClick = 1.0f;
        /// <summary>
        /// The normal FOV range in degrees. Pinching may go past it by flexibleFovRatio, and
        /// UpdateSafeFov then eases the FOV back inside once the finger lifts.
        /// </summary>
        public float MinSize = 40f;
        public float MaxSize = 110f;

        /// <summary>
        /// The skybox camera.
        /// </summary>
        public Camera skyCamera;
        /// <summary>
        /// The UI camera, which renderers UI&&Billboards.
        /// </summary>
        public Camera uiCamera;
        /// <summary>
        /// The over lay camera.
        /// </summary>
        public Camera overlayCamera;

        /// <summary>
        /// earth UI camera
        /// </summary>
        public Camera earthUICamera;

        /// <summary>
        /// earth popup UI camera
        /// </summary>
        public Camera popupCamera;

        //Earth.
        public Vector3 EarthCenterPosition = Vector3.zero;
        /// <summary>
        /// Radius of the sphere the container stays on. Almost every rotation is followed by
        /// setting the position to centre minus forward times this value, so the container remains
        /// on the sphere facing the centre.
        /// </summary>
        public float CameraDistanceFromEarth = 100.0f;

        [HideInInspector]
        public bool InSightseeing = false;
        /// <summary>
        /// Degrees of overshoot allowed past MinSize and MaxSize (or past the locked FOV while
        /// frozen), so the defaults allow 35 to 115 during a pinch.
        /// </summary>
        public float flexibleFovRatio = 5.0f;
        /// <summary>
        /// Rate of UpdateSafeFov's exponential return. At 3 and 60 fps, an FOV of 115 against
        /// MaxSize 110 moves 5 * 3 / 60 = 0.25 degrees in the first frame.
        /// </summary>
        public float FovBackToNormalSpeed = 3.0f;

        /// <summary>
        /// Container position recorded at the start of OnUpdate and compared at the end of the
        /// input path to set _isCameraMoving.
        /// </summary>
        Vector3 last_CamePos;
        float last_CameSize;

        private Vector3 lastTouchPoint = Vector2.zero;

        /// <summary>
        /// Distance between two fingers divided by the screen diagonal on the previous frame. Pinch
        /// zoom uses only the change in this value.
        /// </summary>
        private float _lastZoomDistance = 0f;
        /// <summary>
        /// Previous pinch midpoint. _updateZoomData refreshes it, and pinch panning compares the
        /// current midpoint with it.
        /// </summary>
        private Vector3 _lastFocusPosition = Vector2.zero;
        private Vector2 _lastTouchPositionA = Vector2.zero;
        private Vector2 _lastTouchPositionB = Vector2.zero;
        /// <summary>
        /// Starts at -1 so the first OnUpdate always refreshes the pinch and rotate baselines.
        /// </summary>
        private int _lastTouchCount = -1;

        /// <summary>
        /// World up. Its dot product with the container's forward vector measures tilt for rotation
        /// lock, and it becomes the rotation axis when a drag is limited to horizontal movement.
        /// </summary>
        private Vector3 _earthNormal = new Vector3(0, 1, 0);
        /// <summary>
        /// Set once a gesture has actually moved, zoomed or rolled the camera. OnStatusZoomMobile
        /// uses it to stay in ZOOM while any finger is still down, and IDLE clears it.
        /// </summary>
        private bool _isInCameraControl = false;
        private Status currentStatus = Status.IDLE;



        /// <summary>
        /// Inertia decays by this fraction per second. At 60 fps the angle shrinks by 10/60 each
        /// frame, so 3 degrees becomes 2.5, then about 2.08.
        /// </summary>
        public float inertiaAttenuation = 10f;

        /// <summary>
        /// True while the first touch is active. OnUpdate compares it with the previous frame to
        /// find press and release edges.
        /// </summary>
        bool _lastMouseDown = false;
        /// <summary>
        /// Recomputed only on press and release edges. A touch that began on UI or on a selected
        /// disaster therefore blocks camera input until the finger lifts.
        /// </summary>
        bool _IsCameraForbbitedForUI = false;

        bool _IsTutorialFreezeMove = false;

        bool _IsInTutorialMoving = false;

        bool _IsInCameraOperation = false;

        bool _IsInUICameraMoving = false;

        bool _IsUICameraShowing = false;

        /// <summary>
        /// FOV the camera widens to when the ability page opens. It is above MaxSize, and
        /// CameraUpdateY shifts the viewport in step with it.
        /// </summary>
        public float AbilityUiCameraFov = 120f;

        /// <summary>
        /// Viewport x offset reached when the FOV equals AbilityUiCameraFov. CameraUpdateY scales
        /// it linearly from zero at MaxSize.
        /// </summary>
        public float AbilityUiCameraX = 30f;

        public float AbilityUiCameraY = 30f;

        /// <summary>
        /// Base of GetZoomAngleRatio, which multiplies the tilt angle. cameraZoomRotateY adds to it
        /// in proportion to the camera's local height.
        /// </summary>
        public float cameraZoomRotateX = 1.4f;

        public float cameraZoomRotateY = 0.5f;

        public float cameraZoomRotateZ = 25f;

        /// <summary>
        /// Tilt last computed by UpdateCameraRotateAngle. Zoom-related code rotates by its negative
        /// about the right axis to remove the old tilt before applying the new one.
        /// </summary>
        private float _CameraRotateAngle = 0f;

        //危机出现是否禁用触控
        public bool blockCameraInputWhenCameraOperating{
            get{ return _blockCameraInputWhenCameraOperating; }
            set{ _blockCameraInputWhenCameraOperating = value; }
        }

        bool _blockCameraInputWhenCameraOperating = false;

        /// <summary>
        /// Rotation axis of the last drag. UpdateInertia keeps turning the container about it after
        /// release.
        /// </summary>
        private Vector3 inertiaAxis = Vector3.zero;
        /// <summary>
        /// Set to 2 after each drag step so the first UpdateInertia after release averages the last
        /// two drag angles. UpdateInertia then zeroes it so the averaging happens only once.
        /// </summary>
        private float inertiaTime = 0.0f;
        private float inertiaLastAngle = 0.0f;
        private float inertiaAngle = 0.0f;

        /// <summary>
        /// Reused screen points and rays for FixLeftRight and FixTopBottom, so no new values are
        /// built each frame.
        /// </summary>
        Vector3 screenLeft = new Vector3();
        Vector3 screenRight = new Vector3();
        Vector3 screenTop = new Vector3();
        Vector3 screenBottom = new Vector3();
        Ray rayL = new Ray();
        Ray rayR = new Ray();
        Ray rayT = new Ray();
        Ray rayB = new Ray();
        /// <summary>
        /// Goal of the current scripted move. UpdateCameraPosition steps toward these and snaps to
        /// them on arrival.
        /// </summary>
        Vector3 _cameraTargetPos = new Vector3();
        float _cameraTargetSize;

        /// <summary>
        /// Start values of the scripted move, with the FOV clamped to MinSize..MaxSize. Speeds are
        /// derived from their distance to the target.
        /// </summary>
        Vector3 _cameraOriginalPos = new Vector3();
        float _cameraOriginalSize;
        /// <summary>
        /// Position the sea-level camera was at when its latest target was set. It is one of the
        /// two distances that decide the 1.8 speed boost.
        /// </summary>
        Vector3 _cameraLastTargetPos = new Vector3();
        /// <summary>
        /// Degrees per second for sightseeing rotation about world up. UpdateCameraPosition
        /// multiplies it by minSpeed when it orbits toward a target that lies far to the side.
        /// </summary>
        private float _sightseeingSpeed = 10.0f;

        [HideInInspector]
        public Vector3 vectorEarthToCamera = new Vector3();

        /// <summary>
        /// Static instance.
        /// </summary>
        private static CameraControl _instance = null;

        /// <summary>
        /// The instance.
        /// </summary>
        public static CameraControl Instance
        {
            // Null until Awake runs on the first instance, and cleared again when that instance is
            // destroyed.
            get { return _instance; }
        }

        /// <summary>
        /// True if game is in game; the camera data is only updated then.
        /// </summary>
        [HideInInspector]
        public bool IsInGame = false;

        /// <summary>
        /// View point value of the origin point of the earth, used for fix the camera position.
        /// </summary>
        [HideInInspector]
        public Vector3 ViewPointMax;

        /// <summary>
        /// True if the camera is currently moving
        /// </summary>
        private bool _isCameraMoving = false;

        /// <summary>
        /// True if the camera is currently moving
        /// </summary>
        public bool IsCameraMoving
        {
            // Set at the end of OnUpdate's input path by comparing positions. A frame that returns
            // early for a scripted move does not update it.
            get { return _isCameraMoving; }
        }

        /// <summary>
        /// Container position used by Reset. ReleaseCameraForLock also looks from here toward the
        /// centre to build its target pose.
        /// </summary>
        Vector3 startPos = new Vector3(309.0f, 199.0f, -338.0f);
        /// <summary>
        /// Container position used by SetLoadGamePos.
        /// </summary>
        Vector3 loadStartPos = new Vector3(-46, 312, -388);

        /// <summary>
        /// The camera shake.
        /// </summary>
        [HideInInspector]
        public CameraShake cameraShake = null;

        //是否在屏幕震动状态
        public bool IsInCameraShake
        {
            // While true, height changes are also written into the shake component's stored
            // original position, so the shake stays centred on the new height.
            get;set;
        }

        /// <summary>
        /// Run once when a tutorial move reaches its target. UpdateCameraPosition clears the field
        /// before invoking it.
        /// </summary>
        private System.Action OnTutorialMoveOver = null;

        /// <summary>
        /// Last FOV requested through the first SetCameraLookAt overload.
        /// </summary>
        public float SizeRecord = 0f;

        /// <summary>
        /// Culling mask saved by ShowAbilityPage and put back by HideAbilityPage.
        /// </summary>
        int _cullingMask = 0;
        /// <summary>
        /// rotationLock value saved when a sea-level sequence starts.
        /// _PopNewsWhenTheLastCityDestroyed restores it at the end.
        /// </summary>
        public bool originalLockType;

        /// <summary>
        /// Freezing captures the current FOV in _lockedFov. While frozen, drags are ignored, pinch
        /// zoom is clamped to _lockedFov ± flexibleFovRatio and UpdateSafeFov pulls the FOV back to
        /// _lockedFov. Reset writes the backing field directly, so _lockedFov stays as it was.
        /// </summary>
        public bool IsTutorialFreezeMove
        {
            get{ return _IsTutorialFreezeMove; }
            set{
                _IsTutorialFreezeMove = value;

                if (_IsTutorialFreezeMove) {
                    _lockedFov = targetCamera.fieldOfView;
                }
            }
        }

        /// <summary>
        /// Entering an operation stops inertia and switches TimeManager to LOGIC_PAUSE, remembering
        /// the previous state, unless the game has ended or logic is already paused. Leaving
        /// restores that state unless the game has ended. A GAME_ON restore is skipped while
        /// UIManager.NeedStopTime() is true.
        /// </summary>
        public bool IsInCameraOperation
        {
            get{ return _IsInCameraOperation; }
            set{ 
                _IsInCameraOperation = value;

                if (_IsInCameraOperation) {
                    inertiaAngle = 0.0f;
                    // When logic is already paused, originalTimeState keeps the value stored by an
                    // earlier pause, so nested pauses restore the outermost state.
                    if (TimeManager.Instance.GetGameState () != TimeManager.EGameState.GAME_END && TimeManager.Instance.GetGameState () != TimeManager.EGameState.LOGIC_PAUSE) {
                        originalTimeState = TimeManager.Instance.GetGameState ();
                        TimeManager.Instance.SetGameState (TimeManager.EGameState.LOGIC_PAUSE);
                    }
                } else {
                    if (TimeManager.Instance.GetGameState () != TimeManager.EGameState.GAME_END) {
                        if (originalTimeState != TimeManager.EGameState.GAME_ON || !UIManager.Instance.NeedStopTime ()) {
                            TimeManager.Instance.SetGameState (originalTimeState);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Entering a UI move stops inertia. Source billboard icons are hidden when a move starts
        /// with the ability page showing, and shown again once a move ends with the page hidden.
        /// Other combinations leave the icons alone.
        /// </summary>
        public bool IsInUICameraMoving
        {
            get{ return _IsInUICameraMoving; }
            set{ 
                _IsInUICameraMoving = value;

                if (_IsInUICameraMoving) {
                    inertiaAngle = 0.0f;
                }

                //Ability页面相机进出效果
                if (_IsInUICameraMoving && _IsUICameraShowing) {
                    Panel_SourceBillboard panelSourceBillboard = UIManager.Instance.GetPanel (UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                    panelSourceBillboard.HideSourceIcon ();
                } else if (!_IsInUICameraMoving && !_IsUICameraShowing) {
                    Panel_SourceBillboard panelSourceBillboard = UIManager.Instance.GetPanel (UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
                    panelSourceBillboard.ShowSourceIcon ();
                }
            }
        }

        /// <summary>
        /// Same pause and restore pattern as IsInCameraOperation, except entering pauses even after
        /// the game has ended. Leaving skips the restore while a world sequence is running.
        /// </summary>
        public bool IsInTutorialMoving
        {
            get{ return _IsInTutorialMoving; }
            set{
                _IsInTutorialMoving = value;

                if (_IsInTutorialMoving) {
                    inertiaAngle = 0.0f;

                    if (TimeManager.Instance.GetGameState () != TimeManager.EGameState.LOGIC_PAUSE) {
                        originalTimeState = TimeManager.Instance.GetGameState ();
                        TimeManager.Instance.SetGameState (TimeManager.EGameState.LOGIC_PAUSE);
                    }
                } else {
                    if (!WorldManager.Instance.IsSequenceStart && TimeManager.Instance.GetGameState ()!=TimeManager.EGameState.GAME_END) {
                        if (originalTimeState != TimeManager.EGameState.GAME_ON || !UIManager.Instance.NeedStopTime ()) {
                            TimeManager.Instance.SetGameState (originalTimeState);
                        }
                    }
                }
            }
        }

        /// <summary>
        /// Shared by IsInCameraOperation and IsInTutorialMoving. Whichever of them last switched a
        /// running game to LOGIC_PAUSE decides the state both restore.
        /// </summary>
        TimeManager.EGameState originalTimeState = TimeManager.EGameState.NONE;

        /// <summary>
        /// Raises the destroy event.
        /// </summary>
        void OnDestroy()
        {
            // Only the registered instance clears the static field, so destroying a discarded
            // duplicate leaves the singleton intact.
            if (_instance == this)
                _instance = null;
        }

        /// <summary>
        /// Raises the awake event.
        /// </summary>
        void Awake()
        {
            // A second instance removes only this component, not its GameObject, so the first
            // CameraControl keeps control.
            if (_instance) {
                Destroy (this);
                return;
            }

            _instance = this;
        }

        /// <summary>
        /// Raises the start event.
        /// </summary>
        void Start()
        {
            // Create overlay camera
            GameObject uiCameraObj = new GameObject ("OverlayCamera");
            // The three cameras are created bare here. Reset later copies settings from the main
            // cameras, sets their layers and depths and parents them. The PhysicsRaycaster lets
            // the event system hit 3D colliders seen by the overlay camera.
            overlayCamera = uiCameraObj.AddComponent<Camera> ();
            uiCameraObj.AddComponent<PhysicsRaycaster> ();

            GameObject earthUICameraObj = new GameObject ("earthUICamera");
            earthUICamera = earthUICameraObj.AddComponent<Camera> ();

            // Create "earth ui popup" camera

            GameObject popupCameraObj = new GameObject ("popupCamera");
            popupCamera = popupCameraObj.AddComponent<Camera> ();
        }

        public void Initialize()
        {
            // Starts fully zoomed out, derives the matching camera height, removes roll, puts the
            // container on the sphere along its current forward and aims it at the centre.
            targetCamera.fieldOfView = MaxSize;
            CameraUpdateY();

            cameraContainer.transform.rotation = Quaternion.Euler (new Vector3 (cameraContainer.transform.eulerAngles.x, cameraContainer.transform.eulerAngles.y, 0));
            cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;
            CameraTowardEarth();

            // Viewport position of the point 63.71 units along negative x from the centre. It
            // depends on the pose set just above.
            ViewPointMax =  targetCamera.WorldToViewportPoint(EarthCenterPosition - new Vector3(63.71f,0.0f,0.0f));

            // Reset and SetCameraLookAt call ShakeScreen and the shake-aware height code, which
            // use this component, so Initialize must run before them.
            cameraShake = gameObject.AddComponent<CameraShake> ();
        }

        /// <summary>
        /// Returns to the start pose and clears every mode flag through the backing fields. The
        /// property side effects (time pause, billboard icons) therefore do not fire. Each call
        /// creates a new posObj.
        /// </summary>
        public void Reset()
        {
            targetCamera.fieldOfView = MaxSize;
            CameraUpdateY();

            cameraContainer.transform.position = startPos;
            cameraContainer.transform.rotation = Quaternion.Euler (new Vector3 (cameraContainer.transform.eulerAngles.x, cameraContainer.transform.eulerAngles.y, 0));
            CameraTowardEarth();

            ShakeScreen(false);

            InSightseeing = false;
            // Seeds last_CamePos so the first OnUpdate does not report movement.
            last_CamePos = cameraContainer.transform.position;

            posObj = new GameObject();

            // OnUpdate does nothing until this is set.
            IsInGame = true;

            _IsCameraForbbitedForUI = false;
            _IsTutorialFreezeMove = false;
            _IsInTutorialMoving = false;
            _IsInCameraOperation = false;
            _IsInUICameraMoving = false;
            _IsUICameraShowing = false;
            _IsInSeaLevelRisingMove = false;

            inertiaAngle = 0.0f;

            //camera part.
            overlayCamera.CopyFrom (targetCamera);
            // The overlay draws only the Overlay and Coin layers. It is parented to the target
            // camera so it follows its position, height and shake, and OnUpdate paths copy the FOV
            // to it whenever the FOV changes.
            overlayCamera.cullingMask = (1 << LayerMask.NameToLayer ("Overlay"))|(1 << LayerMask.NameToLayer ("Coin"));
            overlayCamera.transform.SetParent (targetCamera.transform);
            IsInCameraShake = false;

            earthUICamera.CopyFrom (uiCamera);
            // The earth UI camera draws the earthUI and CO2Bubble layers, follows uiCamera and
            // gets a 2D raycaster so 2D colliders on those layers receive pointer events.
            earthUICamera.cullingMask = (1 << LayerMask.NameToLayer ("earthUI"))|(1 << LayerMask.NameToLayer ("CO2Bubble"));
            earthUICamera.transform.SetParent (uiCamera.transform);
            earthUICamera.gameObject.AddComponent<Physics2DRaycaster> ();
            earthUICamera.orthographic = true;
            earthUICamera.orthographicSize = 57.6f;

            popupCamera.CopyFrom (uiCamera);
            popupCamera.cullingMask = (1 << LayerMask.NameToLayer ("PopupUI"));
            popupCamera.transform.SetParent (uiCamera.transform);
            // Unity draws cameras in ascending depth, so the popup camera (10) renders after the
            // overlay (1) and the earth UI camera (0).
            popupCamera.depth = 10;

            overlayCamera.depth = 1;
            earthUICamera.depth = 0;
        }

        /// <summary>
        /// Same placement as Initialize, but from loadStartPos. It also syncs the overlay FOV,
        /// because Reset may already have set up the overlay.
        /// </summary>
        public void SetLoadGamePos()
        {
            targetCamera.fieldOfView = MaxSize;
            overlayCamera.fieldOfView = MaxSize;
            CameraUpdateY();

            cameraContainer.transform.position = loadStartPos;
            cameraContainer.transform.rotation = Quaternion.Euler (new Vector3 (cameraContainer.transform.eulerAngles.x, cameraContainer.transform.eulerAngles.y, 0));
            CameraTowardEarth();
        }

        public void ShakeScreen(bool isShake)
        {
            cameraShake.ShakeScreen (isShake);
        }

        /// <summary>
        /// Hiding ANDs the mask into the current mask, so the caller passes the bits to keep; for
        /// example ~(1 &lt;&lt; layer) hides one layer. Showing ORs the mask in.
        /// </summary>
        public void UpdateCameraCullingMask(int mask, ECameraType cameraType, bool isHide)
        {
            switch(cameraType)
            {
                case ECameraType.EarthCamera:
                    if (isHide) {
                        targetCamera.cullingMask = mask & targetCamera.cullingMask;
                    } else {
                        targetCamera.cullingMask = mask | targetCamera.cullingMask;
                    }
                    break;
                case ECameraType.UICamera:
                    if (isHide) {
                        uiCamera.cullingMask = mask & uiCamera.cullingMask;
                    } else {
                        uiCamera.cullingMask = mask | uiCamera.cullingMask;
                    }
                    break;
                case ECameraType.EarthUICamera:
                    if (isHide) {
                        earthUICamera.cullingMask = mask & earthUICamera.cullingMask;
                    } else {
                        earthUICamera.cullingMask = mask | earthUICamera.cullingMask;
                    }
                    break;
                case ECameraType.OverlayCamera:
                    if (isHide) {
                        overlayCamera.cullingMask = mask & overlayCamera.cullingMask;
                    } else {
                        overlayCamera.cullingMask = mask | overlayCamera.cullingMask;
                    }
                    break;
                default:
                    Debug.LogWarning ("Unexpected camera mask modification!");
                    break;
            }
        }


        /// <summary>
        /// Called per-frame.
        /// </summary>
        public void OnUpdate()
        {
            //Disable camera controlling when we are in "loading" screen.
            if (!IsInGame)
                return;

            // Taken before any movement this frame so _isCameraMoving can detect a change at the
            // end.
            last_CamePos = cameraContainer.transform.position;
            vectorEarthToCamera = CameraControl.Instance.cameraContainer.transform.position
                - CameraControl.Instance.EarthCenterPosition;

            // The skybox camera keeps a FOV 50 degrees wider than the target camera and copies its
            // local height, so the sky zooms and shifts along with the scene.
            if (skyCamera.fieldOfView != targetCamera.fieldOfView + 50)
                skyCamera.fieldOfView = targetCamera.fieldOfView + 50;
            if(skyCamera.transform.localPosition != targetCamera.transform.localPosition)
                skyCamera.transform.localPosition = targetCamera.transform.localPosition;
            
            float tmpSize = targetCamera.fieldOfView;
            if (tmpSize > MaxSize) {
                tmpSize = MaxSize;
            }
            if (tmpSize < MinSize) {
                tmpSize = MinSize;
            }

            // Moves the audio listener forward as the camera zooms in: offset =
            // (CameraDistanceFromEarth - 63.71) * (MaxSize - fov) / (MaxSize - MinSize). With the
            // defaults this is 0 at FOV 110, 18.145 at FOV 75 and 36.29 at FOV 40.
            AudioListenerObj.transform.localPosition = new Vector3 (targetCamera.transform.localPosition.x, targetCamera.transform.localPosition.y, targetCamera.transform.localPosition.z + (CameraDistanceFromEarth - 63.71f) * (MaxSize - tmpSize) / (MaxSize - MinSize));

            // A scripted sea-level, tutorial or UI move takes over completely. Touches, inertia
            // and position fixing are skipped until it finishes.
            if (_IsInSeaLevelRisingMove || _IsInTutorialMoving || IsInUICameraMoving) {
                UpdateCameraPosition ();
                return;
            } else {
                bool prevLastMouseDown = _lastMouseDown;
                // Only touch input is considered; the first touch counts as pressed unless it has
                // ended or been cancelled.
                _lastMouseDown = (Input.touchCount > 0
                && Input.GetTouch (0).phase != TouchPhase.Ended
                && Input.GetTouch (0).phase != TouchPhase.Canceled);
                //Check if raycast has come to us from canvas or UI.
                if (_lastMouseDown != prevLastMouseDown) {
                    // The UI and disaster checks run only when the pressed state flips, so the
                    // result holds for the whole touch.
                    _IsCameraForbbitedForUI = IsOverUI () || IsOverDisaster ();
                } else {
                    _lastMouseDown = prevLastMouseDown;
                }

                //if camera operation end.
                if (IsInCameraOperation) {
                    UpdateCameraPosition ();

                    if (_lastMouseDown && prevLastMouseDown != _lastMouseDown && !_IsCameraForbbitedForUI && !WorldManager.Instance.IsSequenceStart) {
                        IsInCameraOperation = false;
                    }
                }

                // Sightseeing rotation is cancelled by the same fresh-press rule as camera
                // operations.
                if (InSightseeing) {
                    UpdateSightseeingPosition ();

                    if (_lastMouseDown && prevLastMouseDown != _lastMouseDown && !_IsCameraForbbitedForUI && !WorldManager.Instance.IsSequenceStart) {
                        InSightseeing = false;
                    }
                }
                if (_IsCameraForbbitedForUI) {
                    return;
                }
                if (WorldManager.Instance.IsSequenceStart) {
                    return;
                }
                //Check for cancellation of the inertia.
                if (!_lastMouseDown) {
                    UpdateInertia ();
                    UpdateSafeFov ();
                } else if (Input.touchCount > 0) {
                    var worldPoint = GetScreenHitPoint ((Vector3)Input.GetTouch (0).position);
                    if (worldPoint != Vector3.zero) {
                        inertiaAngle = 0.0f;
                    } else if (worldPoint == Vector3.zero) {
                        UpdateInertia ();
                    }
                }
                //Update zoom data if touch count changed.
                if (_lastTouchCount != Input.touchCount) {
                    _updateZoomData();
                    _updateRotateData();
                    _lastTouchCount = Input.touchCount;
                }

                //Update camera position on mobile.
                UpdateCameraOnMobile();

                // Runs after every gesture frame so the edge-ray checks can push the container
                // back.
                FixCameraPosition ();

            }
            _isCameraMoving = (last_CamePos != cameraContainer.transform.position);
        }

        private void UpdateCameraOnMobile()
        {
            switch (currentStatus)
            {
                case Status.IDLE:
                    OnStatusIdleMobile();
                    break;
                case Status.MOVE:
                    OnStatusMoveMobile();
                    break;
                case Status.ZOOM:
                    OnStatusZoomMobile();
                    break;
            }
        }

        private void OnStatusMoveMobile()
        {
            if (_CheckIsMoving())
            {
                // The touch's frame delta is scaled by 10 before both points are projected onto
                // the sea. A 3-pixel movement is therefore turned into the rotation a 30-pixel
                // drag would produce.
                var lastpos = Input.GetTouch(0).deltaPosition;
                lastpos *= 10.0f;
                _isInCameraControl = true;
                ChangeUnityCameraMove(GetScreenHitPoint((Vector3)(Input.GetTouch(0).position - lastpos)), GetScreenHitPoint((Vector3)Input.GetTouch(0).position));
                // Stores the sea hit point of the finger as the focus position.
                _lastFocusPosition = GetScreenHitPoint((Vector3)Input.GetTouch(0).position);
            }
            else if (_CheckIsZoomingForMobile())
            {
                currentStatus = Status.ZOOM;
            }
            else if (!_lastMouseDown)
            {
                currentStatus = Status.IDLE;
            }
        }
        /// <summary>
        /// Pinch frame: zooms by the change in finger spread, pans by the midpoint shift and rolls
        /// by the change in finger angle, then refreshes the baselines so the next frame uses
        /// per-frame deltas.
        /// </summary>
        private void OnStatusZoomMobile()
        {
            // Set when a gesture already moved the camera and any touch is still active. It keeps
            // the state in ZOOM when the fingers stop changing, instead of falling back to IDLE.
            var inCameraController = false;
            if (_isInCameraControl)
            {
                for (int i = 0; i < Input.touchCount; ++i)
                {
                    if (Input.GetTouch(i).phase != TouchPhase.Ended
                    && Input.GetTouch(i).phase != TouchPhase.Canceled)
                    {
                        inCameraController = true;
                        break;
                    }
                }
            }
            if (_CheckIsZoomingForMobile())
            {
                //Calculate distance delta and zoom if any.
                var distance = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude
                    / new Vector2(Screen.width, Screen.height).magnitude;
                var fingertouchcenter = (Vector3)((Input.GetTouch(0).position + Input.GetTouch(1).position) / 2);
                var deltaDistance = distance - _lastZoomDistance;
                deltaDistance *= zoomRateFingerTouch;

                //Update the position if any.
                var move = fingertouchcenter - _lastFocusPosition;
                if (move.sqrMagnitude > 0)
                {
                    ChangeUnityCameraMove(GetScreenHitPoint(_lastFocusPosition), GetScreenHitPoint(fingertouchcenter));
                    _isInCameraControl = true;
                }

                float angles = 0;
                _UpdateRotatePositionForMobile(out angles);
                if (angles != 0)
                {
                    _isInCameraControl = true;
                    // Rolls the container about its own forward axis by the negative of the signed
                    // finger rotation.
                    cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis(-angles, cameraContainer.transform.forward) * cameraContainer.transform.rotation;
                }
                ChangeUnityCameraZoom(deltaDistance);

                _updateZoomData();
                _updateRotateData();
            }
            else if (_CheckIsMoving())
            {
                currentStatus = Status.MOVE;
            }
            else if (!inCameraController)
            {
                currentStatus = Status.IDLE;
            }
        }
        /// <summary>
        /// Clears the control flag and, when a gesture starts, switches state and handles it in the
        /// same frame so the first touch movement is not lost.
        /// </summary>
        private void OnStatusIdleMobile()
        {
            _isInCameraControl = false;
            if (_CheckIsMoving())
            {
                currentStatus = Status.MOVE;
                OnStatusMoveMobile();
            }
            else if (_CheckIsZoomingForMobile())
            {
                currentStatus = Status.ZOOM;
                OnStatusZoomMobile();
            }
        }

        private void _updateZoomData()
        {
            // With fewer than two touches the baselines keep their old values.
            if (Input.touchCount >= 2)
            {
                _lastZoomDistance = (Input.GetTouch(0).position - Input.GetTouch(1).position).magnitude
                    / new Vector2(Screen.width, Screen.height).magnitude;
                _lastFocusPosition = (Input.GetTouch(0).position + Input.GetTouch(1).position) / 2;
                _lastTouchPositionA = Input.GetTouch(0).position;
                _lastTouchPositionB = Input.GetTouch(1).position;
            }
        }
        private void _updateRotateData()
        {
            if (Input.touchCount >= 2)
            {
                _lastTouchPositionA = Input.GetTouch(0).position;
                _lastTouchPositionB = Input.GetTouch(1).position;
            }
        }

        /// <summary>
        /// True only for two active touches whose connecting vector changed by more than errorRange
        /// * Screen.width pixels since the baseline. With the default 0, any change counts, and an
        /// unchanged pair returns false. For example, 0.01 on a 1080-pixel-wide screen needs a
        /// 10.8-pixel change.
        /// </summary>
        private bool _CheckIsZoomingForMobile(float errorRange = 0)
        {
            var isZooming = (Input.touchCount >= 2
            && Input.GetTouch(0).phase != TouchPhase.Ended
            && Input.GetTouch(0).phase != TouchPhase.Canceled
            && Input.GetTouch(1).phase != TouchPhase.Ended
            && Input.GetTouch(1).phase != TouchPhase.Canceled);
            if (isZooming)
            {
                bool isRotateMove = false;
                { 
                    Vector2 lastDir = _lastTouchPositionA - _lastTouchPositionB;
                    Vector2 currentDir = Input.GetTouch(0).position - Input.GetTouch(1).position;
                    if ((lastDir - currentDir).sqrMagnitude > Mathf.Pow(errorRange * Screen.width, 2) && !isRotateMove)
                    {
                        return true;
                    }
                } 
            }
            return false;
        }

        private void _UpdateRotatePositionForMobile(out float angles)
        {
            // Rolling is off under rotation lock, during camera operations, while frozen and while
            // the ability page is open; the angle is then zero and the baseline is left unchanged.
            if (GameSettings.Instance.rotationLock) {
                angles = 0;
                return;
            }

            if (IsInCameraOperation || IsTutorialFreezeMove || _IsUICameraShowing) {
                angles = 0;
                return;
            }
            
            Vector2 lastDir = _lastTouchPositionA - _lastTouchPositionB;
            Vector2 currentDir = Input.GetTouch(0).position - Input.GetTouch(1).position; 

            Vector3 dirA3d = new Vector3(lastDir.x, lastDir.y, 0);
            Vector3 dirB3d = new Vector3(currentDir.x, currentDir.y, 0);
            float sign = 1;
            // The sign comes from the z of the cross product, so counter-clockwise finger rotation
            // is positive. Baseline (100, 0) and current (0, 100) give cross z = 10000 and an
            // angle of +90.
            if (Vector3.Cross(dirA3d, dirB3d).z >= 0)
            {
                sign = 1;
            }
            else if (Vector3.Cross(dirA3d, dirB3d).z < 0)
            {
                sign = -1;
            }
            angles = Vector2.Angle(lastDir, currentDir); 
            if (angles > 0) 
            {
                angles = angles * sign;
            }
            // Refreshing the baseline here makes the angle per-frame instead of cumulative.
            _updateRotateData();
        }

        /// <summary>
        /// Counts as a drag only with exactly one active touch whose ray hits the Sea layer.
        /// Vector3.zero is the no-hit value, so a hit at the world origin also counts as a miss.
        /// </summary>
        private bool _CheckIsMoving()
        {
            var isMove = false;
            if (Input.touchCount == 1
            && Input.GetTouch(0).phase != TouchPhase.Ended
            && Input.GetTouch(0).phase != TouchPhase.Canceled)
            {
                if (GetScreenHitPoint((Vector3)Input.GetTouch(0).position) != Vector3.zero)
                {
                    isMove = true;
                }
            }
            return isMove;
        }

        float _lockedFov = 0.0f;
        /// <summary>
        /// Tilt for the current height: the angle at the centre between standardPos and standardPos
        /// raised by localY + startCameraY, negated and scaled by GetZoomAngleRatio. With the
        /// defaults at FOV 40 (localY 20), the raise is 30, the angle is atan(30/130) ≈ 13°, the
        /// ratio is 1.9, and the tilt is about -24.7°.
        /// </summary>
        void UpdateCameraRotateAngle()
        {
            float dy = -UnityEngine.Vector3.Angle (EarthCenterPosition - standardPos, EarthCenterPosition - new UnityEngine.Vector3 (standardPos.x, standardPos.y+targetCamera.transform.localPosition.y+startCameraY, standardPos.z));
            _CameraRotateAngle = dy*GetZoomAngleRatio(targetCamera.transform.localPosition.y);
        }

        /// <summary>
        /// Changes the unity camera zoom. In unity camera.
        /// </summary>
        /// <param name="zoomDelta">Zoom delta.</param>
        private void ChangeUnityCameraZoom(float zoomDelta)
        {
            if (_IsUICameraShowing) {
                return;
            }

            if (IsInCameraOperation) {
                return;
            }

            UpdateCameraRotateAngle();

            zoomDelta = zoomDelta * -1;

            //Update targetCamera field of view angle.
            targetCamera.fieldOfView += zoomDelta;
            // While frozen, the FOV may drift only ±flexibleFovRatio around the locked value;
            // otherwise the overshoot range around MinSize..MaxSize applies.
            if (IsTutorialFreezeMove) {
                targetCamera.fieldOfView = Mathf.Clamp(targetCamera.fieldOfView, _lockedFov-flexibleFovRatio, _lockedFov+flexibleFovRatio);
            }else {
                targetCamera.fieldOfView = Mathf.Clamp(targetCamera.fieldOfView, MinSize-flexibleFovRatio, MaxSize+flexibleFovRatio);
            }

            FixCameraPosition();

            //Calculate required size of camera.

            CameraUpdateY ();


            // The new pose is built on posObj: undo the old tilt, put it back on the sphere, apply
            // the tilt for the new height, then copy the result to the container.
            posObj.transform.position = cameraContainer.transform.position;
            posObj.transform.rotation = cameraContainer.transform.rotation;

            //Rotate target by RotateSpeed degrees
            if (_CameraRotateAngle != 0f) {
                posObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (-_CameraRotateAngle, posObj.transform.right) * posObj.transform.rotation;
            }

            posObj.transform.position = EarthCenterPosition - posObj.transform.forward.normalized * CameraDistanceFromEarth;

            float dy = -UnityEngine.Vector3.Angle (EarthCenterPosition - standardPos, EarthCenterPosition - new UnityEngine.Vector3 (standardPos.x, standardPos.y+targetCamera.transform.localPosition.y+startCameraY, standardPos.z));
            float zoomAngleRatio = GetZoomAngleRatio (targetCamera.transform.localPosition.y);
            float angle = dy * zoomAngleRatio;
            if (angle != 0f) {
                posObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (angle, posObj.transform.right) * posObj.transform.rotation;
            }

            cameraContainer.transform.position = EarthCenterPosition - posObj.transform.forward.normalized * CameraDistanceFromEarth;
            cameraContainer.transform.rotation = posObj.transform.rotation;

            overlayCamera.fieldOfView = targetCamera.fieldOfView;
        }

        float GetZoomAngleRatio(float cameraY)
        {
            // Grows linearly with the camera's local height: with the defaults, 1.4 + 0.5 / 20 *
            // y, so y = 20 gives 1.9 and y = -10 gives 1.15.
            return cameraZoomRotateX + cameraZoomRotateY / (maxCameraY - startCameraY) * (cameraY);
        }

        /// <summary>
        /// Changes the unity camera move.
        /// </summary>
        /// <param name="lastPos">Last position.</param>
        /// <param name="currentPos">Current position.</param>
        public void ChangeUnityCameraMove(Vector3 lastPos, Vector3 currentPos)
        {
            if (IsInCameraOperation || IsTutorialFreezeMove) {
                return;
            }

            //break if invalid position.
            if ((currentPos == Vector3.zero) ||
                (lastPos == Vector3.zero))
                return;

            //Calculate angle between current and last position.
            var distanceVector = currentPos - lastPos;
            float angle = 0;

            if (distanceVector.sqrMagnitude > 0){
				// The angle is 2 * asin(d / (2 * 63.71)) in degrees, the central angle that a
				// chord of length d spans on a circle of that radius. A chord of 63.71 gives 2 *
				// asin(0.5) = 60 degrees.
				angle = (float)Mathf.Asin((float)distanceVector.magnitude / 2 / 63.71f) * 360f / Mathf.PI;//2015-08-19 修复不同机型下地图点击移动灵敏度不同的问题,改用asin计算圆心角，而不是用计算向量长度
				var axisAngle = Vector3.Cross (currentPos, lastPos);

                var originalRotation = cameraContainer.transform.rotation;
				var originalPosition = cameraContainer.transform.position;
                cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis (angle, axisAngle) * cameraContainer.transform.rotation;
                cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;

				// Under rotation lock, a drag that would tilt the view outside
				// rotationLockLimitVertical is redone as a rotation about world up only, and roll
				// is stripped afterwards.
				if (GameSettings.Instance.rotationLock)//旋转过的相机需要作前提修改
                {
                    // When zoomed in, the tilt test uses the orientation the camera would have 16
                    // degrees wider. The zoom is applied, forward is measured, then position,
                    // rotation, camera height and FOV are all restored.
                    if (targetCamera.fieldOfView < MaxSize)
                    {
                        float beforeFov = targetCamera.fieldOfView;
                        Vector3 beforePos = targetCamera.transform.localPosition;
                        Quaternion beforeRotation = targetCamera.transform.rotation;

						Vector3 realPos = cameraContainer.transform.position;
						Quaternion realRot = cameraContainer.transform.rotation;

						float tempFov = -16;
                        ChangeUnityCameraZoom(tempFov);
						float finalDotFactor = Vector3.Dot(_earthNormal, cameraContainer.transform.forward);

						cameraContainer.transform.position = realPos;
						cameraContainer.transform.rotation = realRot;
						if(IsInCameraShake)
							cameraShake.SetEarthCameraOriginalPosition(beforePos);
						targetCamera.transform.localPosition = beforePos;
                        targetCamera.transform.rotation = beforeRotation;
                        targetCamera.fieldOfView = beforeFov;
                        overlayCamera.fieldOfView = beforeFov;

                        if (finalDotFactor < rotationLockLimitVertical.x || finalDotFactor > rotationLockLimitVertical.y)
                        {
                            cameraContainer.transform.rotation = originalRotation;
                            cameraContainer.transform.position = originalPosition;

                            var tempDotFactor = Vector3.Dot(axisAngle, _earthNormal);
                            // The replacement axis is world up or its negative, whichever points
                            // the same way as the drag axis, so the horizontal part of the drag
                            // keeps its direction.
                            axisAngle = (tempDotFactor > 0) ? _earthNormal : (-1 * _earthNormal);

                            cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis(angle, axisAngle) * cameraContainer.transform.rotation;
                            cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;
                            inertiaTime = 0.0f;
                        }
                    }
                    else
                    {
                        var forward = cameraContainer.transform.forward;
                        var dotFactor = Vector3.Dot(_earthNormal, forward.normalized);
                        if (dotFactor < rotationLockLimitVertical.x || dotFactor > rotationLockLimitVertical.y)
                        {
                            cameraContainer.transform.rotation = originalRotation;
                            cameraContainer.transform.position = originalPosition;

                            var tempDotFactor = Vector3.Dot(axisAngle, _earthNormal);
                            axisAngle = (tempDotFactor > 0) ? _earthNormal : (-1 * _earthNormal);

                            cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis(angle, axisAngle) * cameraContainer.transform.rotation;
                            cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;
                            inertiaTime = 0.0f;
                        }
                    }

                    cameraContainer.transform.rotation = UnityEngine.Quaternion.Euler(new Vector3(cameraContainer.transform.rotation.eulerAngles.x,
                        cameraContainer.transform.rotation.eulerAngles.y, 0.0f));
                    cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;
                }
                else if (inertiaTime > 10f) {
                    inertiaTime = 0.0f;
                }

                inertiaAxis = axisAngle;
            }

            // Keeps the last two drag angles and sets inertiaTime to 2, so release starts inertia
            // at their average.
            inertiaLastAngle = inertiaAngle;
            inertiaAngle = angle;
            inertiaTime = 2.0f;
        }

        private void UpdateInertia()
        {
            if (_IsUICameraShowing) {
                return;
            }

            if (inertiaTime > 0) {
                // Runs once after release: drag steps of 2 and 4 degrees start inertia at 3.
                inertiaAngle = (inertiaLastAngle + inertiaAngle) / inertiaTime;

                inertiaTime = 0.0f;
            }

            // Exponential decay that stops below 0.1 degrees. With attenuation 10 at 60 fps, 3
            // degrees shrinks by 5/6 each frame and stops after about 19 frames.
            if (inertiaAngle > 0.1f) {
                inertiaAngle -= inertiaAngle * inertiaAttenuation * Time.deltaTime;
            } else {
                inertiaAngle = 0.0f;
            }
            if (inertiaAngle > 0f) {
                //Axis.

                Quaternion originalRotation = cameraContainer.transform.rotation;
                Vector3 originalPosition = cameraContainer.transform.position;

                cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis (inertiaAngle, inertiaAxis) * originalRotation;
                cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;

                // Same vertical limit test as a locked drag. If the inertia would leave the
                // allowed tilt, the step is redone about world up and the inertia ends.
                if (GameSettings.Instance.rotationLock)
                {
                        float tempFov = -16;
                        float beforeFov = targetCamera.fieldOfView;
                        Vector3 beforePos = targetCamera.transform.localPosition;
                        Quaternion beforeRotation = targetCamera.transform.rotation;
                        
                        Vector3 realPos = cameraContainer.transform.position;
                        Quaternion realRot = cameraContainer.transform.rotation;
                        
                        ChangeUnityCameraZoom(tempFov);
                        float finalDotFactor = Vector3.Dot(_earthNormal, cameraContainer.transform.forward);
                        
                        cameraContainer.transform.position = realPos;
                        cameraContainer.transform.rotation = realRot;
                        if(IsInCameraShake)
                            cameraShake.SetEarthCameraOriginalPosition(beforePos);
                        targetCamera.transform.localPosition = beforePos;
                        targetCamera.transform.rotation = beforeRotation;
                        targetCamera.fieldOfView = beforeFov;
                        overlayCamera.fieldOfView = beforeFov;

                    if (finalDotFactor < rotationLockLimitVertical.x || finalDotFactor > rotationLockLimitVertical.y)
                    {
                        cameraContainer.transform.rotation = originalRotation;
                        cameraContainer.transform.position = originalPosition;

                        var tempDotFactor = Vector3.Dot(inertiaAxis, _earthNormal);
                        inertiaAxis = (tempDotFactor > 0) ? _earthNormal : (-1 * _earthNormal);

                        cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis(inertiaAngle, inertiaAxis) * cameraContainer.transform.rotation;
                        cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;
                        inertiaAngle = 0;
                    }

                    cameraContainer.transform.rotation = UnityEngine.Quaternion.Euler(new Vector3(cameraContainer.transform.rotation.eulerAngles.x,
                        cameraContainer.transform.rotation.eulerAngles.y, 0.0f));

                    cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;
                }
            }
        }

        /// <summary>
        /// Updates the safe fov.
        /// </summary>
        private void UpdateSafeFov()
        {
            if (_IsUICameraShowing) {
                return;
            }

            float tmpMinCameraSize = MaxSize;
            float tmpMaxCameraSize = MinSize;

            if (IsTutorialFreezeMove) {
                // The old tilt has to be captured before the FOV moves so it can be undone below.
                UpdateCameraRotateAngle();

                tmpMinCameraSize = _lockedFov;
                tmpMaxCameraSize = _lockedFov;
            }

            if (targetCamera.fieldOfView > tmpMinCameraSize) {
                if (targetCamera.fieldOfView - tmpMinCameraSize < 0.1f) {
                    targetCamera.fieldOfView = tmpMinCameraSize;
                } else {
                    targetCamera.fieldOfView -= (targetCamera.fieldOfView - tmpMinCameraSize) * FovBackToNormalSpeed * Time.deltaTime;
                }
            } else if (targetCamera.fieldOfView < tmpMaxCameraSize) {
                if (tmpMaxCameraSize - targetCamera.fieldOfView < 0.1f) {
                    targetCamera.fieldOfView = tmpMaxCameraSize;
                } else {
                    targetCamera.fieldOfView += (tmpMaxCameraSize - targetCamera.fieldOfView) * FovBackToNormalSpeed * Time.deltaTime;
                }
            }

            overlayCamera.fieldOfView = targetCamera.fieldOfView;

            if (IsTutorialFreezeMove) {
                CameraUpdateY ();

                posObj.transform.position = cameraContainer.transform.position;
                posObj.transform.rotation = cameraContainer.transform.rotation;

                //Rotate target by RotateSpeed degrees
                if (_CameraRotateAngle != 0f) {
                    posObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (-_CameraRotateAngle, posObj.transform.right) * posObj.transform.rotation;
                }

                posObj.transform.position = EarthCenterPosition - posObj.transform.forward.normalized * CameraDistanceFromEarth;

                float dy = -UnityEngine.Vector3.Angle (EarthCenterPosition - standardPos, EarthCenterPosition - new UnityEngine.Vector3 (standardPos.x, standardPos.y + targetCamera.transform.localPosition.y + startCameraY, standardPos.z));
                float zoomAngleRatio = GetZoomAngleRatio (targetCamera.transform.localPosition.y);
                float angle = dy * zoomAngleRatio;
                if (angle != 0f) {
                    posObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (angle, posObj.transform.right) * posObj.transform.rotation;
                }

                cameraContainer.transform.position = EarthCenterPosition - posObj.transform.forward.normalized * CameraDistanceFromEarth;
                cameraContainer.transform.rotation = posObj.transform.rotation;
            }
        }

        /// <summary>
        /// Gets the screen hit point, which find the world point corresponding to a screen point.
        /// </summary>
        /// <returns>The screen hit point.</returns>
        /// <param name="screenPosition">Screen position.</param>
        private Vector3 GetScreenHitPoint(Vector3 screenPosition)
        {
            RaycastHit hit;
            var ray = targetCamera.ScreenPointToRay(screenPosition);
            LayerMask onlyMask = 1 << LayerMask.NameToLayer ("Sea");//过滤海平面以外的，避免近处碰撞体阻挡引起误判定
            Physics.Raycast(ray, out hit, Mathf.Infinity, onlyMask);
            return hit.point;
        }

        /// <summary>
        /// Cameras the towards earth.
        /// </summary>
        private void CameraTowardEarth()
        {
            //look at the earth.
            //先设定镜头方向正对地球
            float angle = UnityEngine.Vector3.Angle (EarthCenterPosition - cameraContainer.transform.position, cameraContainer.transform.forward);
            UnityEngine.Vector3 axis = UnityEngine.Vector3.Cross (EarthCenterPosition - cameraContainer.transform.position, cameraContainer.transform.forward);
            float old_z = cameraContainer.transform.eulerAngles.z;

            if (angle != 0f) {
                cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis (-angle, axis) * cameraContainer.transform.rotation;
            }

            //锁定之前的z角度
            if (cameraContainer.transform.eulerAngles.z != old_z) {
                if (GameSettings.Instance.rotationLock) {
                    cameraContainer.transform.rotation = Quaternion.Euler (new Vector3 (cameraContainer.transform.eulerAngles.x, cameraContainer.transform.eulerAngles.y, old_z));
                }
            }
        }

        /// <summary>
        /// Cameras the Y.
        /// </summary>
        private void CameraUpdateY()
        {
            float tempCameraSize = targetCamera.fieldOfView;
            if (tempCameraSize > MaxSize) {
                tempCameraSize = MaxSize;
            } else if (tempCameraSize < MinSize) {
                tempCameraSize = MinSize;
            }
            float y = ((MaxSize - tempCameraSize) / (MaxSize - MinSize) * maxCameraY - startCameraY);
            if (Instance.IsInCameraShake) {
                if (y != Instance.cameraShake.GetEarthCameraOriginalPosition ().y) {
                    var pos = new Vector3 (0, y, 0);
                    targetCamera.transform.localPosition = pos;
                    Instance.cameraShake.SetEarthCameraOriginalPosition (pos);
                }
            } else {
                if (y != targetCamera.transform.localPosition.y) {
                    targetCamera.transform.localPosition = new Vector3 (0, y, 0);
                }
            }

            if (IsInUICameraMoving) {
                if (targetCamera.fieldOfView > MaxSize) {
                    // Above MaxSize during a UI move, the viewport shifts by t = 1 -
                    // (AbilityUiCameraFov - fov) / (AbilityUiCameraFov - MaxSize), which is 0 at
                    // MaxSize and 1 at the ability FOV. With the defaults, FOV 115 gives t = 0.5
                    // and offsets of 15.
                    float x = (1-(AbilityUiCameraFov- targetCamera.fieldOfView)/(AbilityUiCameraFov-MaxSize))*AbilityUiCameraX;
                    float y1 = (1-(AbilityUiCameraFov- targetCamera.fieldOfView)/(AbilityUiCameraFov-MaxSize))*AbilityUiCameraY;
                    targetCamera.rect = new Rect(new Vector2 (x, y1), new Vector2 (1, 1));
                }
                else {
                    targetCamera.rect = new Rect(new Vector2 (0, 0), new Vector2 (1, 1));
                }
            } else if (!_IsUICameraShowing && !IsInUICameraMoving) {
                targetCamera.rect = new Rect(new Vector2 (0, 0), new Vector2 (1, 1));
            }
        }

        /// <summary>
        /// Fixs the camera position. To avoid the camera jam into the rock.
        /// </summary>
        private void FixCameraPosition()
        {
            if (FixLeftRight ()) {
                FixTopBottom();
            } else if (FixTopBottom ()) {
                FixLeftRight();
            }
        }

        /// <summary>
        /// Fixs the left right.
        /// </summary>
        /// <returns><c>true</c>, if left right was fixed, <c>false</c> otherwise.</returns>
        private bool FixLeftRight()
        {
            RaycastHit hit;
            LayerMask onlyMask = 1 << LayerMask.NameToLayer ("CameraControl");

            // The screen points sit one pixel inside the screen edges, at the middle of each side.
            screenLeft.x = 1;
            screenLeft.y = Screen.height / 2f;
            screenLeft.z = 0;
            screenRight.x = Screen.width - 1;
            screenRight.y = Screen.height / 2f;
            screenRight.z = 0;
            screenTop.x = Screen.width / 2f;
            screenTop.y = 1;
            screenTop.z = 0;
            screenBottom.x = Screen.width / 2f;
            screenBottom.y = Screen.height - 1;
            screenBottom.z = 0;

            rayL = targetCamera.ScreenPointToRay (screenLeft);
            rayR = targetCamera.ScreenPointToRay (screenRight);

            // Acts only when at least one side ray hits the CameraControl layer. When exactly one
            // misses, the container steps 0.1 along world x until that side hits too. When both
            // hit, it returns true without moving.
            if (Physics.Raycast (rayL, out hit, Mathf.Infinity, onlyMask) || Physics.Raycast (rayR, out hit, Mathf.Infinity, onlyMask)) {
                if (!Physics.Raycast (rayL, out hit, Mathf.Infinity, onlyMask)) {
                    do {
                        var currentPos = cameraContainer.transform.position;
                        currentPos.x += 0.1f;
                        cameraContainer.transform.position = currentPos;
                        rayL = targetCamera.ScreenPointToRay (screenLeft);
                    } while (!Physics.Raycast (rayL, out hit, Mathf.Infinity, onlyMask));
                } else if (!Physics.Raycast (rayR, out hit, Mathf.Infinity, onlyMask)) {
                    do {
                        var currentPos = cameraContainer.transform.position;
                        currentPos.x -= 0.1f;
                        cameraContainer.transform.position = currentPos;
                        rayR = targetCamera.ScreenPointToRay (screenRight);
                    } while (!Physics.Raycast (rayR, out hit, Mathf.Infinity, onlyMask));
                }

                return true;
            }

            return false;
        }

        /// <summary>
        /// Fixs the top bottom.
        /// </summary>
        /// <returns><c>true</c>, if top bottom was fixed, <c>false</c> otherwise.</returns>
        private bool FixTopBottom()
        {
            RaycastHit hit;
            LayerMask onlyMask = 1 << LayerMask.NameToLayer ("CameraControl");

            screenLeft.x = 1;
            screenLeft.y = Screen.height / 2f;
            screenLeft.z = 0;
            screenRight.x = Screen.width - 1;
            screenRight.y = Screen.height / 2f;
            screenRight.z = 0;
            screenTop.x = Screen.width / 2f;
            screenTop.y = 1;
            screenTop.z = 0;
            screenBottom.x = Screen.width / 2f;
            screenBottom.y = Screen.height - 1;
            screenBottom.z = 0;

            rayT = targetCamera.ScreenPointToRay (screenTop);
            rayB = targetCamera.ScreenPointToRay (screenBottom);

            // Same rule as FixLeftRight, using the rays through (width/2, 1) and (width/2, height
            // - 1) and stepping 0.1 along world y.
            if (Physics.Raycast (rayT, out hit, Mathf.Infinity, onlyMask) || Physics.Raycast (rayB, out hit, Mathf.Infinity, onlyMask)) {
                if (!Physics.Raycast (rayT, out hit, Mathf.Infinity, onlyMask)) {
                    do {
                        var currentPos = cameraContainer.transform.position;
                        currentPos.y += 0.1f;
                        cameraContainer.transform.position = currentPos;
                        rayT = targetCamera.ScreenPointToRay (screenTop);
                    } while(!Physics.Raycast (rayT, out hit, Mathf.Infinity, onlyMask));
                } else if (!Physics.Raycast (rayB, out hit, Mathf.Infinity, onlyMask)) {
                    do {
                        var currentPos = cameraContainer.transform.position;
                        currentPos.y -= 0.1f;
                        cameraContainer.transform.position = currentPos;
                        rayB = targetCamera.ScreenPointToRay (screenBottom);
                    } while (!Physics.Raycast (rayB, out hit, Mathf.Infinity, onlyMask));
                }

                return true;
            }

            return false;
        }
        //return false if there is no hit.
        public bool IsOverUI ()
        {
            // Only while pressed: the first EventSystem hit decides the result. A UI or earthUI
            // object returns true and, with exactly one touch, sends screen-click and UI-click
            // events for it. An empty result sends a screen-click with null. Hits on other layers
            // return false with no event.
            if(_lastMouseDown == true)
            {
                Vector2 pointerPosition = new Vector2(Input.mousePosition.x, Input.mousePosition.y);
                PointerEventData pointerEventData = new PointerEventData(EventSystem.current);
                pointerEventData.position = pointerPosition;
                List<RaycastResult> results = new List<RaycastResult>();
                EventSystem.current.RaycastAll(pointerEventData, results);

                if(results.Count > 0)
                {
                    if(results[0].gameObject.layer == LayerMask.NameToLayer("UI") ||
                        results[0].gameObject.layer == LayerMask.NameToLayer("earthUI"))
                    {
                        if (Input.touchCount == 1) {
                            EventManager.Instance.DispatchEvent(new ScreenClickEventArgs(results[0].gameObject));
                            EventManager.Instance.DispatchEvent(new UIClickEventArgs(results[0].gameObject));
                        }
                        return true;
                    }
                }
                else
                {
                    if (Input.touchCount == 1) {
                        EventManager.Instance.DispatchEvent(new ScreenClickEventArgs(null));
                    }
                }
            }
            return false;
        }

        public bool IsOverDisaster()
        {
            // A selected disaster under a pressed touch blocks camera input the same way UI does.
            if (_lastMouseDown == true) {
                if(DisasterManager.Instance.selectedDisaster != null)
                {
                    return true;
                }
            }
            return false;
        }

        /// <summary>
        /// Sets the camera look at.
        /// </summary>
        /// <param name="newPosition">New position.</param>
        /// <param name="newSize">New size.</param>
        public bool SetCameraLookAt(Vector3 newPosition,float newSize,System.Action onMoveOver = null, bool freeze = false)
        {
            if (IsInCameraShake) {
                ShakeScreen (false);
            }

            SizeRecord = newSize;
            // The camera height the target FOV will produce, using the CameraUpdateY formula. With
            // the defaults, newSize 75 gives 5.
            float ry = (MaxSize - newSize)/(MaxSize-MinSize)*maxCameraY - startCameraY;
            Vector3 pos = new Vector3(startPos.x,startPos.y,startPos.z);
            pos.x = newPosition.x;
            pos.z = newPosition.z;
            pos.y = newPosition.y;
            // Points off the sphere are pushed along the line through the centre onto it.
            if ((EarthCenterPosition - pos).sqrMagnitude != Mathf.Pow(CameraDistanceFromEarth,2))
            {
                pos = EarthCenterPosition - (EarthCenterPosition - pos).normalized * CameraDistanceFromEarth;
            }

            float dy = -UnityEngine.Vector3.Angle (EarthCenterPosition - standardPos, EarthCenterPosition - new UnityEngine.Vector3 (standardPos.x, standardPos.y+ry+startCameraY, standardPos.z));
            float zoomAngleRatio = GetZoomAngleRatio (ry);
            float angle = dy * zoomAngleRatio;
            // The frozen snap applies no tilt and clears roll before fixing the height and aim.
            if (freeze) {
                cameraContainer.transform.position = pos;
                targetCamera.fieldOfView = newSize;
                overlayCamera.fieldOfView = newSize;
                cameraContainer.transform.rotation = Quaternion.Euler (new Vector3 (cameraContainer.transform.eulerAngles.x, cameraContainer.transform.eulerAngles.y, 0));
                CameraUpdateY();
                CameraTowardEarth();
            } else {
                var tempPosObj = new GameObject ();
                tempPosObj.transform.position = pos;
                // A temporary object standing at the target, looking at the centre and then tilted
                // for the target height, gives the final container position. It is destroyed once
                // read.
                tempPosObj.transform.LookAt (EarthCenterPosition);
                tempPosObj.transform.position = EarthCenterPosition - tempPosObj.transform.forward.normalized * CameraDistanceFromEarth;

                if (angle != 0f) {
                    tempPosObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (angle, tempPosObj.transform.right) * tempPosObj.transform.rotation;
                }

                pos = EarthCenterPosition - tempPosObj.transform.forward.normalized * CameraDistanceFromEarth;

                _cameraTargetPos = pos;
                _cameraTargetSize = newSize;
                _cameraOriginalPos = cameraContainer.transform.position;
                Destroy (tempPosObj);

                if (targetCamera.fieldOfView > MaxSize) {
                    _cameraOriginalSize = MaxSize;
                } else if (targetCamera.fieldOfView < MinSize) {
                    _cameraOriginalSize = MinSize;
                } else {
                    _cameraOriginalSize = targetCamera.fieldOfView;
                }
                //当前镜头与目标镜头没有差别则不启动镜头移动
                if ((_cameraTargetPos - _cameraOriginalPos).sqrMagnitude < 0.01f) {
                    if (Mathf.Abs (_cameraTargetSize - _cameraOriginalSize) < 0.1f) {
                        return false;
                    }
                }
                IsInTutorialMoving = true;
                OnTutorialMoveOver = onMoveOver;
            }

            // Runs only when no early return happened, so a non-frozen call also clears an earlier
            // freeze.
            IsTutorialFreezeMove = freeze;

            return true;
        }

        /// <summary>
        /// Flies to a GameObject's position using the same tilt rule. It always starts a tutorial
        /// move, with no closeness check, no callback argument and no freeze.
        /// </summary>
        public void SetCameraLookAt(GameObject targetObject, float newSize)
        {
            float ry = (MaxSize - newSize) / (MaxSize - MinSize) * maxCameraY - startCameraY;
            Vector3 pos = new Vector3(startPos.x,startPos.y,startPos.z);
            pos.x = targetObject.transform.position.x;
            pos.z = targetObject.transform.position.z;
            pos.y = targetObject.transform.position.y;
            if ((EarthCenterPosition - pos).sqrMagnitude != Mathf.Pow(CameraDistanceFromEarth,2))
            {
                pos = EarthCenterPosition - (EarthCenterPosition - pos).normalized * CameraDistanceFromEarth;
            }

            float dy = -UnityEngine.Vector3.Angle (EarthCenterPosition - standardPos, EarthCenterPosition - new UnityEngine.Vector3 (standardPos.x, standardPos.y + ry+startCameraY, standardPos.z));
            float zoomAngleRatio = GetZoomAngleRatio (ry);
            float angle = dy * zoomAngleRatio;
				
            var tempPosObj = new GameObject ();
            tempPosObj.transform.position = pos;
            tempPosObj.transform.LookAt (EarthCenterPosition);
            tempPosObj.transform.position = EarthCenterPosition - tempPosObj.transform.forward.normalized * CameraDistanceFromEarth;

            if (angle != 0f) {
                tempPosObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (angle, tempPosObj.transform.right) * tempPosObj.transform.rotation;
            }
            pos = EarthCenterPosition - tempPosObj.transform.forward.normalized * CameraDistanceFromEarth;

            _cameraTargetPos = pos;
            _cameraTargetSize = newSize;
            _cameraOriginalPos = cameraContainer.transform.position;
            Destroy (tempPosObj);

            if (targetCamera.fieldOfView > MaxSize) {
                _cameraOriginalSize = MaxSize;
            } else if (targetCamera.fieldOfView < MinSize) {
                _cameraOriginalSize = MinSize;
            } else {
                _cameraOriginalSize = targetCamera.fieldOfView;
            }

            IsInTutorialMoving = true;
        }

        /// <summary>
        /// Starts a cancellable camera operation toward a point. Frozen or ability-page states
        /// ignore the request but still return true, and false means the camera is already there.
        /// </summary>
        public bool SetCameraLookEarthPosition(Vector3 newPosition,float newSize)
        {
            if (IsTutorialFreezeMove) {
                return true;
            }

            if (_IsUICameraShowing) {
                return true;
            }

            float ry = (MaxSize - newSize) / (MaxSize - MinSize) * maxCameraY - startCameraY;
            Vector3 pos = new Vector3(startPos.x,startPos.y,startPos.z);
            pos.x = newPosition.x;
            pos.z = newPosition.z;
            pos.y = newPosition.y;
            if ((EarthCenterPosition - pos).sqrMagnitude != System.Math.Pow(CameraDistanceFromEarth,2))
            {
                pos = EarthCenterPosition - (EarthCenterPosition - pos).normalized * CameraDistanceFromEarth;
            }

            float dy = -UnityEngine.Vector3.Angle (EarthCenterPosition - standardPos, EarthCenterPosition - new UnityEngine.Vector3 (standardPos.x, standardPos.y + ry+startCameraY, standardPos.z));
            float zoomAngleRatio = GetZoomAngleRatio (ry);
            float angle = dy * zoomAngleRatio;
            var tempPosObj = new GameObject ();
            tempPosObj.transform.position = pos;
            tempPosObj.transform.LookAt (EarthCenterPosition);
            tempPosObj.transform.position = EarthCenterPosition - tempPosObj.transform.forward.normalized * CameraDistanceFromEarth;

            if (angle != 0f) {
                tempPosObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (angle, tempPosObj.transform.right) * tempPosObj.transform.rotation;
            }
            pos = EarthCenterPosition - tempPosObj.transform.forward.normalized * CameraDistanceFromEarth;

            _cameraTargetPos = pos;
            _cameraTargetSize = newSize;
            _cameraOriginalPos = cameraContainer.transform.position;
            Destroy (tempPosObj);

            if (targetCamera.fieldOfView > MaxSize) {
                _cameraOriginalSize = MaxSize;
            } else if (targetCamera.fieldOfView < MinSize) {
                _cameraOriginalSize = MinSize;
            } else {
                _cameraOriginalSize = targetCamera.fieldOfView;
            }

            //当前镜头与目标镜头没有差别则不启动镜头移动
            if ((_cameraTargetPos - _cameraOriginalPos).sqrMagnitude < 0.01f) {
                if (Mathf.Abs (_cameraTargetSize - _cameraOriginalSize) < 0.1f) {
                    return false;
                }
            }

            IsInCameraOperation = true;


            return true;
        }

        /// <summary>
        /// Clears any freeze unless ignorlFreeze is false while frozen. With ZoomOut, it starts a
        /// camera operation to MaxSize at the current position with the current tilt removed. At
        /// MaxSize the tilt formula gives zero, so that is exactly the zoomed-out pose.
        /// </summary>
        public void ReleaseCamera(bool ZoomOut = false, bool ignorlFreeze = true)
        {
            if (!ignorlFreeze && IsTutorialFreezeMove) {
                return;
            }

            if (IsTutorialFreezeMove) {
                IsTutorialFreezeMove = false;
            }

            if (ZoomOut) {
                UpdateCameraRotateAngle();

                var tempPosObj = new GameObject ();
                tempPosObj.transform.position = cameraContainer.transform.position;
                tempPosObj.transform.rotation = cameraContainer.transform.rotation;
                //Rotate target by RotateSpeed degrees
                if (_CameraRotateAngle != 0f) {
                    tempPosObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (-_CameraRotateAngle, tempPosObj.transform.right) * tempPosObj.transform.rotation;
                }
                tempPosObj.transform.position = EarthCenterPosition - tempPosObj.transform.forward.normalized * CameraDistanceFromEarth;
                var pos = EarthCenterPosition - tempPosObj.transform.forward.normalized * CameraDistanceFromEarth;

                _cameraTargetPos = pos;
                _cameraTargetSize = MaxSize;
                _cameraOriginalPos = cameraContainer.transform.position;

                if (targetCamera.fieldOfView > MaxSize) {
                    _cameraOriginalSize = MaxSize;
                } else if (targetCamera.fieldOfView < MinSize) {
                    _cameraOriginalSize = MinSize;
                } else {
                    _cameraOriginalSize = targetCamera.fieldOfView;
                }

                IsInCameraOperation = true;
                Destroy (tempPosObj);
            }
        }

        /// <summary>
        /// 判断当前相机位置能否使用锁定
        /// </summary>
        public bool IsCameraPositionLegalForLockSetting()
        {
            bool result = false;

            var forward = cameraContainer.transform.forward;
            var dotFactor = Vector3.Dot(_earthNormal, forward.normalized);

            if (dotFactor < rotationLockLimitVertical.x || dotFactor > rotationLockLimitVertical.y)
            {
                result = false;
            }else
            {
                result = true;
            }

            return result;
        }

        /// <summary>
        /// Like ReleaseCamera, but the target is the view from startPos toward the centre. It runs
        /// as a UI move, which neither pauses logic nor allows a touch to cancel it, and it zooms
        /// out by default.
        /// </summary>
        public void ReleaseCameraForLock(bool ZoomOut = true, bool ignorlFreeze = true)
        {
            if (!ignorlFreeze && IsTutorialFreezeMove) {
                return;
            }

            if (IsTutorialFreezeMove) {
                IsTutorialFreezeMove = false;
            }

            if (ZoomOut) {

                UpdateCameraRotateAngle();

                var tempPosObj = new GameObject ();
                tempPosObj.transform.position = startPos;
                tempPosObj.transform.LookAt (EarthCenterPosition);
                //Rotate target by RotateSpeed degrees
                if (_CameraRotateAngle != 0f) {
                    tempPosObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (-_CameraRotateAngle, tempPosObj.transform.right) * tempPosObj.transform.rotation;
                }
                tempPosObj.transform.position = EarthCenterPosition - tempPosObj.transform.forward.normalized * CameraDistanceFromEarth;
                var pos = EarthCenterPosition - tempPosObj.transform.forward.normalized * CameraDistanceFromEarth;

                _cameraTargetPos = pos;
                _cameraTargetSize = MaxSize;
                _cameraOriginalPos = cameraContainer.transform.position;

                if (targetCamera.fieldOfView > MaxSize) {
                    _cameraOriginalSize = MaxSize;
                } else if (targetCamera.fieldOfView < MinSize) {
                    _cameraOriginalSize = MinSize;
                } else {
                    _cameraOriginalSize = targetCamera.fieldOfView;
                }
                IsInUICameraMoving = true;
                Destroy (tempPosObj);
            }
        }

        public void ResetRotation()
        {
            if (IsTutorialFreezeMove) {
                return;
            }

            // eulerAngles.z lies in 0..360, so only roll just above zero counts as none; 359.95
            // still triggers a reset.
            if (Mathf.Abs (cameraContainer.transform.eulerAngles.z) < 0.1f) {
                return;
            }

            // Position and FOV targets equal the current values. The camera operation therefore
            // only turns the roll back, which UpdateCameraPosition does when rotation lock is on;
            // otherwise it finishes at once.
            _cameraTargetPos = cameraContainer.transform.position;

            if (targetCamera.fieldOfView > MaxSize) {
                _cameraTargetSize = MaxSize;
            } else if (targetCamera.fieldOfView < MinSize) {
                _cameraTargetSize = MinSize;
            } else {
                _cameraTargetSize = targetCamera.fieldOfView;
            }

            _cameraOriginalPos = cameraContainer.transform.position;
            if (targetCamera.fieldOfView > MaxSize) {
                _cameraOriginalSize = MaxSize;
            } else if (targetCamera.fieldOfView < MinSize) {
                _cameraOriginalSize = MinSize;
            } else {
                _cameraOriginalSize = targetCamera.fieldOfView;
            }
            IsInCameraOperation = true;
        }

        /// <summary>
        /// Spins the container about world up at _sightseeingSpeed degrees per second and puts it
        /// back on the sphere.
        /// </summary>
        void UpdateSightseeingPosition()
        {
            cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis (_sightseeingSpeed * Time.deltaTime,Vector3.up) * cameraContainer.transform.rotation;
            cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;
        }

        /// <summary>
        /// One frame of a scripted move. It derives speeds from the move's duration, then, when
        /// rotation lock is on, turns roll toward zero, then moves the position and FOV toward the
        /// target. On arrival it snaps to the target and clears whichever move flag was set.
        /// </summary>
        void UpdateCameraPosition()
        {
            if (currentStatus != Status.IDLE) {
                currentStatus = Status.IDLE;
            }

            float disSize = _cameraTargetSize - _cameraOriginalSize;
            float speed = 0;
            float sizeSpeed = 0;
            float minSpeed = 30;
            bool isSizeMoveOver = false;
            bool isRotationOver = false;
            if (_IsInSeaLevelRisingMove) {
                // Sea-level moves use a fixed position speed, with a boost when far from both
                // targets. FOV speed is the size change over normalMoveTime, at least
                // sizeMinSpeed.
                speed = seaLevelRisingMovingSpeed;
                sizeSpeed = disSize / normalMoveTime;

                if (sizeSpeed != 0 && Mathf.Abs (sizeSpeed) < sizeMinSpeed) {
                    sizeSpeed = sizeSpeed > 0 ? sizeMinSpeed : -sizeMinSpeed;
                }

                if (speed != 0) {
                    float distCurPos = (cameraContainer.transform.position - _cameraTargetPos).sqrMagnitude;
                    float distLastPos = (cameraContainer.transform.position - _cameraLastTargetPos).sqrMagnitude;
                    float startAdd = (0.8f * 0.8f);
                    float speedPow = seaLevelRisingMovingSpeed * seaLevelRisingMovingSpeed;
                    if ((distCurPos / speedPow > startAdd) && (distLastPos / speedPow > startAdd)) {
                        speed = speed * 1.8f;
                    }
                }

                minSpeed = 5;
            } else {
                // Other moves cover the whole distance in the configured time. With normalMoveTime
                // 1, a 50-unit move runs at 50 units per second. Size speed keeps its sign and is
                // raised to at least sizeMinSpeed, so 110 to 105 becomes -16 per second instead of
                // -5.
                float disPos = (_cameraOriginalPos - _cameraTargetPos).magnitude;
                if (IsInTutorialMoving) {
                    speed = disPos / tutorialMoveTime;
                    sizeSpeed = disSize / tutorialMoveTime;
                } else {
                    speed = disPos / normalMoveTime;
                    sizeSpeed = disSize / normalMoveTime;
                }

                if (speed != 0 && Mathf.Abs (speed) < moveMinSpeed) {
                    speed = speed > 0 ? moveMinSpeed : -speed;
                }

                if (sizeSpeed != 0 && Mathf.Abs (sizeSpeed) < sizeMinSpeed) {
                    sizeSpeed = sizeSpeed > 0 ? sizeMinSpeed : -sizeMinSpeed;
                }
            }

            // UI moves use a fixed FOV rate of (MaxSize - MinSize) / normalMoveTime, 70 per second
            // by default, scaled by how far zoomed-in the move began, and double the position
            // speed.
            if (IsInUICameraMoving) {
                float minCameraSize = 0;
                if (_cameraOriginalSize < _cameraTargetSize) {
                    minCameraSize = _cameraOriginalSize;
                } else {
                    minCameraSize = _cameraTargetSize;
                }

                //Ability打开关闭耗时过长，修改移动速度
                sizeSpeed = sizeSpeed>0 ? (MaxSize - MinSize) / normalMoveTime : - (MaxSize - MinSize) / normalMoveTime;//ability镜头速度成倍数关系时太大或太小，按FOV等速运动

                float UR = (MaxSize - minCameraSize)/(MaxSize - MinSize); //计算uiR代表“UI镜头角度偏移距离/X-FOV-Distance” 
                float XR = (AbilityUiCameraFov-MaxSize)/(MaxSize-MinSize);//计算XR代表“1角度X-FOV偏移中X-FOV镜头出去的比例” 

                if (targetCamera.fieldOfView >= MaxSize) {
                    // Past MaxSize the factor runs from 0.6 up to 0.6 + 1.2 * XR, and below
                    // MaxSize from 1.2 to 2.4. With the defaults, opening from FOV 75 gives UR
                    // 0.5, so about 126 degrees per second below MaxSize and about 48 above.
                    sizeSpeed = sizeSpeed * (0.6f + UR * 1.2f * XR); //从UR(0,1]=0.6 至 1.8
                } else {
                    sizeSpeed = sizeSpeed * ( 1.2f + UR * 1.2f); //0到2.4
                }
                speed = speed * 2;
            }

            //move position.
            Vector3 cameraVector = EarthCenterPosition - cameraContainer.transform.position;
            // Both directions are flattened to the horizontal plane. When the target lies more
            // than 70 degrees around from the camera, the camera orbits about world up at
            // _sightseeingSpeed * minSpeed degrees per second (300 normally, 50 for sea-level
            // moves) instead of interpolating.
            Vector3 tempTargetPos = EarthCenterPosition - _cameraTargetPos;
            cameraVector.y = 0;
            tempTargetPos.y = 0;
            float leftAngle = Vector3.Angle (cameraVector, tempTargetPos);
            if (cameraVector.sqrMagnitude == 0 || tempTargetPos.sqrMagnitude == 0) {
                leftAngle = 0;
            }

            Vector3 dirNormal = _cameraTargetPos - cameraContainer.transform.position;

           

            bool isSizeSpeedPositive = _cameraTargetSize - targetCamera.fieldOfView > 0 ? true : false;

             if (Mathf.Abs (cameraContainer.transform.eulerAngles.z) >= 0.1f && GameSettings.Instance.rotationLock) {
                //angle rotate
                float rotateAngle = rotateSpeed * Time.deltaTime;
                if (cameraContainer.transform.eulerAngles.z > 180f) {
                    if (Mathf.Abs (cameraContainer.transform.eulerAngles.z - 360f) <= rotateAngle*1.2f) {
                        cameraContainer.transform.rotation = Quaternion.Euler (new Vector3 (cameraContainer.transform.eulerAngles.x, cameraContainer.transform.eulerAngles.y, 0f));
                        isRotationOver = true;
                    } else {
                        cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis (rotateAngle, cameraContainer.transform.forward) * cameraContainer.transform.rotation;
                    }
                } else if (cameraContainer.transform.eulerAngles.z <= 180f) {
                    if (Mathf.Abs (cameraContainer.transform.eulerAngles.z - 360f) <= rotateAngle*1.2f) {
                        cameraContainer.transform.rotation = Quaternion.Euler (new Vector3 (cameraContainer.transform.eulerAngles.x, cameraContainer.transform.eulerAngles.y, 0f));
                        isRotationOver = true;
                    } else {
                        cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis (-rotateAngle, cameraContainer.transform.forward) * cameraContainer.transform.rotation;
                    }
                }
			}

            if (leftAngle > 70) {
                Vector3 zAnis = Vector3.Cross (tempTargetPos, cameraVector);
                    if (zAnis.y < 0) {
                        cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis (_sightseeingSpeed * minSpeed * Time.deltaTime, Vector3.up) * cameraContainer.transform.rotation;
                        cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;
                    } else {
                        cameraContainer.transform.rotation = UnityEngine.Quaternion.AngleAxis (-_sightseeingSpeed * minSpeed * Time.deltaTime, Vector3.up) * cameraContainer.transform.rotation;
                        cameraContainer.transform.position = EarthCenterPosition - cameraContainer.transform.forward.normalized * CameraDistanceFromEarth;
                	}
            } else if (dirNormal.sqrMagnitude == 0) {
                cameraContainer.transform.position = _cameraTargetPos;
                CameraTowardEarth ();
            } else if (dirNormal.sqrMagnitude > 0) {
                // The fraction is Δt divided by the time left at the current speed, capped at 1.
                // Twenty units left at 40 units per second and 60 fps gives 1/30 of the remaining
                // arc this frame.
                float time = dirNormal.magnitude / speed;
                float time2 = (Time.deltaTime / time)>1f ? 1f :(Time.deltaTime / time);
                cameraContainer.transform.position = Vector3.Slerp(cameraContainer.transform.position,_cameraTargetPos,time2);//球心插值一遍完成线性插值和弧长插值
                CameraTowardEarth ();
            }
            // FOV snaps when no change is needed or when within 1.2 frame steps. Otherwise it
            // steps, and a step that crosses the target is pulled back onto it.
            if (sizeSpeed == 0) {
                isSizeMoveOver = true;
                targetCamera.fieldOfView = _cameraTargetSize;
                CameraUpdateY ();
            } else if (Mathf.Abs (targetCamera.fieldOfView - _cameraTargetSize) <= (Time.deltaTime * sizeSpeed * 1.2f) && Mathf.Abs (targetCamera.fieldOfView - _cameraTargetSize) > 0) {
                isSizeMoveOver = true;
                targetCamera.fieldOfView = _cameraTargetSize;
                CameraUpdateY ();
            } else if (Mathf.Abs (targetCamera.fieldOfView - _cameraTargetSize) > 0) {
                float fovSpeed = targetCamera.fieldOfView + Time.deltaTime * sizeSpeed;
                targetCamera.fieldOfView = fovSpeed;
                if (isSizeSpeedPositive != ((_cameraTargetSize - targetCamera.fieldOfView) > 0 ? true : false)) {
                    targetCamera.fieldOfView = _cameraTargetSize;
                }
                CameraUpdateY ();
            }

            // Arrival needs the roll settled (or lock off), the position within 0.1 units and the
            // FOV within 0.1 degrees or finished.
            if (Mathf.Abs (cameraContainer.transform.eulerAngles.z) < 0.1f || isRotationOver || !GameSettings.Instance.rotationLock) {
                if ((cameraContainer.transform.position - _cameraTargetPos).sqrMagnitude < 0.01f) {
                if (Mathf.Abs (targetCamera.fieldOfView - _cameraTargetSize) < 0.1f || isSizeMoveOver) {
                        if (GameSettings.Instance.rotationLock) {
                            cameraContainer.transform.rotation = Quaternion.Euler (new Vector3 (cameraContainer.transform.eulerAngles.x, cameraContainer.transform.eulerAngles.y, 0f));
                        }
                        cameraContainer.transform.position = _cameraTargetPos;
                        CameraTowardEarth ();
                        targetCamera.fieldOfView = _cameraTargetSize;
                        CameraUpdateY ();
                        if (IsInTutorialMoving) {

                            // Clearing the flag first restores the time state. The callback is
                            // taken out of the field before it runs, so it may start a new
                            // tutorial move with its own callback.
                            IsInTutorialMoving = false;
                            if (OnTutorialMoveOver != null) {
                                var onMoveOver = OnTutorialMoveOver;
                                OnTutorialMoveOver = null;
                                onMoveOver();
                            }
                        }

                        if (IsInCameraOperation) {
                            IsInCameraOperation = false;
                        }
                        if (IsInUICameraMoving) {
                            IsInUICameraMoving = false;
                        }
                        if(_IsInSeaLevelRisingMove)
                        {
                            _IsInSeaLevelRisingMove = false;
                        }

                    }

                }
            }
            overlayCamera.fieldOfView = targetCamera.fieldOfView;
        }

        /// <summary>
        /// Opens the ability view: deselects disasters, hides the Disaster layer and HUD effects,
        /// then widens to AbilityUiCameraFov from the current position with the tilt removed.
        /// _IsUICameraShowing is set before the move flag so the setter hides the source icons, and
        /// it also blocks zoom, inertia, rolling and FOV spring-back.
        /// </summary>
        public void ShowAbilityPage()
        {
            DisasterManager.Instance.DeselectAllDisaster ();

            _cullingMask = targetCamera.cullingMask;
            int disasterLayer = LayerMask.NameToLayer("Disaster");
            int tempCullingMask = _cullingMask & ~(1 << disasterLayer);
            targetCamera.cullingMask = tempCullingMask;
            HudVFXCanvas.Instance.visible = false;
            UpdateCameraRotateAngle ();

            posObj.transform.position = cameraContainer.transform.position;
            posObj.transform.rotation = cameraContainer.transform.rotation;

            Panel_SourceBillboard panelSourceBillboard = UIManager.Instance.GetPanel (UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            panelSourceBillboard.HideSourceIcon ();

            //Rotate target by RotateSpeed degrees
            if (_CameraRotateAngle != 0f) {
                posObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (-_CameraRotateAngle, posObj.transform.right) * posObj.transform.rotation;
            }

            posObj.transform.position = EarthCenterPosition - posObj.transform.forward.normalized * CameraDistanceFromEarth;

            _cameraTargetPos = posObj.transform.position;
            _cameraTargetSize = AbilityUiCameraFov;
            _cameraOriginalPos = cameraContainer.transform.position;
            _cameraOriginalSize = targetCamera.fieldOfView;
            if (targetCamera.fieldOfView > MaxSize) {
                _cameraOriginalSize = MaxSize;
            } else if (targetCamera.fieldOfView < MinSize) {
                _cameraOriginalSize = MinSize;
            } else {
                _cameraOriginalSize = targetCamera.fieldOfView;
            }
            _IsUICameraShowing = true;
            IsInUICameraMoving = true;
        }

        /// <summary>
        /// Like the look-at methods, but built on posObj and run as a UI move, with no closeness
        /// check; it always returns true.
        /// </summary>
        public bool SetCameraPositionForUI(Vector3 newPosition,float newSize)
        {
            float ry = (MaxSize - newSize) / (MaxSize - MinSize) * maxCameraY - startCameraY;
            Vector3 pos = new Vector3(startPos.x,startPos.y,startPos.z);
            pos.x = newPosition.x;
            pos.z = newPosition.z;
            pos.y = newPosition.y;
            if ((EarthCenterPosition - pos).sqrMagnitude != Mathf.Pow(CameraDistanceFromEarth,2))
            {
                pos = EarthCenterPosition - (EarthCenterPosition - pos).normalized * CameraDistanceFromEarth;
            }

            float dy = -UnityEngine.Vector3.Angle (EarthCenterPosition - standardPos, EarthCenterPosition - new UnityEngine.Vector3 (standardPos.x, standardPos.y + ry+startCameraY, standardPos.z));
            float zoomAngleRatio = GetZoomAngleRatio (ry);
            float angle = dy * zoomAngleRatio;
            posObj.transform.position = pos;
            posObj.transform.LookAt (EarthCenterPosition);
            posObj.transform.position = EarthCenterPosition - posObj.transform.forward.normalized * CameraDistanceFromEarth;
            if (angle != 0f) {
                posObj.transform.rotation = UnityEngine.Quaternion.AngleAxis (angle, posObj.transform.right) * posObj.transform.rotation;
            }
            pos = EarthCenterPosition - posObj.transform.forward.normalized * CameraDistanceFromEarth;

            _cameraTargetPos = pos;
            _cameraTargetSize = newSize;
            _cameraOriginalPos = cameraContainer.transform.position;



            if (targetCamera.fieldOfView > MaxSize) {
                _cameraOriginalSize = MaxSize;
            } else if (targetCamera.fieldOfView < MinSize) {
                _cameraOriginalSize = MinSize;
            } else {
                _cameraOriginalSize = targetCamera.fieldOfView;
            }

            IsInUICameraMoving = true;

            return true;
        }

        /// <summary>
        /// The showing flag is cleared before the move so that, on arrival, the setter shows the
        /// icons again and CameraUpdateY resets the viewport. Targeting the current position at
        /// MaxSize gives a zero tilt, so the camera ends looking straight at the centre.
        /// </summary>
        public void HideAbilityPage()
        {
            _IsUICameraShowing = false;
            targetCamera.cullingMask = _cullingMask;
            SetCameraPositionForUI (cameraContainer.transform.position, MaxSize);
            HudVFXCanvas.Instance.visible = true;
        }

        /// <summary>
        /// 开始海平面上升
        /// </summary>
        public DisasterBase StartSeaLevelRisingSequence1()
        {
			// Saves rotationLock and switches it off for the flight. It creates the sea-level
			// disaster at block 1006 and records it on the block, resumes time if the player had
			// paused manually, and marks the world sequence as started, which blocks camera input
			// and cancel checks in OnUpdate.
			SoundManager.PlayConnection ("sea1", false);
            originalLockType = GameSettings.Instance.rotationLock;
            GameSettings.Instance.rotationLock = false;
            Block block = WorldManager.Instance.GetBlockDictionary()[1006];

            DisasterBase disasterBase = DisasterManager.Instance.CreateDisaster(EDisasterType.SEALEVELRISING, block.transform.position, 0);
            block.InsertInPastDisaterDictionary(disasterBase.type, disasterBase.UniqueId);
            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_PAUSE && TimeManager.Instance.IsManullyPaused)
            {
                TimeManager.Instance.TimePlay();
                Panel_InGameHUD panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                panelInGameHUD.ResetTimeButtonVisualState();
            }
            WorldManager.Instance.IsSequenceStart = true;

            // The coroutine runs the rest of the sequence; the disaster is returned at once.
            StartCoroutine(SeaLevelRisingDisasterStart(1006, SeaLevelRisingDestroyCity1));
            return disasterBase;
        }
        /// <summary>
        /// 开始海平面上升
        /// </summary>
        public DisasterBase StartSeaLevelRisingSequence2()
        {
			SoundManager.PlayConnection ("sea2", false);
            Block block = WorldManager.Instance.GetBlockDictionary()[6010];
            originalLockType = GameSettings.Instance.rotationLock;
            GameSettings.Instance.rotationLock = false;
            DisasterBase disasterBase = DisasterManager.Instance.CreateDisaster(EDisasterType.SEALEVELRISING, block.transform.position, 0);
            block.InsertInPastDisaterDictionary(disasterBase.type, disasterBase.UniqueId);
            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_PAUSE && TimeManager.Instance.IsManullyPaused)
            {
                TimeManager.Instance.TimePlay();
                Panel_InGameHUD panelInGameHUD = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
                panelInGameHUD.ResetTimeButtonVisualState();
            }
            WorldManager.Instance.IsSequenceStart = true;

            // Same steps as the first sequence, for block 6010 and the second city list.
            StartCoroutine(SeaLevelRisingDisasterStart(6010, SeaLevelRisingDestroyCity2));
            return disasterBase;
        }

        /// <summary>
        /// Fades the HUD out, flies the camera to the block at seaLevelRisingFOV with logic paused,
        /// then resumes play. It shows two news items six game-time units apart, then turns
        /// rotation lock on, pauses logic and starts flooding the cities.
        /// </summary>
        public IEnumerator SeaLevelRisingDisasterStart(int blockId, List<int> cityList)
        {
            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            hud.PlayFadeOut();
            // One frame is yielded after starting the fade, before the animation flag is polled.
            yield return null;
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }

            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);
            int gameTime = 0;
            Block land = WorldManager.Instance.GetBlockDictionary()[blockId];
            // A false result means the camera is already there, so play resumes without waiting
            // for a move.
            if (SetCameraPositionForSeaLevelRising(land.transform.position, seaLevelRisingFOV))
            {
                while (_IsInSeaLevelRisingMove)
                {
                    yield return null;
                }
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
                gameTime = TimeManager.Instance.gameTime;
                yield return null;
            }
            else
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
                gameTime = TimeManager.Instance.gameTime;
                yield return null;
            }

            //弹出海平面上升的小新闻
            UIManager.Instance.ShowPanel(UIPanelType.InGame_NewsSmall,true, false);

            Panel_NewsSmall panel = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsSmall) as Panel_NewsSmall;
            GlobalTableStatic globalTable = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);


            if (blockId == 1006)
                panel.SetLayout(LocalizationManager.Instance.GetText("LOC_SeaLevelRising_Smallnews_Title_1"), LocalizationManager.Instance.GetText("LOC_News_SmallNews_011"), 10, globalTable.SmallNewsLifetime, globalTable.SmallNewsMinInterval, 0);
            else if (blockId == 6010)
                panel.SetLayout(LocalizationManager.Instance.GetText("LOC_SeaLevelRising_Smallnews_Title_1"), LocalizationManager.Instance.GetText("LOC_News_SmallNews_013"), 10, globalTable.SmallNewsLifetime, globalTable.SmallNewsMinInterval, 0);

            SoundManager.PlaySFX("item_icemelting", false, 0, float.MaxValue, float.MaxValue, default(Vector3), null, SoundDuckingSetting.DoNotDuck);

            // Counts TimeManager.gameTime, so it advances only while the game state lets game time
            // run.
            while (TimeManager.Instance.gameTime - gameTime < 6)
            {
                yield return null;
            }

            if (blockId == 1006)
                panel.SetLayout(LocalizationManager.Instance.GetText("LOC_SeaLevelRising_Smallnews_Title_2"), LocalizationManager.Instance.GetText("LOC_News_SmallNews_012"), 10, globalTable.SmallNewsLifetime, globalTable.SmallNewsMinInterval, 0);
            else
                panel.SetLayout(LocalizationManager.Instance.GetText("LOC_SeaLevelRising_Smallnews_Title_2"), LocalizationManager.Instance.GetText("LOC_News_SmallNews_012"), 10, globalTable.SmallNewsLifetime, globalTable.SmallNewsMinInterval, 0);

            GameSettings.Instance.rotationLock = true;
            TimeManager.Instance.SetGameState(TimeManager.EGameState.LOGIC_PAUSE);
            StartCoroutine(SeaLevelRisingCityDestroy(cityList));
        }

        /// <summary>
        /// Floods the listed cities one per camera arrival. Destroyed cities are skipped. Each live
        /// city starts its countdown and a tsunami once the camera has stopped, then the camera
        /// heads for the next city. On the final index, every earlier city not yet destroyed or
        /// started is destroyed at once.
        /// </summary>
        public IEnumerator SeaLevelRisingCityDestroy(List<int> cityList)
        {
            int cityIndex = 0;
            DateTime lastExposeTime = DateTime.Now;
            List<int> playedCities = new List<int>();
            bool isFirstSeaLevelRisingCity = true; // 第一个要被城市相机对准的城市
            while (cityIndex < cityList.Count)
            {
                SourceNode city = WorldManager.Instance.GetSourceNode(cityList[cityIndex]);
                if (cityIndex == cityList.Count - 1)
                {
                    // Cities marked here are destroyed immediately, without a countdown or a
                    // camera visit.
                    for (int i = 0; i < cityIndex; i++)
                    {
                        var tempCity = WorldManager.Instance.GetSourceNode(cityList[i]);
                        if (!tempCity.GetIsDestroyed() && !playedCities.Contains(tempCity.m_sourceId))
                        {
                            playedCities.Add(tempCity.m_sourceId);
                            tempCity.SetIsDestroyed(true);
                            tempCity.FinalDisasterType = EDisasterType.TSUNAMI;
                            DisasterManager.Instance.CreateDisaster(EDisasterType.TSUNAMI, tempCity.transform.position, 0);
                        }
                    }
                }

                if (city.GetIsDestroyed())
                {
                    cityIndex++;
                    continue;
                }

                if (isFirstSeaLevelRisingCity)
                {
                    SetTargetPositionForSeaLevelRising(city.transform.position);
                    isFirstSeaLevelRisingCity = false;
                }

                // Waiting for _IsInSeaLevelRisingMove to clear makes each city start its countdown
                // only after the camera has reached it.
                if (!_IsInSeaLevelRisingMove && !playedCities.Contains(city.m_sourceId))
                {
                    lastExposeTime = DateTime.Now;
                    playedCities.Add(city.m_sourceId);
                    StartCoroutine(city.DestroyCityCountDown(_timeDestroyCityCountDown, EDisasterType.TSUNAMI));
                    DisasterManager.Instance.CreateDisaster(EDisasterType.TSUNAMI, city.transform.position, 0);
                    cityIndex++;
                    if (cityIndex < cityList.Count)
                    {
                        var nextCity = WorldManager.Instance.GetSourceNode(cityList[cityIndex]);
                        if (!playedCities.Contains(nextCity.m_sourceId))
                        {
                            SetTargetPositionForSeaLevelRising(nextCity.transform.position);
                        }
                    }
                }

                yield return null;
            }
            // When every city was already destroyed, the camera still moves to the first one.
            if (isFirstSeaLevelRisingCity && cityList.Count > 0)
            {
                SourceNode city = WorldManager.Instance.GetSourceNode(cityList[0]);
                if (city != null)
                {
                    SetTargetPositionForSeaLevelRising(city.transform.position);
                }
            }
            // The last id in the list decides when the closing step runs.
            StartCoroutine(_PopNewsWhenTheLastCityDestroyed(cityList[cityList.Count-1]));
        }

        /// <summary>
        /// Waits up to five seconds of real time, unaffected by time scale, for the last city to be
        /// destroyed, logging and continuing on timeout. It then fades the HUD in, prunes null
        /// disasters, ends the sequence, restores rotation lock and resumes time, or pauses it if
        /// the news hint panel is open.
        /// </summary>
        private IEnumerator _PopNewsWhenTheLastCityDestroyed(int cityId)
        {
            yield return null;

            float exceptionTimeCounter = Time.realtimeSinceStartup;
            SourceNode city = WorldManager.Instance.GetSourceNode(cityId);
            if (city != null)
            {
                while (!city.GetIsDestroyed())
                {
                    if (Time.realtimeSinceStartup - exceptionTimeCounter > 5f)
                    {
                        Debug.LogErrorFormat("Time out! City {0} was not destroyed!", city.m_sourceId);
                        break;
                    }
                    yield return null;
                }
            }

            Panel_InGameHUD hud = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
            hud.PlayFadeIn();
            while (hud.IsFadeInOutAnimPlaying())
            {
                yield return null;
            }
            int dCount = DisasterManager.Instance.activeDisasterList.Count;
            // Walking backwards means RemoveAt never shifts an entry that has not been checked
            // yet.
            int i = dCount - 1;
            while (i >= 0)
            {
                if (DisasterManager.Instance.activeDisasterList[i] == null)
                {
                    DisasterManager.Instance.activeDisasterList.RemoveAt(i);
                }
                i--;
            }
            WorldManager.Instance.IsSequenceStart = false;
            GameSettings.Instance.rotationLock = originalLockType;

            Panel_NewsHint newsPanel = UIManager.Instance.GetPanel(UIPanelType.InGame_NewsHint) as Panel_NewsHint;
            if (newsPanel != null && newsPanel.gameObject.activeSelf)
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_PAUSE);
            }
            else
            {
                TimeManager.Instance.SetGameState(TimeManager.EGameState.GAME_ON);
            }
        }

        /// <summary>
        /// Targets the point projected onto the sphere with no tilt and the given FOV, and starts a
        /// sea-level move. It returns false when the camera is already within 0.1 units and 0.1
        /// degrees of FOV.
        /// </summary>
        public bool SetCameraPositionForSeaLevelRising(Vector3 newPosition, float newSize)
        {
            if (IsInCameraShake)
            {
                ShakeScreen(false);
            }
            Vector3 pos = new Vector3(newPosition.x, newPosition.y, newPosition.z);
            if ((EarthCenterPosition - pos).sqrMagnitude != Mathf.Pow(CameraDistanceFromEarth, 2))
            {
                pos = EarthCenterPosition - (EarthCenterPosition - pos).normalized * CameraDistanceFromEarth;
            }

            posObj.transform.position = pos;
            posObj.transform.LookAt(EarthCenterPosition);

            _cameraTargetPos = pos;
            _cameraTargetSize = newSize;
            _cameraOriginalPos = cameraContainer.transform.position;

            if (targetCamera.fieldOfView > MaxSize)
            {
                _cameraOriginalSize = MaxSize;
            }
            else if (targetCamera.fieldOfView < MinSize)
            {
                _cameraOriginalSize = MinSize;
            }
            else
            {
                _cameraOriginalSize = targetCamera.fieldOfView;
            }

            //当前镜头与目标镜头没有差别则不启动镜头移动
            if ((_cameraTargetPos - _cameraOriginalPos).sqrMagnitude < 0.01f)
            {
                if (Mathf.Abs(_cameraTargetSize - _cameraOriginalSize) < 0.1f)
                {
                    return false;
                }
            }
            _IsInSeaLevelRisingMove = true;

            return true;
        }
        /// <summary>
        /// Retargets a sea-level move without touching the FOV target, so the FOV stays at the
        /// value set by SetCameraPositionForSeaLevelRising. The current position is stored as the
        /// previous target for the speed boost check, and the move always starts.
        /// </summary>
        public void SetTargetPositionForSeaLevelRising(Vector3 newPosition)
        {
            if (IsInCameraShake)
            {
                ShakeScreen(false);
            }
            Vector3 pos = new Vector3(newPosition.x, newPosition.y, newPosition.z);
            if ((EarthCenterPosition - pos).sqrMagnitude != Mathf.Pow(CameraDistanceFromEarth, 2))
            {
                pos = EarthCenterPosition - (EarthCenterPosition - pos).normalized * CameraDistanceFromEarth;
            }

            _cameraLastTargetPos = cameraContainer.transform.position;
            _cameraTargetPos = pos;
            _IsInSeaLevelRisingMove = true;
        }
    }
}
