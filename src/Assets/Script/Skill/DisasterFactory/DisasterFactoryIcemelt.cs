/*
 * Factory that spawns a DISASTER_ICEMELT pool object but initializes it as SEALEVELRISING, so the
 * lifetime and static-table lookups in OnInitCreation use the sea-level-rising entries rather than
 * an ice-melt type.
 */
namespace Assets.Script.Skill.DisasterFactory
{
    using Assets.Script.Manager;
    using Assets.Script.Utilities;
    using UnityEngine;

    public class DisasterFactoryIcemelt : AbstractDisasterFactory
	{
		public override DisasterBase OnCreateDisaster(int stage, Vector3 pos, Vector3 dir)
		{
            // creat a certain type of Prefgabs
			var type = EDisasterType.SEALEVELRISING;

            var prefabInstance = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.DISASTER_ICEMELT);
            var disaster = prefabInstance.GetComponent<DisasterBase>();

            OnInitCreation(type, disaster, stage, pos, dir);

			return disaster;
		}            
	}
}
