/*
 * Collects block ids from WorldManager's block dictionary and groups them by landscape type
 * through a cluster algorithm. The constructor runs Initialize, which calls the virtual
 * _InitClusterAlgorithm, so a subclass picks the algorithm before any clustering.
 * GetCurrentBlockCluster selects blocks either by the algorithm's highlight test or by their
 * current highlight state, then clusters and caches the result.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Manager;
using Assets.Script.Skill;
using Assets.Script.Utilities;

namespace Assets.Script.Data
{
    public class BlockClusterData
    {
        BlockClusterAlgorithm _clusterAlgorithm = null;
        public BlockClusterAlgorithm clusterAlgorithm
        {
            get { return _clusterAlgorithm; }
            protected set { _clusterAlgorithm = value; }
        }

        protected Dictionary<ELandscapeType, List<List<int>>> m_totalClusterDictionary = null;
        protected Dictionary<ELandscapeType, List<List<int>>> m_currentClusterDictionary = null;

        ///Init cluster algorithm.
        public BlockClusterData()
        {
            // The virtual call runs from the base constructor, so a subclass override executes
            // before the subclass constructor body.
            Initialize();
        }

        public void Initialize()
        {
            _InitClusterAlgorithm();

            Reset();
        }

        public void Reset()
        {
        }

        protected virtual void _InitClusterAlgorithm()
        {
            clusterAlgorithm = new BlockClusterAlgorithm();
        }

        /// <summary>
        /// Gets the current block cluster.
        /// </summary>
        /// <returns>The current block cluster.</returns>
        public Dictionary<ELandscapeType, List<List<int>>> GetCurrentBlockCluster(bool isHighlight)
        {
            GamePhase gamePhase = WorldManager.Instance.CurrentGamePhase;
            List<int> disasterBlockList = new List<int>();
            //process current data by cluster AI algorithms.

            foreach (Block b in WorldManager.Instance.GetBlockDictionary().Values)
            {
                // With true, the algorithm picks the blocks that should highlight; with false, the
                // blocks already highlighted are taken.
                if (isHighlight) {
                    if (clusterAlgorithm.ShouldBlockHighlight(b.blockId)) {
                        disasterBlockList.Add(b.blockId);
                    }
                }
                else
                {
                    if (b.IsHighlighted)
                    {
                        disasterBlockList.Add(b.blockId);
                    }
                }
            }

            // The cached cluster map is replaced on every call.
            m_currentClusterDictionary = clusterAlgorithm.DoCluster(disasterBlockList);
            return m_currentClusterDictionary;
        }

        /// <summary>
        /// Init total block cluster.
        /// </summary>
        private void _InitTotalBlockCluster()
        {
            List<int> blockIdList = new List<int>();
            foreach (Block b in WorldManager.Instance.GetBlockDictionary().Values)
            {
                BlockListStatic blockData = Singleton<StaticDataManager>.Instance.Get<BlockListStatic>(b.blockId);
                // Only blocks whose table row has IsKeyblock above 0 are clustered.
                if (blockData.IsKeyblock > 0)
                {
                    blockIdList.Add(b.blockId);
                }
            }

            m_totalClusterDictionary = clusterAlgorithm.DoCluster(blockIdList);
        }
    }
}
