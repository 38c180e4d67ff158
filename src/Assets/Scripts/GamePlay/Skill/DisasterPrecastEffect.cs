/*
 * Previews a disaster before it is cast. Each frame a ray from the earth camera picks the block
 * under a viewport point, and a newly picked block that maps to a disaster seeds a breadth-first
 * spread over adjacent blocks and linked cities. Every reached block is recorded once and grouped
 * by hop distance. Each one adds predicted damage to its city's source icon and a share of
 * temperature to the HUD. A coroutine then lights the reached blocks ring by ring, and
 * DestroyManual undoes the colour, highlight, HUD and money-pack changes made in Start.
 */
using UnityEngine;
using Assets.Script.Manager;
using Assets.Script.UI;
using Assets.Script.Data;
using Assets.Script.Skill;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.GamePlay.Visual;
using System.Collections.Generic;
using System;

public class DisasterPrecastEffect : MonoBehaviour
{
    /// <summary>
    /// One queue entry of the spread search: spread is the hop count from the looked-at block,
    /// isNeighbour lets the entry expand to adjacent blocks and isCityLink lets it expand along
    /// city links.
    /// </summary>
    public struct BlockSpread
    {
        public Block block;
        public int spread;
        public bool isNeighbour;
        public bool isCityLink;
        public BlockSpread(Block block, int spread, bool isNeighbour, bool isCityLink)
        {
            this.block = block;
            this.spread = spread;
            this.isNeighbour = isNeighbour;
            this.isCityLink = isCityLink;
        }
    }
    /// <summary>
    /// Viewport point that SelectBlock turns into a ray through m_EarthCamera every frame.
    /// </summary>
    public static Vector3 s_ray_viewPos;
    public static Vector3 s_ray_direction;

    public Camera m_EarthCamera;
    private Ray m_HighLightRay;
    /// <summary>
    /// Block the preview is built around; null when nothing is previewed.
    /// </summary>
    private Block m_CurrentLookBlock;
    /// <summary>
    /// Every reached block, used to record each block only once and to reset their shader colours.
    /// </summary>
    private HashSet<Block> m_AllSpreadBlocks;
    /// <summary>
    /// Reached blocks keyed by hop distance, walked by the coroutine to light the spread one ring
    /// at a time.
    /// </summary>
    private Dictionary<int, HashSet<Block>> m_BlockOrganizedBySpread;
    /// <summary>
    /// Icons given a precast damage value, so ResetAll can call ExitPrecastDamage on each.
    /// </summary>
    private List<SourceIcon> m_AttackedSourceIcons;
    private float m_fDisasterTemperature;
    /// <summary>
    /// Original landscape colour level 3, kept so the looked-at block can still glow up to it and
    /// so DestroyManual can write it back.
    /// </summary>
    private float cache_color_landcape_max;
    /// <summary>
    /// Kept so ResetAll can stop the animation before the collections it enumerates are cleared.
    /// </summary>
    private Coroutine m_SpreadAnimationCoroutine = null;
    void Start()
    {
        // Level 3 is lowered to level 1 for as long as the preview lasts.
        cache_color_landcape_max = WorldManager.Instance.color_landcape_level3;
        WorldManager.Instance.color_landcape_level3 = WorldManager.Instance.color_landcape_level1;
        DisasterManager.Instance.HighlightKeyBlock(true);
        m_EarthCamera = GameObject.Find("CameraObject/CameraContainer/EarthCamera").GetComponent<Camera>();

        m_BlockOrganizedBySpread = new Dictionary<int, HashSet<Block>>();
        m_AllSpreadBlocks = new HashSet<Block>();
        m_AttackedSourceIcons = new List<SourceIcon>();
        m_BlockOrganizedBySpread = new Dictionary<int, HashSet<Block>>();

        var panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
        // The temperature is still 0 here, so the HUD opens showing 0.
        panel.OnDisasterPrecastOpen(m_fDisasterTemperature);

        foreach (var item in WorldManager.Instance.GetRegionDictionary().Values)
        {
            if (null != item.moneyPackVFX)
            {
                item.moneyPackVFX.DisableMeshRenderer();
            }
            if (null != item.moneyPackRing)
            {
                item.moneyPackRing.DisableMeshRenderer();
            }
        }
    }

    /// <summary>
    /// Stopping the coroutine first keeps its dictionary enumerator from running on after the clear
    /// below. Then every reached block is set flat to level 1, icons leave precast damage and the
    /// temperature returns to 0.
    /// </summary>
    void ResetAll()
    {
        if (null != m_SpreadAnimationCoroutine)
        {
            StopCoroutine(m_SpreadAnimationCoroutine);
            m_SpreadAnimationCoroutine = null;
        }
        
        if (null != m_CurrentLookBlock)
        {
            var indicator = m_CurrentLookBlock.LandscapeIconObj.GetComponent<BlockIndicator>();
            indicator.HideDisasterIcon();
        }
        foreach (var item in m_AllSpreadBlocks)
        {
            item.SetShaderAlphaMinAndMax(
                WorldManager.Instance.color_landcape_level1,
                WorldManager.Instance.color_landcape_level1);
        }
        m_AllSpreadBlocks.Clear();
        m_CurrentLookBlock = null;
        m_BlockOrganizedBySpread.Clear();
        foreach (var item in m_AttackedSourceIcons)
        {
            item.ExitPrecastDamage();
        }
        m_AttackedSourceIcons.Clear();
        m_fDisasterTemperature = 0;
    }

    /// <summary>
    /// A block already recorded is ignored, so the first call for a block fixes its spread and
    /// disaster type.
    /// </summary>
    void AddSpreadBlock(Block block, int nSpread, int nDisasterType, int nDisaterLifeTimeAttenuation = 0)
    {
        if (m_AllSpreadBlocks.Contains(block))
        {
            return;
        }

        m_AllSpreadBlocks.Add(block);

        if (!m_BlockOrganizedBySpread.ContainsKey(nSpread))
        {
            m_BlockOrganizedBySpread.Add(nSpread, new HashSet<Block>());
        }
        m_BlockOrganizedBySpread[nSpread].Add(block);
        // A city id above 0 means a city sits on the block.
        int nCityId = block.GetCityIdOnBlock();
        if (nCityId > 0)
        {
            var panel = UIManager.Instance.GetPanel(UIPanelType.InGame_SourceBillboard) as Panel_SourceBillboard;
            SourceNode node = WorldManager.Instance.GetSourceNode(nCityId);
            SourceIcon si = panel.GetSourceIcon(node.m_sourceId);
            if (null != si)
            {
                // Predicted damage is the block's damage times the phase lifetime less the
                // attenuation, passed through GetRealDamage. For example, lifetime 5, attenuation
                // 2 and damage 10 give 10 * 3 = 30 before GetRealDamage.
                int nDisasterLifeTime = DisasterManager.Instance.GetDisasterLifeTime((EDisasterType)nDisasterType
                    , (int)WorldManager.Instance.CurrentGamePhase);
                nDisasterLifeTime -= nDisaterLifeTimeAttenuation;
                int nDisasterDamage = DisasterManager.Instance.GetDisasterDamage((EDisasterType)nDisasterType, block);
                int nTotalDisasterDamage = nDisasterDamage * nDisasterLifeTime;
                int nRealDamage = (int)node.GetRealDamage(nTotalDisasterDamage, (EDisasterType)nDisasterType);
                si.PrecastDamage(nRealDamage);
                m_AttackedSourceIcons.Add(si);
            }
        }

        // Only the first row for this disaster type and game phase with positive IncreaseCarbon
        // counts. Each reached block adds its IncreaseCarbon / MaxCarbonAmount to the temperature.
        var list = StaticDataManager.Instance.Filter<DisasterTableStatic>(o =>
        {
            return o.DisasterId == nDisasterType
                && o.IncreaseCarbon > 0
                && o.DisasterStage == (int)WorldManager.Instance.CurrentGamePhase;
        });
        if (null != list && list.Count > 0)
        {
            var globalData = StaticDataManager.Instance.Get<GlobalTableStatic>(WorldManager.Instance.GlobalTableReadLine);
            m_fDisasterTemperature += list[0].IncreaseCarbon / globalData.MaxCarbonAmount;
        }
    }

    /// <summary>
    /// Rebuilding starts only when the block changes, and any previous preview is reset. A null
    /// block, one DisasterManager does not highlight, or one whose landscape maps to no disaster
    /// leaves nothing previewed.
    /// </summary>
    void SetLookAtBlock(Block block)
    {
        if (block == m_CurrentLookBlock)
        {
            return;
        }

        if (null != m_CurrentLookBlock)
        {
            ResetAll();
        }

        if (null == block || !DisasterManager.Instance.ShouldBlockHighlightForDisaster(block.blockId))
        {
            return;
        }

        // Row 6 has one property per landscape type, named by the camel-cased enum name and read
        // by reflection, holding the disaster type for that landscape; 0 means none.
        string key = DisasterManager.Instance.TranslateStrToCamel(block.GetBlockLandscapeType().ToString());
        var row = StaticDataManager.Instance.Get<DisasterSequenceStatic>(6);
        int disasterType = (int)row.GetType().GetProperty(key).GetValue(row, null);

        if (0 == disasterType)
        {
            return;
        }

        // The disaster's own row uses the same landscape-named properties to say which landscapes
        // it can reach.
        var data = StaticDataManager.Instance.Get<DisasterSequenceStatic>(disasterType);
        if (null == data)
        {
            return;
        }

        m_CurrentLookBlock = block;
        SDisasterVFXBg vfx = DisasterManager.Instance.DisasterVFXBgPrefabDictionary[(EDisasterType)disasterType];
        var icon = vfx.hintIcon;
        m_CurrentLookBlock.LandscapeIconObj.GetComponent<BlockIndicator>().ShowDisasterIcon(icon);

        // visited holds ids waiting in the queue and drops each id on dequeue. m_AllSpreadBlocks
        // keeps an accepted block from being processed twice.
        HashSet<int> visited = new HashSet<int>();
        Queue<BlockSpread> queue = new Queue<BlockSpread>();
        visited.Add(m_CurrentLookBlock.blockId);
        queue.Enqueue(new BlockSpread(m_CurrentLookBlock, 0, true, true));
        while (true)
        {
            if (0 == queue.Count)
            {
                break;
            }

            BlockSpread bs = queue.Dequeue();
            Block currentBlock = bs.block;
            int nCurrentSpread = bs.spread;
            visited.Remove(currentBlock.blockId);
            if (m_AllSpreadBlocks.Contains(currentBlock))
            {
                continue;
            }

            if (!DisasterManager.Instance.ShouldBlockHighlightForDisaster(currentBlock.blockId))
            {
                continue;
            }

            // The looked-at block skips these tests. Other blocks need a landscape, must be
            // attackable by this disaster and must lie within its spread range; range 2 accepts
            // spreads 0, 1 and 2 but not 3. Rejected blocks are never expanded.
            if (currentBlock != m_CurrentLookBlock)
            {
                ELandscapeType landType = currentBlock.GetBlockLandscapeType();
                if (landType == ELandscapeType.NONE)
                {
                    continue;
                }
                key = DisasterManager.Instance.TranslateStrToCamel(landType.ToString());
                int nCanBeAttacked = (int)data.GetType().GetProperty(key).GetValue(data, null);
                if (nCanBeAttacked <= 0)
                {
                    continue;
                }

                int nDisasterSpreadRange = DisasterManager.Instance.GetDisasterSpreadRange((EDisasterType)data.Id);
                if (nDisasterSpreadRange < nCurrentSpread)
                {
                    continue;
                }
            }

            AddSpreadBlock(currentBlock, nCurrentSpread, disasterType);

            // A crops block also marks its famine-source block one step further with disaster type
            // 3. That block is recorded but not queued, so it spreads no further.
            if (ELandscapeType.CROPS == currentBlock.GetBlockLandscapeType())
            {
                var famineSource = StaticDataManager.Instance.Get<BlockListStatic>(currentBlock.blockId);
                if (null != famineSource && 0 < famineSource.FamineSource)
                {
                    Block block2;
                    if (WorldManager.Instance.GetBlockDictionary().TryGetValue(famineSource.FamineSource, out block2))
                    {
                        AddSpreadBlock(block2, nCurrentSpread + 1, 3);
                    }
                }
            }

            // For disaster type 1 on a sea block, each track's traveller block (first id of its
            // first list) is marked one step further. Its lifetime is shortened by the track's
            // TravelTime, and it is not queued either.
            if (ELandscapeType.SEA == currentBlock.GetBlockLandscapeType() && 1 == disasterType)
            {
                var trackDictionary = DisasterManager.Instance.GetDisasterTrackDictionary();
                if (trackDictionary.ContainsKey(currentBlock.blockId))
                {
                    var trackInfo = trackDictionary[currentBlock.blockId];
                    foreach (var info in trackInfo.trackBlockIds)
                    {
                        int travelerBlockId = info.Value[0][0];
                        Block block2;
                        if (WorldManager.Instance.GetBlockDictionary().TryGetValue(travelerBlockId, out block2))
                        {
                            AddSpreadBlock(block2, nCurrentSpread + 1, 1, trackInfo.TravelTime);
                        }
                    }
                }
            }

            // Linked cities are queued with isNeighbour false, so they keep following city links
            // but never expand to adjacent blocks.
            if (bs.isCityLink)
            {
                int nCityId = currentBlock.GetCityIdOnBlock();
                if (nCityId > 0)
                {
                    var LinkCityList = StaticDataManager.GetInstance().Filter<CityLinkTableStatic>(delegate (CityLinkTableStatic obj)
                    {
                        return obj.CityId == nCityId;
                    });
                    for (int idx = 0; idx < LinkCityList.Count; ++idx)
                    {
                        SourceNode node = WorldManager.Instance.GetSourceNode(LinkCityList[idx].LinkCityId);
                        if (null == node)
                        {
                            continue;
                        }
                        if (visited.Contains(node.BelongBlock))
                        {
                            continue;
                        }
                        var block2 = WorldManager.Instance.GetBlockDictionary()[node.BelongBlock];
                        queue.Enqueue(new BlockSpread(block2, nCurrentSpread + 1, false, true));
                    }
                }
            }

            // Adjacent blocks are queued with isCityLink false, so a city reached this way does
            // not spread along its links.
            if (bs.isNeighbour)
            {
                var nbs = currentBlock.GetNeighbourBlockIdList();
                for (int idx = 0; idx < nbs.Count; ++idx)
                {
                    if (visited.Contains(nbs[idx]))
                    {
                        continue;
                    }
                    var block2 = WorldManager.Instance.GetBlockDictionary()[nbs[idx]];
                    queue.Enqueue(new BlockSpread(block2, nCurrentSpread + 1, true, false));
                }
            }
            
        }

        m_SpreadAnimationCoroutine = StartCoroutine(SpreadAnimate_Coroutine());
    }

    /// <summary>
    /// A miss keeps the current preview. A hit on a collider without a Block passes null, which
    /// clears it.
    /// </summary>
    void SelectBlock()
    {
        m_HighLightRay = m_EarthCamera.ViewportPointToRay(s_ray_viewPos);
        RaycastHit hitInfo;

        if (!Physics.Raycast(m_HighLightRay, out hitInfo))
        {
            return;
        }

        Block block = hitInfo.collider.GetComponent<Block>();
        SetLookAtBlock(block);
    }

    void Update()
    {
        SelectBlock();
        // Sent every frame because the temperature changes whenever the looked-at block changes.
        var panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
        panel.OnDisasterPrecastOpen(m_fDisasterTemperature);
        panel.OnUpdateDisasterPrecastTemperatureBar();
    }

    /// <summary>
    /// Loops until stopped. Each spread group, in the dictionary's enumeration order, ramps from
    /// level 1 to level 2 (the looked-at block to the cached level 3) and then holds that level,
    /// giving an outward wave. All reached blocks then pulse together from the half-way shine time,
    /// drop flat to level 1 and wait before the next wave.
    /// </summary>
    IEnumerator<WaitForSeconds> SpreadAnimate_Coroutine()
    {
        while (true)
        {
            var it = m_BlockOrganizedBySpread.GetEnumerator();
            while (it.MoveNext())
            {
                var blocks = it.Current.Value;
                foreach (var block in blocks)
                {
                    if (block == m_CurrentLookBlock)
                    {
                        block.SetShaderAlphaMinAndMax(
                            WorldManager.Instance.color_landcape_level1,
                            cache_color_landcape_max);
                    }
                    else
                    {
                        block.SetShaderAlphaMinAndMax(
                            WorldManager.Instance.color_landcape_level1,
                            WorldManager.Instance.color_landcape_level2);
                    }
                    block.ResetShaderShinningStartTime();
                }
                yield return new WaitForSeconds(WorldManager.Instance.color_landcape_blendTime);
                foreach (var block in blocks)
                {
                    if (block == m_CurrentLookBlock)
                    {
                        block.SetShaderAlphaMinAndMax(
                            cache_color_landcape_max,
                            cache_color_landcape_max);
                    }
                    else
                    {
                        block.SetShaderAlphaMinAndMax(
                            WorldManager.Instance.color_landcape_level2,
                            WorldManager.Instance.color_landcape_level2);
                    }
                    block.ResetShaderShinningStartTime();
                }
            }

            // Shinning!
            yield return new WaitForSeconds(WorldManager.Instance.color_landcape_spread_speed);
            foreach (var item in m_AllSpreadBlocks)
            {
                if(item == m_CurrentLookBlock)
                {
                    item.SetShaderAlphaMinAndMax(
                        WorldManager.Instance.color_landcape_level1,
                        cache_color_landcape_max);
                }
                else
                {
                    item.SetShaderAlphaMinAndMax(
                        WorldManager.Instance.color_landcape_level1,
                        WorldManager.Instance.color_landcape_level2);
                }
                item.SetShaderShinningStartTimeToHalf();
            }
            yield return new WaitForSeconds(WorldManager.Instance.color_landcape_blendTime);
            foreach (var item in m_AllSpreadBlocks)
            {
                item.SetShaderAlphaMinAndMax(
                        WorldManager.Instance.color_landcape_level1,
                        WorldManager.Instance.color_landcape_level1);
                item.ResetShaderShinningStartTime();
            }
            yield return new WaitForSeconds(WorldManager.Instance.color_landcape_spread_speed);
        }

    }

    /// <summary>
    /// Undoes everything Start changed and clears the preview; nothing here destroys the component
    /// or its GameObject.
    /// </summary>
    public void DestroyManual()
    {
        ResetAll();
        WorldManager.Instance.color_landcape_level3 = cache_color_landcape_max;
        DisasterManager.Instance.HighlightKeyBlock(false);
        var panel = UIManager.Instance.GetPanel(UIPanelType.InGame_HUD) as Panel_InGameHUD;
        panel.OnDisasterPrecastClose();
        foreach (var item in WorldManager.Instance.GetRegionDictionary().Values)
        {
            if (null != item.moneyPackVFX)
            {
                item.moneyPackVFX.EnableMeshRenderer();
            }
            if (null != item.moneyPackRing)
            {
                item.moneyPackRing.EnableMeshRenderer();
            }
        }
    }
}
