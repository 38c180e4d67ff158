/*
 * Keeps a single CommonManager alive across scene loads: the first instance to wake becomes the
 * shared one, and any later copy destroys its own game object.
 */
using System;
using UnityEngine;
using UnityEngine.Events;
using Assets.Script.Data;
using Assets.Script.UI;
using Assets.Script.Cameras;
using Assets.Script.Manager;

namespace Assets.Script.Manager
{
    public class CommonManager : MonoBehaviour
    {
        private static CommonManager _instance = null;

        void Awake()
        {           
            // Unity's boolean test on an object treats a destroyed instance as absent, so a newer
            // copy can take over after the first is destroyed.
            if (_instance)
            {
                UnityEngine.Object.Destroy( this.gameObject ) ;
            }
            else
            {
                _instance = this;
                DontDestroyOnLoad( this.gameObject );
            }
        }

        public static CommonManager Instance
        {
            get
            {
                return _instance;
            }

        }

        void Start()
        {           
        }       
    }
}
