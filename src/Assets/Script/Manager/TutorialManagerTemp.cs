/*
 * Singleton component that takes part in save/load but carries no data. Serialize returns a new
 * empty dictionary on each call, and Deserialize reads nothing. Awake keeps the first instance and
 * destroys the GameObject of any later one. OnDestroy clears the static reference only when the
 * registered instance itself goes away.
 */
using System.Collections.Generic;
using Assets.Script.Plugin.Logging;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;
using UnityEngine;

namespace Assets.Script.Manager
{
    public class TutorialManagerTemp : MonoBehaviour, ISerializableData
    {
        private static TutorialManagerTemp _instance = null;

        public static TutorialManagerTemp Instance
        {
            get { return TutorialManagerTemp._instance; }
        }

        void Awake()
        {
            if (TutorialManagerTemp._instance)
            {
                Destroy(this.gameObject);
                return;
            }
            TutorialManagerTemp._instance = this;
        }

        void OnDestroy()
        {
            if (TutorialManagerTemp._instance == this)
                TutorialManagerTemp._instance = null;
        }

        #region Save and Load

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
        }

        #endregion
    }
}
