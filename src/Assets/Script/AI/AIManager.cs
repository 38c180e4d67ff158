/*
 * Keeps one scene-wide manager that starts the behaviac runtime, creates a single AI_Leo
 * controller and passes save and load through to it. Awake keeps the first instance, so later
 * copies are removed. Initialize must run before Reset, GetLeoAI, Serialize or Deserialize,
 * because those use the controller it creates.
 */
using UnityEngine;
using System;
using System.Collections.Generic;

using Assets.Script.Utilities;
using Assets.Script.SaveLoad;

namespace Assets.Script.AI
{
	public class AIManager : MonoBehaviour
	{
        [HideInInspector]
        public BehaviorSystem behaviacSystem;
        protected bool btLoadResult;

        private AI_Leo m_AI_Leo = null;
        private static AIManager _instance = null;

        public static AIManager Instance  
        {  
            get  
            {  
                return _instance;  
            }
        }

        void Awake()  
        {  
            if (_instance != null)  
            {  
                // Removes only this duplicate component, not its GameObject, so Instance keeps
                // pointing at the first manager.
                UnityEngine.Object.Destroy(this);  
                return;  
            }  
            _instance = this;  
        }  

		public void OnUpdate()
		{

		}

		public void Initialize()
		{
            behaviacSystem = BehaviorSystem.Instance;
            // A missing or failed behaviac system is only logged, and the AI controller is still
            // created below.
            if (behaviacSystem == null)
            {
                Debug.LogError("do not contain behaviac system in the level");
            }
            else
            {
                bool set = behaviacSystem.Init();
                if (!set)
                {
                    Debug.LogError("behaviac system init failed");
                }
            }
            // A fresh GameObject hosts the controller, so it has its own lifetime in the scene.
            GameObject aiObject = new GameObject();
			aiObject.AddComponent<AI_Leo>();
			m_AI_Leo = aiObject.GetComponent<AI_Leo>();
            if (m_AI_Leo != null)
                m_AI_Leo.Initialize();
            
            // Puts the new controller into its starting state right after its one-time setup.
            Reset();
		}

		public void Reset()
		{
            if (m_AI_Leo != null)
                m_AI_Leo.Reset();
		}

        public AI_Leo GetLeoAI()
        {
            return m_AI_Leo;
        }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> ret = new Dictionary<string, object>();

            // Throws a NullReferenceException if Initialize has not created the controller yet.
            ret["m_AI_Leo"] = m_AI_Leo.Serialize(context);

            return ret;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            CWDictionary<string, object> leoData = new CWDictionary<string, object>(data["m_AI_Leo"] as Dictionary<string, object>);
            m_AI_Leo.Deserialize(context, leoData);
        }
	}
}
