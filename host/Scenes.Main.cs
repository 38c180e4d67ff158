// The scenario scenes: the in-game managers, the world (the Earth, its regions, blocks, cities and harbors, made from the
// scenario's block and city tables), the cameras, the UI with the in-game panels, and the prefabs the managers instantiate.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using Assets.Script.AI;
using Assets.Script.Cameras;
using Assets.Script.Data;
using Assets.Script.GamePlay.Visual;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Skill;
using Assets.Script.UI;
using Assets.Script.UI.VFX;
using Assets.Script.Utilities;
using UnityEngine;
using UnityEngine.EventSystems;
using UnityEngine.UI;

namespace Host
{
	/// <summary>
	/// What a scenario scene has of its own (Scenes.BuildGameScene makes the rest): its .INFO, the classes of its managers and
	/// panels, the managers and panels only it has, its serialized values.
	/// </summary>
	public class GameScene
	{
		/// <summary>GameManager.resourcePath: the scenario's .INFO without the difficulty postfix.</summary>
		public string ResourcePath;
		/// <summary>The scene's class for a manager or panel class where it differs (e.g. WorldManager → WorldManager_Tutorial).</summary>
		public Dictionary<Type, Type> Classes = new Dictionary<Type, Type>();
		/// <summary>Managers only this scene has (e.g. scenario 6's ObjectiveManager), each on an object of its own.</summary>
		public List<Type> Managers = new List<Type>();
		/// <summary>Panels only this scene's UIManager shows (e.g. Hud_Scenario6).</summary>
		public List<(UIPanelType, Type)> Panels = new List<(UIPanelType, Type)>();
		/// <summary>Leo's AI (AIManager with its BehaviorSystem) in the scene.</summary>
		public bool Leo = true;
		/// <summary>CharacterManager.LeoPhase1Temp..3: the world temperatures of Leo's phases.</summary>
		public float[] LeoPhaseTemperatures = { 17.5f, 18.5f, 19.5f };
		/// <summary>Runs last (Awake is held back while a scene builds: find the scene's components with Object.FindObjectOfType).</summary>
		public Action Extend;
		/// <summary>The .INFO the scene's GameManager loads (set by the builder: ResourcePath and the difficulty's postfix).</summary>
		internal string InfoPath;

		/// <summary>
		/// The scene's own class for a manager or panel class, or the class itself when Classes
		/// lists no replacement.
		/// </summary>
		public Type Of(Type type)
		{
			Type own;
			return Classes.TryGetValue(type, out own) ? own : type;
		}
	}

	public static partial class Scenes
	{
		/// <summary>The panels UIManager shows in a scenario scene (the scene's class replaces a base class where GameScene.Classes says).</summary>
		static readonly (UIPanelType, Type)[] InGamePanels =
		{
			(UIPanelType.InGame_HUD, typeof(Panel_InGameHUD)),
			(UIPanelType.InGame_SourceBillboard, typeof(Panel_SourceBillboard)),
			(UIPanelType.Start_News, typeof(Panel_StartNews)),
			(UIPanelType.Start_Region, typeof(Panel_StartRegionButton)),
			(UIPanelType.InGame_NewsHint, typeof(Panel_NewsHint)),
			(UIPanelType.InGame_NewsSmall, typeof(Panel_NewsSmall)),
			(UIPanelType.InGame_Ability, typeof(Panel_AbilityMap)),
			(UIPanelType.InGame_Info, typeof(Panel_Info)),
			(UIPanelType.InGame_Leo, typeof(Panel_Leo)),
			(UIPanelType.InGame_ResultPopup, typeof(Panel_ResultPopup)),
			(UIPanelType.InGame_DisasterInfo, typeof(Panel_DisasterInfo)),
			(UIPanelType.InGame_Tutorial, typeof(Panel_Tutorial)),
			(UIPanelType.InGame_ShowTime, typeof(Panel_ShowTime)),
			(UIPanelType.InGame_TutorialHint, typeof(Panel_TutorialHint)),
			(UIPanelType.InGame_TutorialObject, typeof(Panel_TutorialObject)),
			(UIPanelType.InGame_Rating, typeof(Panel_RatingPanel)),
			(UIPanelType.PopUp_Description, typeof(Panel_PopupDescription)),
			(UIPanelType.Disaster_Precast, typeof(Panel_DisasterPrecast)),
			(UIPanelType.PopUp_MessageBoxBlue, typeof(Panel_PopUpMessageBoxBlue)),
		};

		/// <summary>Where each region lies on the globe (latitude, longitude), by region id (index 0 unused).</summary>
		static readonly Vector2[] RegionPlaces = { Vector2.zero, new Vector2(35, 100), new Vector2(40, -100), new Vector2(5, 20), new Vector2(50, 10), new Vector2(75, -40), new Vector2(-25, 135) };
		/// <summary>
		/// The radius of the Earth's and the sea's sphere colliders, and of the sphere that Place
		/// puts every region, block, city and harbor point on.
		/// </summary>
		const float EarthRadius = 63.71f;

		static partial void RegisterGameScenes()
		{
			// MainScene is scenario 1. It keeps every base class except the news hint panel.
			EngineLoop.RegisterScene("MainScene", () => BuildGameScene(new GameScene
			{
				ResourcePath = "Common/ScenarioInfo/Scenario1.INFO",
				Classes = { [typeof(Panel_NewsHint)] = typeof(Panel_NewsHint_Scenario1) },
			}));
		}

		/// <summary>Builds a scenario scene: managers, world, cameras, UI.</summary>
		public static void BuildGameScene(GameScene scene)
		{
			GameObject game = new GameObject("GameManager");
			GameManager gameManager = (GameManager)game.AddComponent(scene.Of(typeof(GameManager)));
			gameManager.resourcePath = scene.ResourcePath;
			// The tutorial always uses csvInfo_postfix. Otherwise difficulty 1..3 picks the d1..d3
			// postfix (difficulty 2 gives ResourcePath + csvInfo_d2_postfix), and any other
			// difficulty throws IndexOutOfRangeException. InfoPath has to be set here, before
			// BuildWorldManager, because BuildEarth and Table read it.
			scene.InfoPath = scene.ResourcePath + (ScenarioManager.Instance.CurrentScenarioType == EScenarioType.TUTORIAL ? gameManager.csvInfo_postfix
				: new[] { gameManager.csvInfo_d1_postfix, gameManager.csvInfo_d2_postfix, gameManager.csvInfo_d3_postfix }[(int)ScenarioManager.Instance.Difficulty - 1]);
			gameManager.SimpleObjectPrefab = Prefab("SimpleObjectPool", BuildObjectPool);
			game.AddComponent<GameDBViewer>();
			game.AddComponent<GameSaveController>();

			// Each list holds IconCount sprites named with the suffixes 0..7 (e.g.
			// "AbilityIcon_Learn0"). A missing sprite stays a null entry, so the lists keep their
			// length.
			AbilityManager abilities = Manager<AbilityManager>(scene);
			abilities.abilityIconLearn = Sprites("AbilityIcon_Learn", IconCount);
			abilities.abilityIconHasMoney = Sprites("AbilityIcon_HasMoney", IconCount);
			abilities.abilityIconNoMoney = Sprites("AbilityIcon_NoMoney", IconCount);
			Manager<DarkForceManager>(scene);
			Manager<TimeManager>(scene);
			Manager<SequenceManager>(scene);
			Manager<NewsManager>(scene);
			// its inspector's spread effect prefab, which Deserialize instantiates for each saved spread effect
			typeof(DisasterSequenceManager).GetField("_disasterSpreadVFXPrefab", System.Reflection.BindingFlags.Instance | System.Reflection.BindingFlags.NonPublic)
				.SetValue(Manager<DisasterSequenceManager>(scene), Prefab("DisasterSpreadVFX", () => new GameObject("DisasterSpreadVFX", typeof(VFXDisasterSpread))));
			Manager<LogicResManager>(scene);
			Manager<WinLoseManager>(scene);
			Manager<InternalSoundManager>(scene);
			LandscapeManager landscapes = Manager<LandscapeManager>(scene);
			landscapes.m_block_normal_list = new List<Material> { Resources.Load<Material>("m_block_01") };
			landscapes.m_block_grayscale_list = new List<Material> { Resources.Load<Material>("m_block_grayscale_01") };
			landscapes.m_block_desert_list = new List<Material> { Resources.Load<Material>("m_block_desert_01") };
			// WorldManager comes after the managers above, and its Earth is built from the
			// scenario's tables found through InfoPath.
			BuildWorldManager(Manager<WorldManager>(scene), scene);
			BuildDisasterManager(Manager<DisasterManager>(scene));
			BuildCharacterManager(Manager<CharacterManager>(scene), scene);
			// Without Leo the scene has no AIManager at all, not just an idle one.
			if (scene.Leo)
			{
				Manager<AIManager>(scene).gameObject.AddComponent<BehaviorSystem>();
			}
			// These are added as given, not through Of, each on an object named after its class.
			scene.Managers.ForEach(type => new GameObject(type.Name).AddComponent(type));

			// The cameras come first because BuildUI hands UIManager's camera to the camera
			// control.
			BuildUI(scene, BuildCameras());
			// Last, so that it is destroyed after the managers that unsubscribe from it in OnDestroy.
			Manager<EventManager>(scene);
			// Runs after every manager, panel and camera exists, so it can find and change any of
			// them.
			scene.Extend?.Invoke();
		}

		/// <summary>
		/// The object is named after T even when Of swaps in a subclass. A replacement class that
		/// does not derive from T makes the cast throw InvalidCastException.
		/// </summary>
		static T Manager<T>(GameScene scene) where T : Component
		{
			return (T)new GameObject(typeof(T).Name).AddComponent(scene.Of(typeof(T)));
		}

		// ---- the world ----

		/// <summary>Number of ability icon kinds (the sprite lists' and colour lists' length).</summary>
		const int IconCount = 8;

		static void BuildWorldManager(WorldManager world, GameScene scene)
		{
			world.planetEarthPrefab = BuildEarth(scene).transform;
			world.moneyPackPrefab = Prefab("MoneyPack", () =>
			{
				GameObject go = new GameObject("MoneyPack");
				VFXMoneyPack_Icon pack = go.AddComponent<VFXMoneyPack_Icon>();
				foreach (GameObject part in new[] { pack.iconBg, pack.icon, pack.iconFg })
				{
					part.AddComponent<MeshRenderer>();
				}
				return go;
			});
			world.landscapeIconPrefab = Prefab("LandscapeIcon", () =>
			{
				GameObject go = new GameObject("LandscapeIcon", typeof(RectTransform));
				go.AddComponent<Canvas>();
				go.AddComponent<BlockIndicator>();
				return go;
			});
			world.m_earthHaloPrefab = Prefab("EarthHalo", () =>
			{
				GameObject go = new GameObject("EarthHalo");
				go.AddComponent<Animator>();
				go.AddComponent<MeshRenderer>();
				return go;
			});
			world.HUDVFXCanvasPrefab = Prefab("HUDVFXCanvas", () =>
			{
				GameObject go = new GameObject("HUDVFXCanvas", typeof(RectTransform));
				go.AddComponent<Canvas>();
				go.AddComponent<HudVFXCanvas>();
				foreach (string child in new[] { "TemperatureGetVFXManager", "DisasterDamageVFXManager", "DisasterPointVFXManager", "DarkForcePointVFXManager", "DisasterHintVFXManager" })
				{
					new GameObject(child, typeof(RectTransform)).transform.SetParent(go.transform, false);
				}
				return go;
			});
			world.TemperatureGetVFXPrefab = Prefab("TemperatureGetVFX", () => new GameObject("TemperatureGetVFX", typeof(RectTransform)));
			// IconCount entries each, one per icon kind, the same length as AbilityManager's
			// sprite lists.
			world.color_icon_learned = Enumerable.Repeat(Color.red, IconCount).ToList();
			world.color_icon_unlearned_hasMoney = Enumerable.Repeat(Color.yellow, IconCount).ToList();
			world.color_icon_flash = Enumerable.Repeat(Color.white, IconCount).ToList();
			// The link lines of the import/export abilities: Resources "Mesh/Bidirection/mesh_<Affect_Link>".
			foreach (string link in ImportExport(scene).Select(a => int.Parse(a["Affect_Link"]).ToString("00")).Distinct())
			{
				// A line asset that already exists is kept and not replaced.
				if (Resources.Load<GameObject>("Mesh/Bidirection/mesh_" + link) == null)
				{
					GameObject line = new GameObject("mesh_" + link);
					line.AddComponent<MeshRenderer>();
					Resources.Register("Mesh/Bidirection/mesh_" + link, line);
				}
			}
		}

		static void BuildDisasterManager(DisasterManager disasters)
		{
			disasters.DisasterDamageVFXPrefab = Prefab("DisasterDamageVFX", () =>
			{
				GameObject go = new GameObject("DisasterDamageVFX", typeof(RectTransform));
				go.AddComponent<Text>();
				return go;
			});
			disasters.HintVFXPrefab = Prefab("DisasterHintVFX", () => new GameObject("DisasterHintVFX", typeof(RectTransform)));
			disasters.DarkForcePointVFXPrefab = Prefab("DarkForcePointVFX", () => new GameObject("DarkForcePointVFX", typeof(RectTransform)));
			disasters.DisasterPointVFXPrefab = Prefab("DisasterPointVFX", () => new GameObject("DisasterPointVFX", typeof(RectTransform)));
			// One background per EDisasterType value, with the hint icon named after the value's
			// name. A missing sprite leaves hintIcon null.
			disasters.disasterVFXBgPrefabList = Enum.GetValues(typeof(EDisasterType)).Cast<EDisasterType>()
				.Select(t => new SDisasterVFXBg { type = t, highlightColor = Color.red, hintIcon = Resources.Load<Sprite>("DisasterHint_" + t) }).ToList();
		}

		static void BuildCharacterManager(CharacterManager characters, GameScene scene)
		{
			// LeoPhaseTemperatures needs at least three entries, one per phase.
			characters.LeoPhase1Temp = scene.LeoPhaseTemperatures[0];
			characters.LeoPhase2Temp = scene.LeoPhaseTemperatures[1];
			characters.LeoPhase3Temp = scene.LeoPhaseTemperatures[2];
			characters.LeoPrefab = Prefab("Leo", () =>
			{
				GameObject go = new GameObject("Leo");
				go.AddComponent<CharacterLeo>();
				return go;
			}).GetComponent<CharacterLeo>();
			characters.PlayerPrefab = Prefab("Player", () =>
			{
				GameObject go = new GameObject("Player");
				go.AddComponent<CharacterPlayer>();
				return go;
			}).GetComponent<CharacterPlayer>();
		}

		/// <summary>
		/// The Earth model as WorldManager._InitModelData parses it: "Regions/MapRR" per region (RR its id), under it per block
		/// "MapRR_land_B" (block id R0BB; a collider and a mesh on layer MapRegion), per city "MapRR_CC_source" (city id RCC) and
		/// its fog "MapRR_cityCC_fog", the region's "MapRR_linkpoint", "MapRR_moneypoint" and "MapRR_outline"; harbors
		/// "Harbor_<id>" and the hurricane track start "StartPoint_1" beside them.
		/// </summary>
		static GameObject BuildEarth(GameScene scene)
		{
			// The Earth is keyed by InfoPath, so each scenario and difficulty gets its own Earth,
			// made once and reused after that.
			return Prefab("Earth/" + scene.InfoPath, () =>
			{
				GameObject earth = new GameObject("Earth");
				earth.AddComponent<SphereCollider>().radius = EarthRadius;
				GameObject sea = Child(earth, "Sea", Vector3.zero);
				// Its collider: a dragged disaster's track follows the points of the sea under the finger.
				sea.AddComponent<SphereCollider>().radius = EarthRadius;
				Child(sea, "Ocean", Vector3.zero).AddComponent<MeshRenderer>();
				GameObject regions = Child(earth, "Regions", Vector3.zero);
				List<Dictionary<string, string>> blocks = Table(scene, "block_list_table"), cities = Table(scene, "city_list_table");
				// Blocks are grouped by region in ascending id order, and a region with no blocks
				// gets no MapRR node. The region id indexes RegionPlaces, so only 1..6 work. Any
				// other id throws IndexOutOfRangeException.
				foreach (IGrouping<int, Dictionary<string, string>> region in blocks.GroupBy(b => int.Parse(b["Belong_Region"])).OrderBy(g => g.Key))
				{
					// Two digits: region 3 gives "Map03".
					string map = "Map" + region.Key.ToString("00");
					GameObject node = Child(regions, map, Place(region.Key, 0));
					node.AddComponent<MeshRenderer>();
					// Blocks take slots 1, 2, 3… around the region. Slot 0 is kept for the region
					// node, its link point, money point and outline.
					int n = 0;
					foreach (Dictionary<string, string> row in region)
					{
						int blockId = int.Parse(row["ID"]);
						Vector3 at = Place(region.Key, ++n);
						// Only the block id's last three digits go into the name: block 3012
						// becomes "Map03_land_12".
						GameObject block = Child(node, map + "_land_" + (blockId % 1000), at);
						block.layer = LayerMask.NameToLayer("MapRegion");
						// Its material's number (the name's last two digits) indexes LandscapeManager's block material lists.
						block.AddComponent<MeshRenderer>().material = Resources.Load<Material>("m_block_01");
						block.AddComponent<MeshFilter>();
						block.AddComponent<BoxCollider>().size = Vector3.one * 4f;
						// Cities are matched by exact text, so a Belong_Block of "012" does not
						// match a block whose ID is "12".
						foreach (Dictionary<string, string> city in cities.Where(c => c["Belong_Block"] == row["ID"]))
						{
							// City 305 gives "05", so "Map03_05_source" and "Map03_city05_fog".
							// Both sit on their block's point.
							string cityNumber = (int.Parse(city["ID"]) % 100).ToString("00");
							Child(node, map + "_" + cityNumber + "_source", at).AddComponent<MeshRenderer>();
							Child(node, map + "_city" + cityNumber + "_fog", at).AddComponent<MeshRenderer>();
						}
					}
					Child(node, map + "_linkpoint", Place(region.Key, 0));
					Child(node, map + "_moneypoint", Place(region.Key, 0));
					Child(node, map + "_outline", Place(region.Key, 0)).AddComponent<MeshRenderer>();
				}
				// Harbor id / 100 is its region (harbor 305 is in region 3). All of a region's
				// harbors share slot 9 there.
				foreach (int harbor in Harbors(scene))
				{
					Child(earth, "Harbor_" + harbor, Place(harbor / 100, 9));
				}
				// The hurricane start is always in region 1, at slot 8.
				Child(earth, "StartPoint_1", Place(1, 8));
				return earth;
			});
		}

		static IEnumerable<Dictionary<string, string>> ImportExport(GameScene scene)
		{
			// Skill_Type is compared as text against the enum's number.
			return Table(scene, "ability_collection_table").Where(a => a["Skill_Type"] == ((int)SkillType.IMPORT_EXPORT).ToString());
		}

		/// <summary>The harbor ids the scenario's import/export abilities use: region * 100 + Affect_Link, at both ends.</summary>
		static IEnumerable<int> Harbors(GameScene scene)
		{
			// With Belong_Region 2, Import_Region 5 and Affect_Link 3 this gives harbors 203 and
			// 503. Duplicates are dropped and the ids are sorted.
			return ImportExport(scene).SelectMany(a => new[] { a["Belong_Region"], a["Import_Region"] }.Select(r => int.Parse(r) * 100 + int.Parse(a["Affect_Link"])))
				.Distinct().OrderBy(h => h);
		}

		/// <summary>A point on the globe near the region's place, the n-th around it.</summary>
		static Vector3 Place(int regionId, int n)
		{
			// Slots fan out in columns of three: n % 3 adds 4° of latitude and n / 3 adds 5° of
			// longitude. For region 1 (35, 100), n = 4 gives (39, 105) and n = 9 gives (35, 115).
			Vector2 place = RegionPlaces[regionId] + new Vector2(4f * (n % 3), 5f * (n / 3));
			float lat = place.x * Mathf.Deg2Rad, lon = place.y * Mathf.Deg2Rad;
			// Latitude and longitude to a point with y up: lat 0, lon 0 gives (R, 0, 0) and lat 90
			// gives (0, R, 0).
			return new Vector3(Mathf.Cos(lat) * Mathf.Cos(lon), Mathf.Sin(lat), Mathf.Cos(lat) * Mathf.Sin(lon)) * EarthRadius;
		}

		static GameObject Child(GameObject parent, string name, Vector3 position)
		{
			GameObject go = new GameObject(name);
			go.transform.SetParent(parent.transform, false);
			// A world-space position, set after parenting, so it does not depend on where the
			// parent sits.
			go.transform.position = position;
			return go;
		}

		/// <summary>The rows of a table of the scenario (found through its .INFO for the current difficulty; none if it lists no such table), as column → value.</summary>
		static List<Dictionary<string, string>> Table(GameScene scene, string name)
		{
			// The .INFO's first line is skipped. A line matches when the file name of its first
			// ';' field is the table name, e.g. "Data/block_list_table;csv".
			string line = Singleton<ConfigLoader>.Instance.LoadConfig(scene.InfoPath).Split('\n').Skip(1)
				.Select(l => l.Trim()).FirstOrDefault(l => Path.GetFileName(l.Split(';')[0]) == name);
			if (line == null)
			{
				return new List<Dictionary<string, string>>();
			}
			// Each ';' becomes '.', so that example line loads "Data/block_list_table.csv".
			string text = Singleton<ConfigLoader>.Instance.LoadConfig(line.Replace(';', '.'));
			CsvReaderAdapter csv = new CsvReaderAdapter(text, false);
			// Trim drops a trailing '\r'. A repeated column name makes ToDictionary throw
			// ArgumentException.
			string[] headers = text.Split('\n')[0].Trim().Split(',');
			return Enumerable.Range(0, csv.BodyLineCount).Select(row => headers.ToDictionary(h => h, h => csv.GetString(h, row))).ToList();
		}

		// ---- pooled objects ----

		static GameObject BuildObjectPool()
		{
			GameObject go = new GameObject("SimpleObjectPool");
			SimpleObjectPool pool = go.AddComponent<SimpleObjectPool>();
			// Each pool type gets a prefab at "Scene/Pool/<type>", named after the type and with a
			// RectTransform. build adds that type's components.
			Action<EPoolObjectType, Action<GameObject>> pooled = (type, build) => pool.prefabList.Add(new SimpleObjectPool.SPoolPrefab
			{
				type = type,
				prefab = Prefab("Pool/" + type, () =>
				{
					GameObject prefab = new GameObject(type.ToString(), typeof(RectTransform));
					build(prefab);
					return prefab;
				}),
			});
			// Coins on the globe: tapped (collider) or collected with their region.
			foreach (EPoolObjectType coin in new[] { EPoolObjectType.COIN, EPoolObjectType.COMBO_COIN })
			{
				pooled(coin, p =>
				{
					p.AddComponent<BoxCollider>();
					p.AddComponent<Animator>();
					p.AddComponent<CurrencyCoin>();
				});
			}
			foreach (EPoolObjectType flight in new[] { EPoolObjectType.COIN_COLLECT_NORMAL, EPoolObjectType.COIN_COLLECT_COMBO, EPoolObjectType.COIN_COLLECT_RED,
				EPoolObjectType.DISASTER_BG, EPoolObjectType.DISASTER_POINT, EPoolObjectType.DARKFORCE_POINT_NEW, EPoolObjectType.DARKFORCE_POINT_SCENARIO_2_NEW })
			{
				// These pool entries are bare objects with only a RectTransform.
				pooled(flight, p => { });
			}
			pooled(EPoolObjectType.DARKFORCE_POINT_SCENARIO_2_HUD_NEW, p => p.AddComponent<DarkForcePoint_PhaseChange>());
			pooled(EPoolObjectType.CO2_BUBBLE, p => p.AddComponent<SourceCO2VFX>());
			pooled(EPoolObjectType.MONEY_PACK_RING_VFX, p =>
			{
				VFXMoneyPack_Ring ring = p.AddComponent<VFXMoneyPack_Ring>();
				ring.icon.AddComponent<MeshRenderer>();
				ring.ring.AddComponent<MeshRenderer>();
			});
			pooled(EPoolObjectType.VFX_CITY_DESTROY, p => p.AddComponent<VFXCityDestroy>());
			pooled(EPoolObjectType.DISASTER_HIT, p => p.AddComponent<DisasterHitVFX>());
			foreach (EPoolObjectType spread in new[] { EPoolObjectType.DISASTER_SPREAD_WILDFIRE, EPoolObjectType.DISASTER_SPREAD_FLOOD, EPoolObjectType.DISASTER_SPREAD_PESTILENCE,
				EPoolObjectType.DISASTER_SPREAD_SANDSTORM })
			{
				pooled(spread, p => p.AddComponent<VFXDisasterSpread>());
			}
			// The disasters: DISASTER_<type> carries the DisasterBase class of that EDisasterType (HOTAIR: the hot cyclone).
			Dictionary<EPoolObjectType, Type> disasters = new Dictionary<EPoolObjectType, Type>
			{
				[EPoolObjectType.DISASTER_HURRICANE] = typeof(DisasterHurricane),
				[EPoolObjectType.DISASTER_TSUNAMI] = typeof(DisasterTsunami),
				[EPoolObjectType.DISASTER_FAMINE] = typeof(DisasterFamine),
				[EPoolObjectType.DISASTER_RIOT] = typeof(DisasterRiot),
				[EPoolObjectType.DISASTER_EXTREMEHOT] = typeof(DisasterExtremeHot),
				[EPoolObjectType.DISASTER_HOTAIR] = typeof(DisasterHotCyclone),
				[EPoolObjectType.DISASTER_WAR] = typeof(DisasterWar),
				[EPoolObjectType.DISASTER_FLOOD] = typeof(DisasterFlood),
				[EPoolObjectType.DISASTER_WILDFIRE] = typeof(DisasterWildFire),
				[EPoolObjectType.DISASTER_SANDSTORM] = typeof(DisasterSandstorm),
				[EPoolObjectType.DISASTER_PESTILENCE] = typeof(DisasterPestilence),
				[EPoolObjectType.DISASTER_DROUGHT] = typeof(DisasterDrought),
				[EPoolObjectType.DISASTER_DEBRISFLOW] = typeof(DisasterDebrisFlow),
				[EPoolObjectType.DISASTER_ICEMELT] = typeof(DisasterIcemelt),
			};
			// foreach gives every iteration its own variable, so each deferred build adds its own
			// disaster class.
			foreach (KeyValuePair<EPoolObjectType, Type> disaster in disasters)
			{
				pooled(disaster.Key, p => p.AddComponent(disaster.Value));
			}
			return go;
		}

		// ---- cameras and UI ----

		static CameraControl BuildCameras()
		{
			GameObject cameraObject = new GameObject("CameraObject");
			GameObject container = Child(cameraObject, "CameraContainer", Vector3.zero);
			Camera earthCamera = Child(container, "EarthCamera", Vector3.zero).AddComponent<Camera>();
			// The tag lets Camera.main find the Earth camera.
			earthCamera.tag = "MainCamera";
			// Lets the EventSystem send pointer events to colliders such as the blocks and coins.
			earthCamera.gameObject.AddComponent<PhysicsRaycaster>();
			Camera skyCamera = Child(container, "SkyCamera", Vector3.zero).AddComponent<Camera>();
			CameraControl control = cameraObject.AddComponent<CameraControl>();
			control.cameraContainer = container;
			control.targetCamera = earthCamera;
			control.skyCamera = skyCamera;
			control.AudioListenerObj = Child(container, "AudioListener", Vector3.zero);
			return control;
		}

		static void BuildUI(GameScene scene, CameraControl cameras)
		{
			GameObject ui = new GameObject("UI", typeof(RectTransform));
			ui.AddComponent<Canvas>();
			// Its UICamera placeholder is the object "UI/UICamera" the code finds by name and path.
			UIManager manager = ui.AddComponent<UIManager>();
			cameras.uiCamera = manager.UICamera;
			// Each base panel, or its replacement from Classes, and then the scene's own panels.
			// The path follows the class name, so a replacement gets its own prefab.
			AddPanels(manager, InGamePanels.Select(p => (p.Item1, scene.Of(p.Item2))).Concat(scene.Panels).ToArray());
			GameObject news = new GameObject("NewsList", typeof(RectTransform));
			news.transform.SetParent(ui.transform, false);
			news.AddComponent<NewsList>().itemPrefab = Prefab("NewsListItem", () =>
			{
				GameObject go = new GameObject("NewsListItem", typeof(RectTransform));
				PanelPrefabs.C(go.AddComponent<NewsListItem>().icons.transform, "COP/conferrence:Animator", "COP/conferrence/progress:Image",
					"{RR,GA,shelter}/IconContainer:Animator", "{RR,GA,shelter}/IconContainer/Icon/{progress,Progress}:Image", "leo");
				return go;
			}).GetComponent<NewsListItem>();
			GameObject events = new GameObject("EventSystem");
			events.AddComponent<EventSystem>();
			// The same event system the title scene builds: an EventSystem driven by
			// CWTouchInputModule.
			events.AddComponent<CWTouchInputModule>();
		}

		// ---- prefabs ----

		/// <summary>The prefab registered at "Scene/<name>" (made and registered on first use).</summary>
		static GameObject Prefab(string name, Func<GameObject> make)
		{
			return Registered("Scene/" + name, make);
		}

		/// <summary>The asset registered at that Resources path (made and registered on first use).</summary>
		static GameObject Registered(string path, Func<GameObject> make)
		{
			// An asset already registered at the path is used as it is, and make is not called.
			GameObject prefab = Resources.Load<GameObject>(path);
			if (prefab == null)
			{
				EngineLoop.Deferred(() =>
				{
					prefab = make();
					Resources.Register(path, prefab);
				});
			}
			return prefab;
		}

		/// <summary>The hint layouts Panel_TutorialHint shows (Panel_TutorialHint_layout<n>, n = TutorialLayoutType), each telling its text.</summary>
		static void HintLayouts(Dictionary<TutorialLayoutType, string> hints)
		{
			foreach (KeyValuePair<TutorialLayoutType, string> hint in hints)
			{
				// The layout's number is the enum's integer value: a key whose value is 2 gives
				// "Panel_TutorialHint_layout2".
				string name = "Panel_TutorialHint_layout" + (int)hint.Key;
				Registered("UI/TutorialHint/" + name, () =>
				{
					GameObject go = new GameObject(name, typeof(RectTransform));
					PanelPrefabs.C(go.transform, "Text:Text").GetComponent<Text>().text = hint.Value;
					return go;
				});
			}
		}

		/// <summary>
		/// Loads count sprites named name + 0 through name + (count − 1).
		/// </summary>
		static List<Sprite> Sprites(string name, int count)
		{
			return Enumerable.Range(0, count).Select(i => Resources.Load<Sprite>(name + i)).ToList();
		}
	}
}
