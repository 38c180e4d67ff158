// Groups blocks into clusters of touching blocks of one landscape, and tells which blocks a disaster may be aimed at or spread to.
using System.Collections.Generic;
using Assets.Script.Manager;

namespace Assets.Script.Data
{
    public class BlockClusterAlgorithm
    {
        // Per landscape, the clusters of neighbouring blocks among blockIds; a cluster's key block (Is_Keyblock) comes first, its icon shows there.
        public Dictionary<ELandscapeType, List<List<int>>> DoCluster(List<int> blockIds)
        {
            Dictionary<int, Block> blocks = WorldManager.Instance.GetBlockDictionary();
            Dictionary<ELandscapeType, List<List<int>>> result = new Dictionary<ELandscapeType, List<List<int>>>();
            HashSet<int> left = new HashSet<int>(blockIds);
            foreach (int id in blockIds)
            {
                if (!left.Remove(id))
                {
                    continue;
                }
                ELandscapeType type = blocks[id].GetBlockLandscapeType();
                List<int> cluster = new List<int> { id };
                for (int i = 0; i < cluster.Count; i++)
                {
                    foreach (int neighbour in blocks[cluster[i]].GetNeighbourBlockIdList())
                    {
                        if (left.Contains(neighbour) && blocks[neighbour].GetBlockLandscapeType() == type)
                        {
                            left.Remove(neighbour);
                            cluster.Add(neighbour);
                        }
                    }
                }
                int key = cluster.FindIndex(b => blocks[b].BlockTable.IsKeyblock > 0);
                if (key > 0)
                {
                    cluster.Insert(0, cluster[key]);
                    cluster.RemoveAt(key + 1);
                }
                if (!result.ContainsKey(type))
                {
                    result.Add(type, new List<List<int>>());
                }
                result[type].Add(cluster);
            }
            return result;
        }

        // A live block: one with a landscape left that is not destroyed (landscape, region or city), and no ice while manual ice melt is off.
        public virtual bool ShouldBlockHighlight(int blockId)
        {
            Block block;
            if (!WorldManager.Instance.GetBlockDictionary().TryGetValue(blockId, out block))
            {
                return false;
            }
            if (block.IsIceBlock && !DisasterSequenceManager.Instance.IsAllowManualIceMelt)
            {
                return false;
            }
            return block.GetBlockLandscapeType() != ELandscapeType.NONE && !block.IsLandscapeChanged();
        }
    }
}
