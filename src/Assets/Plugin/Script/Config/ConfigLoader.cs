/*
 * Opens config.ab through the ResourceManager singleton and serves text tables from it to the
 * config singletons, which call LoadConfig from their Init methods. Load must run first, because
 * LoadConfig returns an empty string while the bundle is unset.
 */
using System;
using UnityEngine;

using Assets.Script.Plugin.Utilities;
using Assets.Script.Manager;

public class ConfigLoader : Singleton<ConfigLoader>
{
    AssetBundle m_configAB = null;

    public void Load()
    {
        m_configAB = Singleton<ResourceManager>.Instance.LoadAssetBundle("config.ab");
    }

    public void UnLoad()
    {
        Singleton<ResourceManager>.Instance.UnLoadAssetBundle(m_configAB);
    }

    public string LoadConfig(string strConfigPath)
    {
        if (null == m_configAB)
        {
            return string.Empty;
        }

        // For example, "Tips.csv" becomes "assets/configtables/tips.csv" after lowering.
        string strConfigPathName = "Assets/ConfigTables/" + strConfigPath;
        strConfigPathName = strConfigPathName.ToLower();

        TextAsset text = m_configAB.LoadAsset<TextAsset>(strConfigPathName);
        if (null == text)
        {
            Debug.LogWarningFormat("{0} not in config.ab", strConfigPath);
            return string.Empty;
        }
        return text.text;
    }
}
