/*
 * Hurricane disaster that affects only the single map block directly beneath it. ScanAffected
 * casts a ray from outside the planet toward its center to find that block, then passes the block
 * to CheckAffectedBlock. CheckAffectedBlock triggers the block's disaster sequence once and ties
 * the hurricane to the city on that block, fading the hurricane when the city is destroyed. Update
 * plays the zoom animations while the game is not paused.
 */
namespace Assets.Script.Skill
{
    using System.Collections.Generic;
    using Assets.Script.Data;
    using Assets.Script.Manager;
    using UnityEngine;

    public class DisasterHurricane : DisasterBase
    {
        public override void OnStart()
        {
            base.OnStart();
        }

        protected override  void ScanAffected(float radius)
        {
            // The map is cleared on every scan, so the entry added below is the only one for this
            // scan.
            _affectedSourceMap.Clear();

            // field of view
            var origin = transform.position;
            var center = WorldManager.Instance.m_planetEarth.position;
            var dir = (origin - center).normalized;
            // find result
            origin = center + dir * 63.71f * 1.5f;
            var ray = new Ray(origin, -dir);
            RaycastHit hit;
            // 1 << layer index builds a mask that only accepts colliders on the MapRegion layer.
            if (Physics.Raycast(ray, out hit, Mathf.Infinity, (1 << LayerMask.NameToLayer("MapRegion"))))
            {
                var blockComponent = hit.transform.GetComponent<Block>();
                if (blockComponent != null)
                {
                    CheckAffectedBlock(blockComponent);

                    // scan soure node
                    if (blockComponent.IsThereCityOnBlock())
                    {
                        var cityNode = WorldManager.Instance.GetSourceNode(blockComponent.GetCityIdOnBlock());
                        _affectedSourceMap.Add(blockComponent.regionId, new List<SourceNode>() { cityNode }); 
                    }
                }
            }
        }

        // regist hurricane
        public override void CheckAffectedBlock(Block block)
        {
            // block affected
            if (!_affectedBlockIds.Contains(block.blockId))
            {
                // The block ID is recorded on first contact, so the disaster sequence is triggered
                // once per block even though the scan repeats each tick.
                _affectedBlockIds.Add(block.blockId);
                DisasterSequenceManager.Instance.TriggerDisasterSequence(block, this, block.transform.position);
            }

            // city affected
            var cityNode = WorldManager.Instance.GetSourceNode(block.GetCityIdOnBlock());
            if (cityNode != null)
            {
                // If the city is destroyed, the hurricane removes its UniqueId from the city's
                // list and fades, but only while it is still in DisasterManager's active list.
                if (cityNode.GetIsDestroyed())
                {
                    if (DisasterManager.Instance.activeDisasterList.Contains(this))
                    {
                        if (cityNode.CityDisasterList.Contains(UniqueId))
                        {
                            cityNode.CityDisasterList.Remove(UniqueId);
                        }

                        FadeDisaster();
                    }
                }
                else
                {
                    // If the city still stands, the hurricane adds its UniqueId once; the Contains
                    // check keeps the list free of duplicates.
                    if (!cityNode.CityDisasterList.Contains(UniqueId))
                    {
                        cityNode.CityDisasterList.Add(UniqueId);
                    }
                }
            }
        }

        public void Update()
        {
            if (TimeManager.Instance.GetGameState() == TimeManager.EGameState.GAME_PAUSE)
            {
                return;
            }

            if (_isZoomIn)
            {
                OnZoomIn();
            }
            else if (_isZoomOut)
            {
                OnZoomOut();
            }
        }
    }
}
