/*
 * Factory for flood disasters: it spawns a DISASTER_FLOOD object from the pool, gets its
 * DisasterBase component and passes it to OnInitCreation as FLOOD, which places it, sets its
 * lifetime and registers it.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    using UnityEngine;
    using Utilities;
    using Plugin.Utilities;
    using Plugin.StaticSync;
    using Plugin.Models;

    public class DisasterFactoryFlood : AbstractDisasterFactory
	{
		public override DisasterBase OnCreateDisaster(int stage, Vector3 pos, Vector3 dir)
		{
            // creat a certain type of Prefgabs
			var type = EDisasterType.FLOOD;

            var prefabInstance = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_FLOOD);
            var disaster = prefabInstance.GetComponent<DisasterBase>();

            OnInitCreation(type, disaster, stage, pos, dir);

			return disaster;
		}            
	}
}
