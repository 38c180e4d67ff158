/*
 * Loads the game's static CSV tables into StaticDataManager. An index config lists each table
 * file, and each table's rows are read into model objects keyed by their ID column. Initialize
 * loads the CSVs, then RegionLinkStatic. The public Debug_ fields are plain inspector values that
 * this class does not read.
 */
using System.Collections.Generic;
using System.IO;
using System;
using Assets.Script.Utilities;
using UnityEngine;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Models;
using Assets.Script.Manager;

namespace Assets.Script.Manager
{
	/// <summary>
	/// This class is default interface for accessing database in Game
	/// </summary>
	public class GameDBViewer : MonoBehaviour
	{

		internal class StaticFileHashInfo
		{
			public string name = string.Empty;
			public string localHash = string.Empty;
			public string serverHash = string.Empty;
			public string localSavePath = string.Empty;
			public bool bNeedUpdate = false;
		}

		private static GameDBViewer _instance;

		private Dictionary<string, StaticFileHashInfo> staticFileHashDic = new Dictionary<string, StaticFileHashInfo>();
		public int Debug_Disaster_Cost = 20;
		public Vector3 Debug_Camera_New_Game_Position = new Vector3(0, 0, 0);
		public float Debug_Camera_Focus_Size = 60;
		public float Debug_Leo_Week_Before_Tutorial = 0.1f;

		public string relatedPath = string.Empty;


		public static GameDBViewer Instance
		{
			get { return _instance; }
		}

		void Awake()
		{
			if (_instance)
			{
				Destroy(this);
				return;
			}
			_instance = this;
		}

		public void Initialize(string resourcePath)
		{

			LoadCSVConfig(resourcePath);

			// Runs only after every CSV table has been handed to StaticDataManager.
			Assets.Script.Data.RegionLinkStatic.Load();

			Reset();
		}

		public void Reset()
		{
			
		}

		private void LoadCSVConfig(string filePath)
		{
			DateTime startTime = DateTime.Now;

			// first line is the related path, each following line is "file;extension"
			string infoText = Singleton<ConfigLoader>.Instance.LoadConfig(filePath);
			// Reading stops at the first empty line or at the end of the text, so lines after a
			// blank line are ignored.
			List<string> configLines = new List<string>();
			using (StringReader reader = new StringReader(infoText))
			{
				// The first line goes into relatedPath; this method does not use it to build table
				// paths.
				relatedPath = reader.ReadLine();
				while (true)
				{
					string line = reader.ReadLine();
					if (string.IsNullOrEmpty(line))
						break;
					configLines.Add(line);
				}
			}

			foreach (string configLine in configLines)
			{
				string[] parts = configLine.Split(';');
				// Each line is "file;extension". For example, "Data/Region;csv" loads
				// "Data/Region.csv". A line without ';' makes parts[1] throw an
				// IndexOutOfRangeException.
				string configPath = parts[0] + "." + parts[1];
				string csvText = Singleton<ConfigLoader>.Instance.LoadConfig(configPath);
				// The key is the lowercased file name plus ".csv", whatever the listed extension.
				// For example, "Data/Region;txt" gives "region.csv".
				string itemKey = Path.GetFileNameWithoutExtension(configPath).ToLower() + ".csv";
				bool unknownItem = false;
				Type itemType = null;
				Dictionary<int, OMFBaseStaticModel> models = new Dictionary<int, OMFBaseStaticModel>();

				CsvReaderAdapter csvReader = new CsvReaderAdapter(csvText, false);
				csvReader.Name = configPath;
				for (int row = 0; row < csvReader.BodyLineCount; row++)
				{
					IConfigItem item = Singleton<ConfigItemFactory>.Instance.CreateConfigItem(itemKey);
					if (item == null)
					{
						// If the factory knows no item type for the key, the whole table is
						// skipped, including any rows already read.
						unknownItem = true;
						break;
					}
					item.Read(csvReader, row);

					OMFBaseStaticModel model = item as OMFBaseStaticModel;
					model.Id = csvReader.GetInt("ID", row);
					try
					{
						// A repeated ID makes Dictionary.Add throw, and the empty catch swallows
						// it, so the first row with that ID is kept and later ones are dropped.
						models.Add(model.Id, model);
					}
					catch
					{
					}

					if (itemType == null)
						itemType = item.GetType();
				}

				// A table with no body rows leaves itemType null and passes an empty dictionary to
				// Load.
				if (!unknownItem)
					Singleton<StaticDataManager>.GetInstance().Load(itemType, models);
			}

			TimeSpan elapsed = DateTime.Now - startTime;
			// Logs elapsed wall-clock milliseconds for the whole CSV load.
			Debug.LogWarning("csv load time: " + elapsed.TotalMilliseconds);
		}
	}
}
