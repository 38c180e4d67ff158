/*
 * Fills a fixed set of table singletons from CSV files under Common/CsvConfig in one call. Each
 * singleton's Init is handed its own file path, and the calls run in the order written. The
 * Empower configs shown keep no data until their Init runs, so this method has to run before they
 * are queried.
 */
using UnityEngine;

using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.Models;
using Assets.Script.Config;

public class ConfigInitializer : Singleton<ConfigInitializer>
{
    /// <summary>
    /// A second call re-runs every load. The Empower configs shown build a fresh dictionary each
    /// time instead of merging into the old one.
    /// </summary>
    public void Init()
    {
        Singleton<UserManualConfig>.Instance.Init("Common/CsvConfig/user_manual.csv");
        Singleton<RedPlanetShopConfig>.Instance.Init("Common/CsvConfig/red_planets_shop.csv");
        Singleton<ScenarioRedPlanetConfig>.Instance.Init("Common/CsvConfig/scenario_red_planets.csv");
        Singleton<AchievementTableConfig>.Instance.Init("Common/CsvConfig/achievement_list.csv");


        Singleton<ScenarioOpenConfig>.Instance.Init("Common/CsvConfig/scenario_open.csv");
        Singleton<GlobalValueConfig>.Instance.Init("Common/CsvConfig/global_value.csv");
        Singleton<LoadingTipConfig>.Instance.Init("Common/CsvConfig/loading_tip.csv");

        Singleton<EmpowerSlotConfig>.Instance.Init("Common/CsvConfig/empower_slot_config.csv");
        Singleton<EmpowerUIConfig>.Instance.Init("Common/CsvConfig/empower_ui_table.csv");
        Singleton<EmpowerCollectionConfig>.Instance.Init("Common/CsvConfig/empower_collection_table.csv");
    }
}
