/*
 * Factory for hurricane disasters: it spawns a DISASTER_HURRICANE object from the pool, gets its
 * DisasterBase component and hands it to OnInitCreation as HURRICANE for placement, lifetime and
 * registration.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    using Assets.Script.Utilities;
    using UnityEngine;

    public class DisasterFactoryHurricane : AbstractDisasterFactory
    {
		public override DisasterBase OnCreateDisaster(int stage, Vector3 pos, Vector3 dir)
		{
            // creat a certain type of Prefgabs
			var type = EDisasterType.HURRICANE;

            var prefabInstance = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_HURRICANE);
            var disaster = prefabInstance.GetComponent<DisasterBase>();

            OnInitCreation(type, disaster, stage, pos, dir);

			return disaster;
		}            
    }
}
