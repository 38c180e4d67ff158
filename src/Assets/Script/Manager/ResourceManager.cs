/*
 * Reads an asset bundle file from the build's streaming assets folder, or from persistent data
 * when the persisted version is newer than the app version, and unloads bundles together with the
 * objects loaded from them.
 */
using UnityEngine;
using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Manager
{
	/// <summary>
	/// Handle asset bundle loading and unloading
	/// </summary>
	public class ResourceManager : Singleton<ResourceManager>
	{
		public AssetBundle LoadAssetBundle(string strABPath)
		{
			string path = string.Empty;
			
			// Check AppVer or PersistentVer
			if (Singleton<DynamicUpdater>.Instance.AppVersion >= Singleton<DynamicUpdater>.Instance.PersistentVersion)
			{
				path = string.Format("{0}/{1}", Application.streamingAssetsPath, strABPath);
			}
			else
			{
				path = string.Format("{0}/{1}", Application.persistentDataPath, strABPath);
			}
			
			var assetBundle = AssetBundle.LoadFromFile(path);
			
			return assetBundle;
		}
		
		public void UnLoadAssetBundle(AssetBundle ab)
		{
			if (null == ab)
			{
				return;
			}
			
			// Passing true also destroys objects already loaded from the bundle.
			ab.Unload(true);
		}
	}
}
