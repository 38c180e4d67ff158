/*
 * Writes and restores the game's state as two encrypted JSON files in Unity's persistent data
 * folder. The scenario file holds scenario, sound, global setting, notification and skill-map
 * state. The game file holds world, time, disaster, character, UI and other play state. Saving
 * asks each singleton manager for a dictionary, files each one under a numeric key from the
 * SaveLoadItem enum, wraps the result with a version/date context, then JSON-serializes, encrypts
 * and writes it. Loading reverses those steps and hands each manager its own section. The game
 * branch reads ScenarioManager's current scenario type on both save and load, so scenario data
 * needs to be in place before the game file is loaded.
 */
using System;
using System.Collections.Generic;
using System.IO;

using UnityEngine;
using Assets.Script.Utilities;
using Assets.Script.UI;
using Assets.Script.Manager;
using Assets.Script.Manager.General;
using Assets.Script.Plugin.Utilities;
using Assets.Script.Notifications;

namespace Assets.Script.SaveLoad
{
    /// <summary>
    /// Singleton entry point that keeps no save data of its own between calls apart from the
    /// IsGameStartOnce flag, so every Save and Load builds its data afresh from the managers.
    /// </summary>
    public class SaveLoadManager : Singleton<SaveLoadManager>
    {
        /// <summary>
        /// Game-state file name, which SaveFilePath joins onto Application.persistentDataPath.
        /// </summary>
        public const string SAVE_FILE_NAME = "game.save";
        /// <summary>
        /// Scenario file name, kept separate so scenario data can be saved, loaded or deleted on
        /// its own.
        /// </summary>
        public const string SAVE_FILE_SCENARIO = "scenario.save";

        /// <summary>
        /// Top-level key of the block holding Version and Date; Load treats a file without a
        /// readable one as unusable.
        /// </summary>
        public const string CONTEXT_KEY = "Context";
        /// <summary>
        /// Top-level key of the dictionary of per-manager sections; renaming it leaves existing
        /// files with no game data that Load can find.
        /// </summary>
        public const string GAMEDATE_KEY = "GameData";

        /// <summary>
        /// Each member's integer value, turned into a string by T, is the key of one manager's
        /// section; for example, TIMEMANAGER is 6 and is stored under "6". Inserting or reordering
        /// members shifts these numbers, and older files would then hand sections to the wrong
        /// managers, so new members belong at the end.
        /// </summary>
        private enum SaveLoadItem
        {
            SCENARIOMANAGER = 0,
            SOUNDMANAGER,
            WORLDMANAGER,
            ABILITYMANAGER,
            DARKFORCEMANAGER,
            DARKFORCEPOINTVFXMANAGER,
            TIMEMANAGER,
            DISASTERMANAGER,
            SEQUENCEMANAGER,
            RUSHSTAGEVOTE,
            GAMESETTINGS,
            CHARACTERMANAGER,
            AIMANAGER,
            DISASTERSEQUENCEMANAGER,
            INTERNALSOUNDMANAGER,
            UIMANAGER,
            GLOBALSETTING,
            NEWSMANAGER,
            LOCALNOTIFICATIONMANAGER,
            DISASTERPOWERSELECT,
            LogicResManager,
            ObjectiveManager,
            TravelManager,
            InventoryManager,
            ExploreManager,

        }

        public bool IsGameStartOnce = false ;

        /// <summary>
        /// Full path of the game file, recomputed on each access.
        /// </summary>
        public static string SaveFilePath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, SAVE_FILE_NAME);
            }
        }

        public static string ScenarioFilePath
        {
            get
            {
                return Path.Combine(Application.persistentDataPath, SAVE_FILE_SCENARIO);
            }
        }


        /// <summary>
        /// Only checks that the file is present, not that it decrypts or parses.
        /// </summary>
        public bool IsSaveExist(bool isScenarioData)
        {
            bool result = false;

            if (isScenarioData)
            {
                result = File.Exists(ScenarioFilePath);
            }
            else
            {
                result = File.Exists(SaveFilePath);
            }

            return result;
        }

        /// <summary>
        /// Same steps as Save(bool): writes the managers' current in-memory state as a fresh file,
        /// overwriting any existing one, with context version 0 and the current local time.
        /// </summary>
        public void New(bool isScenarioData = false)
        {
            Dictionary<string, object> filedata = new Dictionary<string, object>();

            SerializationContext context = new SerializationContext();
            context.version = 0;
            context.date = DateTime.Now;

            this.SetContext(filedata, context);

            Dictionary<string, object> gamedata = this.Serialize(context, isScenarioData);

            this.SetGameData(filedata, gamedata);

            this.SaveFile(filedata, isScenarioData);
        }

        /// <summary>
        /// Removes the chosen file if it exists; a missing file is not an error.
        /// </summary>
        public void Delete( bool isScenarioData = false )
        {
            if ( isScenarioData )
            {
                if ( IsSaveExist( isScenarioData ) )
                {
                    File.Delete( ScenarioFilePath );
                }
            }
            else if ( false == isScenarioData )
            {
                if ( IsSaveExist( isScenarioData ) )
                {
                    File.Delete( SaveFilePath );
                }
            }
        }

        /// <summary>
        /// Reads, decrypts and parses the chosen file, then pushes each section into its manager;
        /// does nothing if the file is absent.
        /// </summary>
        public void Load( bool isScenarioData = false )
        {
            if ( IsSaveExist( isScenarioData ) == false )
                return;

            Dictionary<string, object> filedata = LoadFile( isScenarioData );

            SerializationContext context = GetContext( filedata );

            // A file with no parseable context (missing key, wrong shape, or bad Version or Date)
            // is replaced through New, which saves the current in-memory state over it instead of
            // loading anything.
            if ( context == null )
            {
                New( isScenarioData );
                return;
            }

            Dictionary<string, object> gamedata = GetGameData( filedata );

            // A valid context with no GameData object leaves every manager untouched.
            if ( gamedata != null )
            {
                // Wraps the parsed dictionary in CWDictionary, the type that Deserialize and each
                // manager's Deserialize take.
                CWDictionary<string, object> dic = new CWDictionary<string, object>( gamedata );

                this.Deserialize( context, dic , isScenarioData );
            }
        }

        /// <summary>
        /// Writes the scenario file first, then the game file, and each one is a full rewrite.
        /// </summary>
        public void Save()
        {
            Save( true );
            Save( false );
        }

        public void Save(bool isScenarioData)
        {
            // filedata ends up as { Context: { Version, Date }, GameData: { "<enum number>":
            // manager section, ... } }.
            Dictionary<string, object> filedata = new Dictionary<string, object>();

            SerializationContext context = new SerializationContext();
            // Version is 0 on every write; this class passes it through to the managers without
            // checking it.
            context.version = 0;
            context.date = DateTime.Now;

            this.SetContext(filedata, context);

            Dictionary<string, object> gamedata = this.Serialize(context, isScenarioData);

            this.SetGameData(filedata, gamedata);

            this.SaveFile(filedata, isScenarioData);
        }

        /// <summary>
        /// Rebuilds the context from the Context block, returning null when the block or its
        /// Version is missing, or when Version or Date fails to parse.
        /// </summary>
        private SerializationContext GetContext(Dictionary<string, object> filedata)
        {
            if (filedata == null || filedata.ContainsKey(CONTEXT_KEY) == false)
                return null;

            Dictionary<string, object> cxt = filedata[CONTEXT_KEY] as Dictionary<string, object>;

            if (cxt == null || cxt.ContainsKey("Version") == false)
                return null;

            int version = 0;
            DateTime date;

            // Going through ToString lets Version parse whatever numeric type the JSON reader
            // produced; Date was written as DateTime.ToString text by SetContext and is read back
            // with DateTime.TryParse.
            if (int.TryParse(cxt["Version"].ToString(), out version) == false ||
                DateTime.TryParse(cxt["Date"].ToString(), out date) == false)
            {
                return null;
            }

            return new SerializationContext() { version = version, date = date };
        }

        /// <summary>
        /// Returns null if the file data is null, GameData is missing, or GameData is not a JSON
        /// object.
        /// </summary>
        private Dictionary<string, object> GetGameData(Dictionary<string, object> filedata)
        {
            if (filedata == null)
                return null;

            Dictionary<string, object> gamedata = null;

            if (filedata.ContainsKey(GAMEDATE_KEY))
            {
                gamedata = filedata[GAMEDATE_KEY] as Dictionary<string, object>;
            }

            return gamedata;
        }

        /// <summary>
        /// Stores Version as a number and Date as its ToString text, the forms GetContext parses
        /// back; a null argument makes this a no-op, and the file then lacks a Context block.
        /// </summary>
        private void SetContext(Dictionary<string, object> filedata, SerializationContext context)
        {
            if (filedata == null || context == null)
                return;

            Dictionary<string, object> cxt = new Dictionary<string, object>();

            cxt["Version"] = context.version;
            cxt["Date"] = context.date.ToString();

            filedata[CONTEXT_KEY] = cxt;
        }

        /// <summary>
        /// A null gamedata leaves GameData absent, which Load then treats as nothing to restore.
        /// </summary>
        private void SetGameData(Dictionary<string, object> filedata, Dictionary<string, object> gamedata)
        {
            if (filedata == null || gamedata == null)
                return;

            filedata[GAMEDATE_KEY] = gamedata;
        }

        /// <summary>
        /// Gives an item's section key as the enum's integer written in decimal; for example,
        /// LOCALNOTIFICATIONMANAGER gives "18".
        /// </summary>
        private string T( SaveLoadItem item )
        {
            return ((int)item).ToString();
        }

        /// <summary>
        /// Collects one section per manager for the chosen file. Dictionary.Add throws on a
        /// repeated key, so each item may appear only once per branch. The DISASTERPOWERSELECT key
        /// holds SkillMapManager's data.
        /// </summary>
        private Dictionary<string, object> Serialize(SerializationContext context, bool isScenarioData)
        {
            Dictionary<string, object> result = new Dictionary<string, object>();
            Dictionary<string, object> temp = null;

            if ( isScenarioData )
            {
                temp = ScenarioManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.SCENARIOMANAGER), temp);

                 
                temp = SoundManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.SOUNDMANAGER), temp);

                temp = GlobalSettings.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.GLOBALSETTING), temp);


                temp = LocalNotificationManager.Instance.Serialize( context ) ;
                result.Add( T( SaveLoadItem.LOCALNOTIFICATIONMANAGER ) , temp );

                temp = SkillMapManager.Instance.Serialize( context );
                result.Add( T( SaveLoadItem.DISASTERPOWERSELECT ) , temp );
            }
            else
            {
                temp = WorldManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.WORLDMANAGER), temp);

                temp = AbilityManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.ABILITYMANAGER), temp);

                temp = DarkForceManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.DARKFORCEMANAGER), temp);


                temp = DarkForcePointVFXManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.DARKFORCEPOINTVFXMANAGER), temp);

                temp = TimeManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.TIMEMANAGER), temp);

                temp = DisasterManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.DISASTERMANAGER), temp);

                temp = SequenceManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.SEQUENCEMANAGER), temp);

                temp = GameSettings.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.GAMESETTINGS), temp);

                temp = CharacterManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.CHARACTERMANAGER), temp);

                temp = DisasterSequenceManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.DISASTERSEQUENCEMANAGER), temp);

                temp = InternalSoundManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.INTERNALSOUNDMANAGER), temp);

                temp = UIManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.UIMANAGER), temp);

                temp = NewsManager.Instance.Serialize(context);
                result.Add(T(SaveLoadItem.NEWSMANAGER), temp);

                temp = LogicResManager.Instance.Serialize( context );
                result.Add( T( SaveLoadItem.LogicResManager ) , temp );

                // The four extra sections are written only while the current scenario is
                // SCENARIO6. Deserialize makes the same check, so the type at load time must match
                // the one at save time for these sections to be read.
                if ( ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6 )
                {
                    temp = ObjectiveManager.Instance.Serialize( context );
                    result.Add( T( SaveLoadItem.ObjectiveManager ) , temp );

                    temp = TravelManager.Instance.Serialize( context );
                    result.Add( T( SaveLoadItem.TravelManager ) , temp );

                    temp = InventoryManager.Instance.Serialize( context );
                    result.Add( T( SaveLoadItem.InventoryManager ) , temp );

                    temp = ExploreManager.Instance.Serialize( context );
                    result.Add( T( SaveLoadItem.ExploreManager ) , temp );
                }
            }

            return result;
        }

        /// <summary>
        /// Feeds each stored section back to its manager, each wrapped in a new CWDictionary. The
        /// call order here, not the order in the file, decides which manager is restored first. The
        /// game branch starts with TimeManager, ahead of WorldManager, unlike the order Serialize
        /// uses.
        /// </summary>
        private void Deserialize(  SerializationContext context, CWDictionary<string, object> gamedata , bool isScenarioData )
        {
            if ( gamedata == null )
                return;

            try
            {
                CWDictionary<string, object> temp = null;

                if ( isScenarioData )
                {
                    temp = new CWDictionary<string, object>( gamedata[T( SaveLoadItem.SCENARIOMANAGER )] as Dictionary<string, object> );
                    ScenarioManager.Instance.Deserialize( context, temp );


                    //声音
                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.SOUNDMANAGER)] as Dictionary<string, object>);
                    SoundManager.Instance.Deserialize(context, temp);

                    //全局设置
                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.GLOBALSETTING)] as Dictionary<string, object>);
                    GlobalSettings.Instance.Deserialize(context, temp);

                    //本地通知
                    temp = new CWDictionary<string, object>( gamedata[ T( SaveLoadItem.LOCALNOTIFICATIONMANAGER ) ] as Dictionary<string , object> ) ;
                    LocalNotificationManager.Instance.Deserialize( context , temp ) ;

                    temp = new CWDictionary<string, object>( gamedata[T( SaveLoadItem.DISASTERPOWERSELECT )] as Dictionary<string, object> );
                    SkillMapManager.Instance.Deserialize( context, temp );
                }

                else
                {
                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.TIMEMANAGER)] as Dictionary<string, object>);
                    TimeManager.Instance.Deserialize(context, temp);

                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.WORLDMANAGER)] as Dictionary<string, object>);
                    WorldManager.Instance.Deserialize(context, temp);

                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.ABILITYMANAGER)] as Dictionary<string, object>);
                    AbilityManager.Instance.Deserialize(context, temp);

                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.DARKFORCEMANAGER)] as Dictionary<string, object>);
                    DarkForceManager.Instance.Deserialize(context, temp);

                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.DARKFORCEPOINTVFXMANAGER)] as Dictionary<string, object>);
                    DarkForcePointVFXManager.Instance.Deserialize(context, temp);

                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.DISASTERMANAGER)] as Dictionary<string, object>);
                    DisasterManager.Instance.Deserialize(context, temp);

                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.SEQUENCEMANAGER)] as Dictionary<string, object>);
                    SequenceManager.Instance.Deserialize(context, temp);

                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.GAMESETTINGS)] as Dictionary<string, object>);
                    GameSettings.Instance.Deserialize(context, temp);

                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.CHARACTERMANAGER)] as Dictionary<string, object>);
                    CharacterManager.Instance.Deserialize(context, temp);


                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.DISASTERSEQUENCEMANAGER)] as Dictionary<string, object>);
                    DisasterSequenceManager.Instance.Deserialize(context, temp);


                    // WorldManager's section is read a second time to reach its nested
                    // temperatureGetVFXManager entry. That entry is restored on WorldManager's
                    // instance only after DisasterSequenceManager and every manager before it.
                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.WORLDMANAGER)] as Dictionary<string, object>);
                    CWDictionary<string, object> tempInside = new CWDictionary<string, object>(temp["temperatureGetVFXManager"] as Dictionary<string, object>);
                    WorldManager.Instance.temperatureGetVFXManager.Deserialize(context, tempInside);


                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.INTERNALSOUNDMANAGER)] as Dictionary<string, object>);
                    InternalSoundManager.Instance.Deserialize(context, temp);


                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.UIMANAGER)] as Dictionary<string, object>);
                    UIManager.Instance.Deserialize(context, temp);

                    temp = new CWDictionary<string, object>(gamedata[T(SaveLoadItem.NEWSMANAGER)] as Dictionary<string, object>);
                    NewsManager.Instance.Deserialize(context, temp);

                    temp = new CWDictionary<string , object>( gamedata[ T( SaveLoadItem.LogicResManager ) ] as Dictionary<string , object> );
                    LogicResManager.Instance.Deserialize( context , temp );

                    // Reads ScenarioManager's type as it stands now; within this class only a load
                    // of the scenario file changes it.
                    if ( ScenarioManager.Instance.CurrentScenarioType == EScenarioType.SCENARIO6 )
                    {
                        temp = new CWDictionary<string , object>( gamedata[ T( SaveLoadItem.ObjectiveManager ) ] as Dictionary<string , object> );
                        ObjectiveManager.Instance.Deserialize( context , temp );

                        temp = new CWDictionary<string , object>( gamedata[ T( SaveLoadItem.TravelManager ) ] as Dictionary<string , object> );
                        TravelManager.Instance.Deserialize( context , temp );

                        temp = new CWDictionary<string , object>( gamedata[ T( SaveLoadItem.InventoryManager ) ] as Dictionary<string , object> );
                        InventoryManager.Instance.Deserialize( context , temp );

                        temp = new CWDictionary<string , object>( gamedata[ T( SaveLoadItem.ExploreManager ) ] as Dictionary<string , object> );
                        ExploreManager.Instance.Deserialize( context , temp );
                    }
                }
            }
            catch (Exception ex)
            {
                // Any exception ends restoring at the failing section. Managers already handled
                // keep their loaded data, later ones keep their previous state, and only the
                // message is logged.
                Debug.LogError(ex.Message);
                return;
            }
        }

        /// <summary>
        /// Serializes to JSON, encrypts the text with Tea under a fixed key, and writes it to the
        /// chosen path; FileMode.Create replaces any existing content.
        /// </summary>
        private void SaveFile(Dictionary<string, object> filedata , bool isScenarioData )
        {
            string str = Json.Serialize(filedata);
            str = Tea.Encrypt(str, "YOUR_SAVE_ENCRYPTION_KEY");
            string _savedFilesPath = string.Empty;
            if ( isScenarioData )
            {
                _savedFilesPath = ScenarioFilePath;
            }
            else
            {
                _savedFilesPath = SaveFilePath;
            }
            // Disposing the writer flushes the text before the stream closes.
            using (FileStream stream = File.Open(_savedFilesPath, FileMode.Create, FileAccess.Write))
            {
                using (StreamWriter writer = new StreamWriter(stream))
                {
                    writer.Write(str);
                }
            }
        }

        /// <summary>
        /// Reverses SaveFile: reads all the text, decrypts it with the same key, logs the plaintext
        /// and parses it. Returns null if the JSON top level is not an object. A missing file
        /// throws from File.Open, which Load avoids by checking IsSaveExist first.
        /// </summary>
        private Dictionary<string, object> LoadFile( bool isScenarioData )
        {
            Dictionary<string, object> dic = null;
            string _savedFilesPath = string.Empty;
            if ( isScenarioData )
            {
                _savedFilesPath = ScenarioFilePath;
            }
            else
            {
                _savedFilesPath = SaveFilePath;
            }
            using (FileStream stream = File.Open(_savedFilesPath, FileMode.Open, FileAccess.Read))
            {
                using (StreamReader reader = new StreamReader(stream))
                {
                    string text = reader.ReadToEnd();
                    text = Tea.Decrypt(text, "YOUR_SAVE_ENCRYPTION_KEY");
                    Debug.Log(text);
                    dic = Json.Deserialize(text) as Dictionary<string, object>;
                }
            }
            return dic;
        }

        public void Initialize()
        {

        }
    }
}
