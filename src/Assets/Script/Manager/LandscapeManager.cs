/*
 * A scene-level singleton that answers landscape questions for a block id. It finds the Block in
 * WorldManager's block dictionary and delegates to the Landscape that block returns, including
 * passing a disaster's type, spread range and ids on to that landscape's weights. It also exposes
 * material references set in the inspector. Its initialization, per-period and save hooks hold no
 * state.
 */
using UnityEngine;
using System.Xml;
using Assets.Script.Data;
using System.Collections.Generic;
using System.Xml.Serialization;
using Assets.Script.SaveLoad;

namespace Assets.Script.Manager
{
	public class LandscapeManager :MonoBehaviour 
	{
		static private LandscapeManager _instance;
		static public LandscapeManager Instance{
			get { return _instance; }
		}

		/// <summary>
		/// A second instance destroys its whole GameObject, so the first one stays as Instance.
		/// </summary>
		void Awake () {
			if(_instance) {
				Destroy(gameObject);
			} else {
				_instance = this;
			}
		}

		void OnDestroy () { 
			if (_instance == this) {
				_instance = null;
			}
		}

		[SerializeField]
		public Material _materialDesert;

		[SerializeField]
		public Material _materialLand;

		[SerializeField]
		public Material _materialSea;

	    public List<Material> m_block_grayscale_list;
	    public List<Material> m_block_normal_list;
		public List<Material> m_block_desert_list;
	    // Use this for initialization
	    public void Initialize () {
			Reset();
	    }

	    public void Reset () {

	    }

	    public void OnUpdatePerPeriod () {

	    }

		/// <summary>
		/// The dictionary indexer throws KeyNotFoundException for a block id WorldManager does not
		/// hold; the same holds for the two methods below.
		/// </summary>
		public Landscape GetLandscapeByBlock(int blockId) {
			Block block = WorldManager.Instance.GetBlockDictionary()[blockId];

			Landscape result = block.GetLandscape();


			return result;
		}

		public float GetLandscapeWeightByBlock(int blockId, ELandscapeType type) {
			Block block = WorldManager.Instance.GetBlockDictionary()[blockId];

			float weight = block.GetLandscape().GetLandscapeWeightByType(type);


			return weight;
		}

		public void ChangeLandscapeWeightByBlock(int blockId, Assets.Script.Skill.DisasterBase disaster) {
			Block block = WorldManager.Instance.GetBlockDictionary()[blockId];

			block.GetLandscape().ChangeLandscapeWeightByDisasterType(disaster.type, disaster.spreadRange, disaster.UniqueId, disaster.SequenceId);
		}

		public Dictionary<string, object> Serialize(SerializationContext context) {
			Dictionary<string, object> dict = new Dictionary<string, object>();
			return dict;
		}

		public void Deserialize(SerializationContext context, Dictionary<string, object> data) {
		}
	}
}
