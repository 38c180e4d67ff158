/*
 * Hot-cyclone sequence that, on touching a sea block, launches at most one moving follow-up
 * disaster along a stored track. On land it falls back to the base in-block trigger. On sea it
 * builds one candidate per landscape type from the sequence table's columns, sorts the candidates
 * with the inherited comparer and keeps the first. FindTheNearestTrack then chooses the track
 * whose start point lies closest to the touch position and a random route on it, turning the
 * route's blocks into world positions. The result is passed to
 * DisasterSequenceManager.CreateSequenceDisaster and recorded on the parent disaster.
 */
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.UI;
using Assets.Script.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Skill
{
    /// <summary>
    /// 高温气旋的次生灾害序列
    /// </summary>
    public class DisasterSequenceHotCyclone: DisasterSequenceBase
    {
        public DisasterSequenceHotCyclone()
        {
        }

        /// <summary>
        /// The delay and isInstantTrigger arguments are never used: the land branch forwards 0 and
        /// true instead, and the sea branch ignores them.
        /// </summary>
        public override void TriggerDisasterInBlock(DisasterSequenceInsideBlockStatic sequenceTable, Block affectBlock, DisasterBase disaster,
            Vector3 pos, GlobalTableStatic global, int delay, bool isInstantTrigger = false)
        {
            BlockListStatic affectBlockTable = StaticDataManager.Instance.Get<BlockListStatic>(affectBlock.blockId);
            // Land blocks get the ordinary base trigger, forced instant with no delay, and no
            // track is searched.
            if (affectBlockTable.Sea == 0)
            {
                // 该格中心点不在海洋中
                base.TriggerDisasterInBlock(sequenceTable, affectBlock, disaster, pos, global, 0, true);
                return;
            }

            List<SequenceData> newTriggerDisasters = new List<SequenceData>();
            List<ELandscapeType> landscapeTypeList = affectBlock.GetLandscape().GetLandscapeTypeList();

            for (int i = 0; i < landscapeTypeList.Count; ++i)
            {
                EDisasterType toTriggerDisasterType = EDisasterType.NONE;// 第二次触发的灾害
                string infoPropertyName = DisasterManager.Instance.TranslateStrToCamel(landscapeTypeList[i].ToString());
                // Reads, by reflection, the sequence-table property whose name TranslateStrToCamel
                // builds from the landscape type name. The value is cast from its boxed form to
                // int and then to EDisasterType.
                int secDisType1 = (int)typeof(DisasterSequenceInsideBlockStatic).GetProperty(infoPropertyName).GetValue(sequenceTable, null);

                float blockLandWeight = affectBlock.GetLandscape().GetLandscapeWeightByType(landscapeTypeList[i]);
                // The seed comes from GetSequenceRandom with this landscape's weight in the block
                // and is stored in the candidate's SequenceData.
                float seed = GetSequenceRandom(blockLandWeight);

                toTriggerDisasterType = (EDisasterType)secDisType1;
                // Columns holding NONE are skipped, as is any candidate of the cyclone's own type.
                if (toTriggerDisasterType != EDisasterType.NONE && disaster.type != toTriggerDisasterType)
                {   // 不与自身重复
                    // 相关系数
                    float secdisSpreadReduce = global.SpreadReduce * disaster.spreadReduce;
                    // secdisSpreadReduce multiplies the global and parent factors, for example 0.8
                    // × 0.5 = 0.4. The spread range is looked up for the new disaster type, not
                    // the parent's.
                    int spreadRange = DisasterManager.Instance.GetDisasterSpreadRange(toTriggerDisasterType);
                    // 触发
                    // 避免两个根节点的灾害的uniqueId相同
                    int newUniqueId = DisasterManager.Instance.GenerateDisasterUniqueId(disaster.GetInstanceID());
                    
                    // Every candidate gets the global HotcycloneDelay, the touch position, an
                    // empty position list, the parent's sequence id and the affected block id.
                    newTriggerDisasters.Add(new SequenceData(
                    toTriggerDisasterType, 
                    global.HotcycloneDelay, 
                    pos, new List<Vector3>(), 
                    seed, disaster.SequenceId, 
                        newUniqueId, 
                        affectBlock.blockId, 
                        secdisSpreadReduce, 
                        spreadRange
                        ));
                }
            }

            // 暂时认为一个格子只有1个可以作为移动信标
            newTriggerDisasters.Sort(_sequenceComparer);
            // Only the first candidate after sorting is used; the others are dropped even when
            // several landscape types qualify.
            if (newTriggerDisasters.Count > 0)
            {
                // 获得数据
                DisasterTrackInfo trackInfo = DisasterManager.Instance.GetDisasterTrackDictionary()[newTriggerDisasters[0].blockId];
                
                // 选择路线
                List<Vector3> toList;
                bool ret = FindTheNearestTrack(trackInfo, pos, out toList);

                // When no track start point exists, nothing is created and
                // TriggerInBlockDisasterType stays unchanged.
                if (ret)
                {
                    // The end position becomes the touch point, and destPositionList becomes a
                    // copy of the chosen route's world positions.
                    newTriggerDisasters[0].endPosition = pos;
                    newTriggerDisasters[0].destPositionList = new List<Vector3>(toList);

                    // 添加一个
                    disaster.TriggerInBlockDisasterType = newTriggerDisasters[0].disasterType;
                    DisasterSequenceManager.Instance.CreateSequenceDisaster(newTriggerDisasters[0].disasterType, newTriggerDisasters[0]);
                }
            }
        }

        /// <summary>
        /// 选择离“气旋落地点”最近的出发点（trackId)
        /// 这意味着高温龙卷风的路线不唯一
        /// </summary>
        private bool FindTheNearestTrack(DisasterTrackInfo trackInfo, Vector3 touchPos, out List<Vector3> toList)
        {
            bool ret = false;
            toList = new List<Vector3>();
            // 找和touchPos最近的trackId
            float minDistance = float.PositiveInfinity;
            int trackId = -1;
            // Scans every track id and keeps the one whose start-point transform is nearest to
            // touchPos. Ids missing from the start-point dictionary are skipped, and on a tie the
            // earlier id wins.
            foreach(int id in trackInfo.trackBlockIds.Keys)
            {
                Transform trans;
                bool hasStartPoint = WorldManager.Instance.GetDisasterStartPointDic().TryGetValue(id, out trans);
                if(hasStartPoint)
                {
                    float disToStart = Vector3.Distance(trans.position, touchPos);
                    if(disToStart < minDistance)
                    {
                        minDistance = disToStart;
                        trackId = id;
                    }
                }
                
            }
            // trackId stays -1 when no track has a start point; toList is then left empty and the
            // method returns false.
            if(trackId != -1)
            {
                ret = true;

                int routeCount = trackInfo.trackBlockIds[trackId].Count;

                // 随机选择一个属于某一轨迹的灾害路线
                float rand = UnityEngine.Random.Range(0, routeCount);
                // Both arguments to Random.Range are ints, so the integer overload runs and rand
                // is already a whole number from 0 to routeCount - 1. With 3 routes, route is 0, 1
                // or 2.
                int route = Mathf.FloorToInt(rand);
                List<int> routeBlockIds = trackInfo.trackBlockIds[trackId][route];
                // Route block ids become their blocks' world positions, in route order.
                for (int j = 0; j < routeBlockIds.Count; ++j)
                {
                    int blockId = routeBlockIds[j];
                    Block affectBlock = WorldManager.Instance.GetBlockDictionary()[blockId];
                    toList.Add(affectBlock.transform.position);
                }
            }
            

            return ret;
        }
    }
}
