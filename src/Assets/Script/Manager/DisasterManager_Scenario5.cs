/*
 * Spends disaster tokens in this scenario by picking random candidate blocks and turning them into
 * hot-air disasters. CalcDisasterCandidateBlocks fills _disasterCandidateBlocks from the blocks
 * that the cluster algorithm allows to highlight. HighlightDisasterCandidateBlocks shows or hides
 * those blocks. TriggerDisastersOnCandidateBlocks then creates the disasters, spends that many
 * tokens from disasterPointManager and empties the list, so the calls belong in that order.
 * TokenCountDown is cleared on Reset and saved alongside the base data.
 */
using System;
using System.Collections.Generic;

using UnityEngine;

using Assets.Script.Data;
using Assets.Script.Skill;

namespace Assets.Script.Manager
{
    public class DisasterManager_Scenario5 : DisasterManager
    {
        // Parameters

        public int TokenCountDown { get; set; }
        
        
        // Constructor function
        public DisasterManager_Scenario5()
        { 
        }

        public override void Reset()
        {
            base.Reset();

            TokenCountDown = 0;
        }

        public override void CalcDisasterCandidateBlocks(int disasterTokenCount)
        {
            // A zero or negative count returns before the list is cleared, leaving any earlier
            // candidates in place.
            if (disasterTokenCount <= 0)
            {
                return;
            }

            List<int> validCandidateBlocks = new List<int>();
            foreach (Block block in WorldManager.Instance.GetBlockDictionary().Values)
            {
                int blockId = block.blockId;
                if (_blockClusterData.clusterAlgorithm.ShouldBlockHighlight(blockId))
                {
                    validCandidateBlocks.Add(blockId);
                }
            }

            _disasterCandidateBlocks.Clear();
            // Draws without replacement: with 5 valid blocks and 3 tokens, 3 distinct blocks are
            // chosen; with 2 valid blocks and 3 tokens the loop stops after 2.
            for (int ii = 0; ii < disasterTokenCount; ii++)
            {
                int validCandidateCount = validCandidateBlocks.Count;
                if (validCandidateCount == 0)
                {
                    break;
                }

                int blockIndex = UnityEngine.Random.Range(0, validCandidateCount); // [0, x-1]
                _disasterCandidateBlocks.Add(validCandidateBlocks[blockIndex]);
                // Removing the picked block stops later draws from choosing it again.
                validCandidateBlocks.RemoveAt(blockIndex);
            }
        }

        public override List<int> GetDisasterCandidateBlocks()
        {
            return _disasterCandidateBlocks;
        }

        protected override void CleanDisasterCandidateBlocks()
        {
            _disasterCandidateBlocks.Clear();
        }

        public override void HighlightDisasterCandidateBlocks(bool isHighlight)
        {
            for (int ii = 0; ii < _disasterCandidateBlocks.Count; ii++)
            {
                Block block = WorldManager.Instance.GetBlockDictionary()[_disasterCandidateBlocks[ii]];
                // The highlight rule is checked again, so a candidate that no longer qualifies is
                // not highlighted.
                if (_blockClusterData.clusterAlgorithm.ShouldBlockHighlight(block.blockId))
                {
                    block.OnHighlight(isHighlight);
                }
            }
        }

        public override void TriggerDisastersOnCandidateBlocks()
        {
            int candidateCount = _disasterCandidateBlocks.Count;

            for (int ii = 0; ii < candidateCount; ii++)
            {
                Block block = WorldManager.Instance.GetBlockDictionary()[_disasterCandidateBlocks[ii]];
                // Every candidate becomes a hot-air disaster at its block's position; the returned
                // disaster is not used here.
                DisasterBase disaster = CreateDisaster(EDisasterType.HOTAIR, block.transform.position, 0, 1f, -1, -1, -1, 1f, 1f);
            }

            // Tokens spent equal the number of candidates actually chosen, which can be fewer than
            // the tokens requested.
            disasterPointManager.DecreaseAvailableDisasterCount(candidateCount);
            
            CleanDisasterCandidateBlocks();
        }

        public override Dictionary<string, object> Serialize(SaveLoad.SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();

            // The base class's dictionary is reused, and the countdown is added to it under its
            // own key.
            data = base.Serialize(context);

            data[((int)SaveLoadItem.TOKENCOUNTDOWN).ToString()] = TokenCountDown;

            return data;
        }

        public override void Deserialize(SaveLoad.SerializationContext context, Utilities.CWDictionary<string, object> data)
        {
            base.Deserialize(context, data);

            // Reads the key written by Serialize above, after the base class has restored its own
            // state.
            TokenCountDown = Convert.ToInt32(data[((int)SaveLoadItem.TOKENCOUNTDOWN).ToString()]);
        }
    }
}
