/*
 * A pollution behaviour bound to one source node. Starting a level instantiates that node's fog
 * prefab as a child, adds a FogAutoScale component and applies a level-specific fog material from
 * WorldManager; stopping a level destroys that object. The region ID comes from the source's
 * static RegionCityStatic record, cached in WorldManager's shared regionCityTableDic. Base-class
 * flags are updated before the objects are built or destroyed, so GetPollutionLevel follows the
 * Start and Stop calls.
 */
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using UnityEngine;

namespace Assets.Script.Data
{
    public class PollutionBehaviourSource : PollutionBehaviourBase
    {
        /// <summary>
        /// Loads and caches the static city record the first time this source ID is seen, then
        /// takes its BelongRegion. WorldManager.Instance must already exist at construction.
        /// </summary>
        public PollutionBehaviourSource(int sourceId)
        {
            this.sourceId = sourceId;
            if (WorldManager.Instance.regionCityTableDic.ContainsKey(sourceId) == false)
            {
                WorldManager.Instance.regionCityTableDic.Add(sourceId,
                    StaticDataManager.GetInstance().Get<RegionCityStatic>(sourceId));
            }
            this.regionId = WorldManager.Instance.regionCityTableDic[sourceId].BelongRegion;
        }

        /// <summary>
        /// Both values are cleared to 0 by ResetEmitPollution.
        /// </summary>
        private float lastScaleLv1 = 0.0f;
        private float lastScaleLv2 = 0.0f;
        /// <summary>
        /// The base reset calls the virtual StopAllEmitPollution, which reaches StopEmitPollution
        /// here and destroys both fog objects before the scale values are cleared.
        /// </summary>
        public override void ResetEmitPollution()
        {
            base.ResetEmitPollution();
            lastScaleLv1 = 0;
            lastScaleLv2 = 0;
        }

        /// <summary>
        /// The base call sets the level flag first. A level that already has an object returns
        /// early, so repeated starts keep a single fog instance per level.
        /// </summary>
        public override void StartEmitPollution(int level)
        {
            base.StartEmitPollution(level);

            if (level == (int)EPollutionLevel.LEVEL_TWO)
            {
                if (PollutionLvTwoObject != null)
                {
                    return;
                }
                SourceNode sourceNode = WorldManager.Instance.GetSourceNode(sourceId);

                //根据预制体生成发射器
                PollutionLvTwoObject =
                    Object.Instantiate(sourceNode.fogPrefab);
                PollutionLvTwoObject.name = "FogLevelTwo";
                PollutionLvTwoObject.AddComponent<FogAutoScale>();
                var fogComponent = PollutionLvTwoObject.GetComponent<FogAutoScale>();
                if(fogComponent == null)
                {
                    Debug.LogError("fog component is null");
                    return;
                }
                fogComponent.OnInit();
                // Passing true keeps the fog's world position, rotation and scale when it is
                // parented under the source node.
                PollutionLvTwoObject.transform.SetParent(sourceNode.transform, true);
                var mesh = PollutionLvTwoObject.GetComponent<MeshRenderer>();
                
                if (mesh != null)
                {
                    mesh.enabled = true;
                    mesh.material = WorldManager.Instance.mFogLv2;
                    // The shader's "center" property is set from a zero Vector4 converted to a
                    // Color, and "maxDistance" is set from the node's MaxFogVerticeDistance.
                    Vector4 center = Vector4.zero;
                    mesh.material.SetColor("center", center);
                    mesh.material.SetFloat("maxDistance", sourceNode.MaxFogVerticeDistance);
                }
                else
                {
                    Debug.LogError("Can't find fog object's mesh renderer!");
                }
            }
            else if (level == (int)EPollutionLevel.LEVEL_ONE)
            {
                if (PollutionLvOneObject != null)
                {
                    return;
                }
                SourceNode sourceNode = WorldManager.Instance.GetSourceNode(sourceId);

                // Follows the same steps as level two, but the object is named FogLevelOne and
                // uses mFogLv1.
                PollutionLvOneObject =
                    Object.Instantiate(sourceNode.fogPrefab);
                PollutionLvOneObject.name = "FogLevelOne";
                PollutionLvOneObject.AddComponent<FogAutoScale>();
                var fogComponent = PollutionLvOneObject.GetComponent<FogAutoScale>();
                if (fogComponent == null)
                {
                    Debug.LogError("fog component is null");
                    return;
                }
                fogComponent.OnInit();
                PollutionLvOneObject.transform.SetParent(sourceNode.transform, true);
                MeshRenderer mesh = PollutionLvOneObject.GetComponent<MeshRenderer>();

                if (mesh != null)
                {
                    mesh.enabled = true;
                    mesh.material = WorldManager.Instance.mFogLv1;
                    Vector4 center = Vector4.zero;
                    mesh.material.SetColor("center", center);
                    mesh.material.SetFloat("maxDistance", sourceNode.MaxFogVerticeDistance);
                }
                else
                {
                    Debug.LogError("Can't find fog object's mesh renderer!");
                }
            }
        }

        /// <summary>
        /// Clears the flag first. DestroyImmediate then removes the object in the same frame, and
        /// the field is nulled so that a later StartEmitPollution builds a fresh one.
        /// </summary>
        public override void StopEmitPollution(int level)
        {
            base.StopEmitPollution(level);

            if (level == (int)EPollutionLevel.LEVEL_TWO)
            {
                if (PollutionLvTwoObject != null)
                {
                    Object.DestroyImmediate(PollutionLvTwoObject);
                    PollutionLvTwoObject = null;
                }
            }
            else if (level == (int)EPollutionLevel.LEVEL_ONE)
            {
                if (PollutionLvOneObject != null)
                {
                    Object.DestroyImmediate(PollutionLvOneObject);
                    PollutionLvOneObject = null;
                }
            }
        }

        /// <summary>
        /// Passes false for isAutoScale, whereas UpdateEmitPollution uses the default true.
        /// </summary>
        public override void SetPollutionFromDeserialze()
        {
            _SetPollutionEffectData(false);
        }

        public override void UpdateEmitPollution()
        {
            _SetPollutionEffectData();
        }

        private void _SetPollutionEffectData(bool isAutoScale=true)
        {
        }
    }
}
