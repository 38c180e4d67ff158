// Gives the world model's objects their data components while WorldManager parses the model: regions (by scenario), cities, damage nodes.
using Assets.Script.Data;
using Assets.Script.Manager.General;
using UnityEngine;

namespace Assets.Script.Manager
{
	public static class WorldManagerFactor
	{
		public static Region CreateRegion(GameObject go)
		{
			switch (ScenarioManager.Instance.CurrentScenarioType)
			{
				case EScenarioType.SCENARIO4:
					return GetOrAdd<Region_Scenario4>(go);
				case EScenarioType.SCENARIO5:
					return GetOrAdd<Region_Scenario5>(go);
				default:
					return GetOrAdd<Region>(go);
			}
		}

		public static SourceNode CreateSourceNode(GameObject go)
		{
			return GetOrAdd<SourceNode>(go);
		}

		public static DamageNode CreateDamageNode(GameObject go)
		{
			return GetOrAdd<DamageNode>(go);
		}

		private static T GetOrAdd<T>(GameObject go) where T : Component
		{
			T component = go.GetComponent<T>();
			return component != null ? component : go.AddComponent<T>();
		}
	}
}
