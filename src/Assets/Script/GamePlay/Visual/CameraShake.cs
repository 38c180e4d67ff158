/*
 * Shakes five cameras held by the CameraControl singleton by adding a fresh random offset to each
 * camera's local position on every unpaused frame, then puts them back. OnEnable records each
 * camera's transform and resting local position. ShakeScreen(true) re-captures those resting
 * positions and starts the shake, and Update runs _OnShake until the counter reaches
 * shakeDuration. _OffShake then restores every camera. Other code can read or replace the EARTH
 * resting position through the Get and Set methods.
 */
using System.Collections.Generic;

using UnityEngine;

using Assets.Script.Manager;

namespace Assets.Script.GamePlay.Visual
{
    public class CameraShake : MonoBehaviour
    {
        /// <summary>
        /// The counter grows by deltaTime times decreaseFactor, so a shake lasts shakeDuration /
        /// decreaseFactor seconds: 0.5 / 1 gives 0.5 s, and a decreaseFactor of 2 gives 0.25 s.
        /// </summary>
        public float shakeDuration = 0.5f;	        
        /// <summary>
        /// This is the radius of each random offset. With 0.5, a camera moves at most 0.5 units
        /// from its resting position.
        /// </summary>
        public float shakeAmount = 0.5f;     
        public float decreaseFactor = 1.0f;

        private Vector3 originalPos;
        private float shakeCounter = 0;
        /// <summary>
        /// Holds the offset given to EARTH in the last shaken frame. It is subtracted from the live
        /// height to recover the resting height.
        /// </summary>
        private Vector3 earthShakeOffset = Vector3.zero;

        private Transform targetCamera;

        private Dictionary<ECameraType, Transform> cameraDictionary;
        /// <summary>
        /// Resting local positions that _OffShake restores. Each shaken frame places a camera at
        /// its entry plus that frame's offset.
        /// </summary>
        private Dictionary<ECameraType, Vector3> originalPosDictionary;

        /// <summary>
        /// CameraControl.Instance and all five cameras must already exist when this component is
        /// enabled. Clearing first keeps Add from throwing on duplicate keys when the component is
        /// re-enabled.
        /// </summary>
        private void OnEnable()
        {
            if (null == cameraDictionary)
            {
                cameraDictionary = new Dictionary<ECameraType, Transform>();
            }
            cameraDictionary.Clear();

            cameraDictionary.Add(ECameraType.EARTH, Cameras.CameraControl.Instance.targetCamera.transform);
            cameraDictionary.Add(ECameraType.SKY, Cameras.CameraControl.Instance.skyCamera.transform);
            cameraDictionary.Add(ECameraType.UI, Cameras.CameraControl.Instance.uiCamera.transform);
            cameraDictionary.Add(ECameraType.OVERLAY, Cameras.CameraControl.Instance.overlayCamera.transform);
            cameraDictionary.Add(ECameraType.EARTH_UI, Cameras.CameraControl.Instance.earthUICamera.transform);

            if (null == originalPosDictionary)
            {
                originalPosDictionary = new Dictionary<ECameraType, Vector3>();
            }
            originalPosDictionary.Clear();

            originalPosDictionary.Add(ECameraType.EARTH, Cameras.CameraControl.Instance.targetCamera.transform.localPosition);
            originalPosDictionary.Add(ECameraType.SKY, Cameras.CameraControl.Instance.skyCamera.transform.localPosition);
            originalPosDictionary.Add(ECameraType.UI, Cameras.CameraControl.Instance.uiCamera.transform.localPosition);
            originalPosDictionary.Add(ECameraType.OVERLAY, Cameras.CameraControl.Instance.overlayCamera.transform.localPosition);
            originalPosDictionary.Add(ECameraType.EARTH_UI, Cameras.CameraControl.Instance.earthUICamera.transform.localPosition);
        }

        #region Update

        private void Update()
        {
            // Pause time
            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_PAUSE)
            {
                // While paused, the counter stops and each camera stays at its last shaken
                // position.
                return;
            }

            if (isShaking)
            {
                if (shakeCounter < shakeDuration)
                {
                    _OnShake();
                }
                else
                {
                    _OffShake();
                }
            }
        }

        #endregion

        public Vector3 GetEarthCameraOriginalPosition()
        {
            return originalPosDictionary[ECameraType.EARTH];
        }

        public void SetEarthCameraOriginalPosition(Vector3 localPosition)
        {
            originalPosDictionary[ECameraType.EARTH] = localPosition;
        }

        private bool isShaking;

        /// <summary>
        /// Calling with true while already shaking neither resets the counter nor re-captures
        /// positions. Calling with false while idle only clears the flag.
        /// </summary>
        public void ShakeScreen(bool isShake)
        {
            if (isShake)
            {
                if (isShaking == false)
                {
                    // Capturing positions here means the shake ends with each camera back where it
                    // was when the shake began.
                    shakeCounter = 0;
                    earthShakeOffset = Vector3.zero;

                    originalPosDictionary[ECameraType.EARTH] = Cameras.CameraControl.Instance.targetCamera.transform.localPosition;
                    originalPosDictionary[ECameraType.SKY] = Cameras.CameraControl.Instance.skyCamera.transform.localPosition;
                    originalPosDictionary[ECameraType.UI] = Cameras.CameraControl.Instance.uiCamera.transform.localPosition;
                    originalPosDictionary[ECameraType.OVERLAY] = Cameras.CameraControl.Instance.overlayCamera.transform.localPosition;
                    originalPosDictionary[ECameraType.EARTH_UI] = Cameras.CameraControl.Instance.earthUICamera.transform.localPosition;
                }
            }
            else
            {
                if (isShaking)
                {
                    _OffShake();
                }
            }

            isShaking = isShake;
        }

        private void _OnShake()
        {
            // The live EARTH height minus the last offset gives the resting height, so vertical
            // moves made by other code during the shake are kept. For example, a live y of 10.3
            // and an offset y of 0.3 give 10.
            float restY = Cameras.CameraControl.Instance.targetCamera.transform.localPosition.y - earthShakeOffset.y;
            foreach (KeyValuePair<ECameraType, Transform> kvPair in cameraDictionary)
            {
                // Only EARTH and SKY follow this height, and SKY takes the EARTH camera's resting
                // y.
                if (kvPair.Key == ECameraType.EARTH || kvPair.Key == ECameraType.SKY)
                {
                    originalPosDictionary[kvPair.Key] = new Vector3(originalPosDictionary[kvPair.Key].x,
                        restY,
                        originalPosDictionary[kvPair.Key].z);
                }

                // Each camera draws its own independent offset every frame.
                Vector3 offset = Random.insideUnitSphere * shakeAmount;
                if (kvPair.Key == ECameraType.EARTH)
                {
                    earthShakeOffset = offset;
                }
                kvPair.Value.localPosition = originalPosDictionary[kvPair.Key] + offset;
            }

            // Once this reaches shakeDuration, the next unpaused Update calls _OffShake.
            shakeCounter += TimeManager.Instance.deltaTime * decreaseFactor;

            // This flag is set on every shaken frame and cleared only in _OffShake.
            Cameras.CameraControl.Instance.IsInCameraShake = true;
        }

        private void _OffShake()
        {
            foreach (KeyValuePair<ECameraType, Transform> kvPair in cameraDictionary)
            {
                kvPair.Value.localPosition = originalPosDictionary[kvPair.Key];
            }

            isShaking = false;

            Cameras.CameraControl.Instance.IsInCameraShake = false;
        }
    }
}
