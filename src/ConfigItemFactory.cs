/*
 * Maps a bare CSV file name to a function that builds an empty config item for that table. The
 * constructor fills the map once. CreateConfigItem then looks up a name and returns a newly built
 * object, or null when the name is not registered. The items it returns are not filled from any
 * CSV data here.
 */
using System.Collections.Generic;
using UnityEngine;

using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;

public class ConfigItemFactory : Singleton<ConfigItemFactory>
{
    /// <summary>
    /// Takes no arguments and returns a new IConfigItem, so one private method per table type can
    /// be stored in the map.
    /// </summary>
    private delegate IConfigItem CreateHelper();
    /// <summary>
    /// Keyed by file name only, such as "region_list_table.csv". It uses the default string
    /// comparer, so lookups are case-sensitive and must match exactly.
    /// </summary>
    private Dictionary<string, CreateHelper> m_CreateHelpers;

    /// <summary>
    /// Dictionary.Add throws on a duplicate key, so registering the same file name twice would make
    /// this constructor, and so the singleton, fail.
    /// </summary>
    public ConfigItemFactory()
    {
        m_CreateHelpers = new Dictionary<string, CreateHelper>();

        m_CreateHelpers.Add("region_list_table.csv", CreateRegionTableStatic);
        m_CreateHelpers.Add("global_parameter_table.csv", CreateGlobalTableStatic);
        m_CreateHelpers.Add("disaster_list_table.csv", CreateDisasterTableStatic);
        m_CreateHelpers.Add("ability_ui_table.csv", CreateAbilityUIStatic);
        m_CreateHelpers.Add("ability_collection_table.csv", CreateAbilityCollectionStatic);
        // The key contains a literal '&', and the caller must pass exactly this text for the
        // lookup to hit.
        m_CreateHelpers.Add("news&hint_list_table.csv", CreateNewsHintStatic);

        m_CreateHelpers.Add("region_culture_link_table.csv", CreateRegionCultureLinkTableStatic);
        m_CreateHelpers.Add("disaster_start_point_table.csv", CreateDisasterStartPointStatic);
        m_CreateHelpers.Add("city_list_table.csv", CreateRegionCityStatic);
        m_CreateHelpers.Add("city_link_table.csv", CreateCityLinkTableStatic);
        m_CreateHelpers.Add("disaster_sequence_table.csv", CreateDisasterSequenceStatic);
        m_CreateHelpers.Add("disaster_sequence_inside_table.csv",CreateDisasterSequenceInsideBlockStatic);
        // The six block matrix tables each get their own file name and their own class, numbered 1
        // through 6 to match.
        m_CreateHelpers.Add("block_matrix_1_table.csv", CreateBlockMatrixStatic_1);
        m_CreateHelpers.Add("block_matrix_2_table.csv", CreateBlockMatrixStatic_2);
        m_CreateHelpers.Add("block_matrix_3_table.csv", CreateBlockMatrixStatic_3);
        m_CreateHelpers.Add("block_matrix_4_table.csv", CreateBlockMatrixStatic_4);
        m_CreateHelpers.Add("block_matrix_5_table.csv", CreateBlockMatrixStatic_5);
        m_CreateHelpers.Add("block_matrix_6_table.csv", CreateBlockMatrixStatic_6);
        m_CreateHelpers.Add("block_list_table.csv", CreateBlockListStatic);
        m_CreateHelpers.Add("block_landscape_change_table.csv", CreateBlockLandscapeChangeStatic);
        // Keys must match the file name exactly as written here, spelling included, or
        // CreateConfigItem returns null.
        m_CreateHelpers.Add("city_disatser_show_list.csv", CreateCityDisasterShowList);
        m_CreateHelpers.Add("disaster_affect_ability_list.csv", CreateDisasterAffectAbilityList);
        m_CreateHelpers.Add("ability_group_table.csv",CreateAbilityGroupStatic);
        m_CreateHelpers.Add("world_reaction_table.csv", CreateWorldReactionTableStatic);
        // This file name is mapped to a creator whose name differs from the table's name. Only the
        // key string matters for lookup.
        m_CreateHelpers.Add("block_explore_table.csv", CreateLastSurvivorBlockAttr);
        m_CreateHelpers.Add("objectives_list_table.csv", CreateObjectiveTableStatic);
        // The event and event group files map to classes named LastSurviviorEventStatic and
        // LastSurviviorEventGroupStatic, as shown in their creators below.
        m_CreateHelpers.Add("event_list_table.csv", CreateLastSurvivorEvent);
        m_CreateHelpers.Add("event_group_table.csv", CreateLastSurvivorEventGroup);
        m_CreateHelpers.Add("item_list_table.csv", CreateItemListTableStatic);
        m_CreateHelpers.Add("explore_area_list.csv", CreateBlockExploreArea);

    }

    /// <summary>
    /// Expects a bare file name, not a path. For example, "Common/CsvConfig/region_list_table.csv"
    /// misses the key and returns null, while "region_list_table.csv" returns a new
    /// RegionTableStatic. Each call builds a separate instance, and nothing is cached between
    /// calls.
    /// </summary>
    public IConfigItem CreateConfigItem(string strFileName)
    {
        // Checking first avoids the KeyNotFoundException that the indexer would throw. A null
        // strFileName would still throw inside ContainsKey.
        if (!m_CreateHelpers.ContainsKey(strFileName))
        {
            return null;
        }

        // Looks up the creator and invokes it at once, giving the caller an object of the type
        // registered for that name.
        return m_CreateHelpers[strFileName]();
    }

    /// <summary>
    /// Each creator below only constructs its type with no arguments, so any reading of table data
    /// happens elsewhere.
    /// </summary>
    private IConfigItem CreateRegionTableStatic()
    {
        return new RegionTableStatic();
    }

    private IConfigItem CreateGlobalTableStatic()
    {
        return new GlobalTableStatic();
    }

    private IConfigItem CreateDisasterTableStatic()
    {
        return new DisasterTableStatic();
    }

    private IConfigItem CreateAbilityUIStatic()
    {
        return new AbilityUIStatic();
    }

    private IConfigItem CreateAbilityCollectionStatic()
    {
        return new AbilityCollectionStatic();
    }

    private IConfigItem CreateNewsHintStatic()
    {
        return new NewsHintStatic();
    }

    private IConfigItem CreateRegionCultureLinkTableStatic()
    {
        return new RegionCultureLinkTableStatic();
    }

    private IConfigItem CreateDisasterStartPointStatic()
    {
        return new DisasterStartPointStatic();
    }

    private IConfigItem CreateRegionCityStatic()
    {
        return new RegionCityStatic();
    }

    private IConfigItem CreateCityLinkTableStatic()
    {
        return new CityLinkTableStatic();
    }

    private IConfigItem CreateDisasterSequenceStatic()
    {
        return new DisasterSequenceStatic();
    }

    private IConfigItem CreateDisasterSequenceInsideBlockStatic()
    {
        return new DisasterSequenceInsideBlockStatic();
    }

    private IConfigItem CreateBlockMatrixStatic_1()
    {
        return new BlockMatrixStatic_1();
    }

    private IConfigItem CreateBlockMatrixStatic_2()
    {
        return new BlockMatrixStatic_2();
    }

    private IConfigItem CreateBlockMatrixStatic_3()
    {
        return new BlockMatrixStatic_3();
    }

    private IConfigItem CreateBlockMatrixStatic_4()
    {
        return new BlockMatrixStatic_4();
    }

    private IConfigItem CreateBlockMatrixStatic_5()
    {
        return new BlockMatrixStatic_5();
    }

    private IConfigItem CreateBlockMatrixStatic_6()
    {
        return new BlockMatrixStatic_6();
    }

    private IConfigItem CreateBlockListStatic()
    {
        return new BlockListStatic();
    }

    private IConfigItem CreateBlockLandscapeChangeStatic()
    {
        return new BlockLandscapeChangeStatic();
    }
    private IConfigItem CreateCityDisasterShowList()
    {
        return new CityDisasterShowList();
    }
    private IConfigItem CreateDisasterAffectAbilityList()
    {
        return new DisasterAffectAbilityList();
    }

    private IConfigItem CreateAbilityGroupStatic()
    {
        return new AbilityGroupStatic();
    }

    private IConfigItem CreateWorldReactionTableStatic()
    {
        return new WorldReactionTableStatic();
    }

    private IConfigItem CreateLastSurvivorBlockAttr() 
    {
        return new LastSurvivorBlockAttr();
    }

    private IConfigItem CreateObjectiveTableStatic()
    {
        return new ObjectiveTableStatic();
    }

    private IConfigItem CreateLastSurvivorEvent() 
    {
        return new LastSurviviorEventStatic();
    }

    private IConfigItem CreateLastSurvivorEventGroup()
    {
        return new LastSurviviorEventGroupStatic();
    }

    private IConfigItem CreateItemListTableStatic()
    {
        return new ItemListTableStatic();
    }

    private IConfigItem CreateBlockExploreArea()
    {
        return new BlockExploreArea();
    }

}
