/*
 * Holds a static reference to a HUD canvas and ties the canvas's visibility to whether the
 * DarkForcePointVFXManager object is active.
 */
using UnityEngine;
using Assets.Script.UI;

namespace Assets.Script.Manager
{
    public class HudVFXCanvas : MonoBehaviour
    {
        [SerializeField]
        private Canvas _canvas;

        private static HudVFXCanvas _instance = null;
        public static HudVFXCanvas Instance
        {
            get { return _instance; }
        }

        // Use this for initialization
        void Awake()
        {
            // Each Awake overwrites the static, so with several instances Instance points to the
            // last one awoken.
            _instance = this;       
        }

        public bool visible
        {
            set
            {
                _canvas.enabled = value;
                DarkForcePointVFXManager.Instance.gameObject.SetActive(value);
            }
            get
            {
                // Reports only the canvas state, not whether the VFX manager object is active.
                return _canvas.enabled;
            }
        }
        
        public void Initialize()
        {
        }
        
        public void Reset()
        {
            // Goes through the setter, so the VFX manager object is reactivated as well.
            visible = true;
        }


    }

}
