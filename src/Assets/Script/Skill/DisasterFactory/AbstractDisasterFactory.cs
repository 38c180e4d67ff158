/*
 * Base factory for disaster objects. A subclass's OnCreateDisaster spawns a pooled object and
 * passes it to OnInitCreation, which places it under the disaster root at pos, turns it toward the
 * planet center, sets its lifetime and SpreadDelay, calls OnConstruct and records it in
 * createdDisasterDic by instance ID. The lifetime comes from DisasterManager for the stage
 * argument, while SpreadDelay comes from the static table row for the current game phase.
 * OnDestroyAllDisasters calls OnStop on every recorded disaster.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    using System.Collections.Generic;
    using UnityEngine;
    using Manager;
    using Utilities;
    using Plugin.Utilities;
    using Plugin.StaticSync;
    using Plugin.Models;
    using System.Collections;

    public abstract class AbstractDisasterFactory
	{
        // 里面存放着已经创建的物体
        public IDictionary<int, DisasterBase> createdDisasterDic = new Dictionary<int, DisasterBase>();

        /// <summary>
        /// 创建灾难的接口，子类可以
        /// 重写该方法，并在该方法中生产不同
        /// 的灾难物体
        /// </summary>
        /// <returns></returns>
        public virtual DisasterBase OnCreateDisaster(int stage, Vector3 pos, Vector3 dir)
        {
            // The base returns null; each concrete factory overrides this to spawn its own pooled
            // prefab.
            return null;
        }

        /// <summary>
        /// Destroys the disaster.
        /// </summary>
        /// <param name="disaster">Disaster.</param>
        public virtual void OnDestroyDisaster(DisasterBase disaster)
        {
            disaster.OnStop();
        }

        /// <summary>
        /// Destroys all disasters.
        /// </summary>
        public virtual void OnDestroyAllDisasters()
        {
            // The loop runs over a copy, so it keeps working if OnStop changes createdDisasterDic.
            Dictionary<int, DisasterBase> tempDic = new Dictionary<int, DisasterBase>(createdDisasterDic);

            foreach (DisasterBase disaster in tempDic.Values)
            {
                disaster.OnStop();
            }
        }

        /// <summary>
        /// Raises the initial creation event.
        /// </summary>
        /// <param name="disaster">Disaster.</param>
        /// <param name="stage">Stage.</param>
        /// <param name="pos">Position.</param>
        /// <param name="dir">Dir.</param>
        public virtual void OnInitCreation(EDisasterType type, DisasterBase disaster, int stage, Vector3 pos, Vector3 dir)
        {
            disaster.transform.parent = DisasterManager.Instance.DisasterRoot;
            disaster.transform.position = pos;
            disaster.transform.localScale = Vector3.one;
            disaster.transform.rotation = Quaternion.identity;
            // Points the forward axis at the planet center, so the orientation follows the
            // object's spot on the globe.
            disaster.transform.LookAt(Data.GameConstConfig.earthcenter);

            disaster.lifeTime = GetDisasterLifeTime(type, stage);
            disaster.InitialLifeTime = disaster.lifeTime;
            disaster.createStage = stage;

            int gamestage = (int)WorldManager.Instance.CurrentGamePhase;
            var disaster_table = Plugin.StaticSync.StaticDataManager.Instance.Filter<DisasterTableStatic>(obj => (obj.DisasterId == (int)type && obj.DisasterStage == gamestage));
            // Only the first matching row is used; if no row matches, SpreadDelay keeps its
            // current value.
            if (disaster_table.Count > 0)
            {
                disaster.SpreadDelay = disaster_table[0].SpreadDelay;
            }
            disaster.OnConstruct(type);

            // Dictionary.Add throws if this instance ID is already a key, so a reused pooled
            // object must be out of the dictionary before it is initialized again.
            createdDisasterDic.Add(disaster.GetInstanceID(), disaster);
        }

        /// <summary>
        /// The default asks DisasterManager for the lifetime by type and stage; subclasses may
        /// override it.
        /// </summary>
        public virtual int GetDisasterLifeTime(EDisasterType type, int stage)
        {
            int lifeTime = DisasterManager.Instance.GetDisasterLifeTime(type, stage);
            return lifeTime;
        }
	}
}
