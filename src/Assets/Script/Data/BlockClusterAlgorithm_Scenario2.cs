// Scenario 2's cluster rules: a key block stays closed to disasters until an UNLOCK_KEYBLOCK ability opens its block group.
using Assets.Script.Manager;

namespace Assets.Script.Data
{
    public class BlockClusterAlgorithm_Scenario2 : BlockClusterAlgorithm
    {
        public override bool ShouldBlockHighlight(int blockId)
        {
            if (!base.ShouldBlockHighlight(blockId))
            {
                return false;
            }
            Plugin.Models.BlockListStatic table = WorldManager.Instance.GetBlockDictionary()[blockId].BlockTable;
            return table.IsKeyblock <= 0 || (AbilityManager.Instance as AbilityManager_Scenario2).LearntUnlockKeyblockLevelList.Contains(table.BlockGroup);
        }
    }
}
