/*
 * Variant cluster data whose factory override installs the Scenario2 algorithm; the base
 * constructor invokes that override.
 */
using Assets.Script.Utilities;
using UnityEngine;
using Assets.Script.Skill;

namespace Assets.Script.Data
{
    public class BlockClusterData_Scenario2 : BlockClusterData
    {
        public BlockClusterData_Scenario2(): base()
        {
         
        }

       protected override void _InitClusterAlgorithm() 
        {
            clusterAlgorithm = new BlockClusterAlgorithm_Scenario2();
        }
    }
}
