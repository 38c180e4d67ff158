/*
 * Keeps every loaded static model in memory, grouped first by model type and then by integer id,
 * and answers typed queries over those groups. Filter, Get, Foreach and OrderBy all throw if the
 * requested type was never loaded. Get alone returns null, with a warning, for an unknown id. Data
 * enters the cache either through Load or through GetStaticDataList, which fills a missing type
 * from JSON text obtained through FileUtil.LoadPlayerPrefs and caches the result. The key-based
 * lookups resolve a string key to a type through ModelKeyConfig.Mapper.
 */
using UnityEngine;
namespace Assets.Script.Plugin.StaticSync
{
    using System;
    using System.Collections.Generic;
    using Assets.Script.Config;
    using Assets.Script.Plugin.Models;
    using Assets.Script.Plugin.Utilities;
    using System.Reflection;

    public class StaticDataManager : Singleton<StaticDataManager>
    {

        // Type: static data type
        // Id: static data id
        // Model: static data
        public Dictionary<Type, Dictionary<int, OMFBaseStaticModel>> StaticData = new Dictionary<Type, Dictionary<int, OMFBaseStaticModel>>();

        public StaticDataManager() { }

        public void Init() { }

        /// <summary>
        /// Load replaces any existing group for the type. An empty group is still stored after a
        /// warning, so later queries on that type return nothing rather than throwing.
        /// </summary>
        public void Load(Type t, Dictionary<int, OMFBaseStaticModel> staticDataList)
        {
            if (staticDataList.Count == 0)
            {
                Debug.LogWarning(string.Format("There is no static data for type {0}", t.Name));
            }
            StaticData[t] = staticDataList;
        }

        /// <summary>
        /// The matches come back in the order the dictionary enumerates its values. The foreach
        /// with a typed loop variable casts each model to T, so a stored model that is not a T
        /// throws InvalidCastException.
        /// </summary>
        public List<T> Filter<T>(Predicate<T> condition) where T : OMFBaseStaticModel
        {
            var type = typeof(T);
            if (!StaticData.ContainsKey(type))
            {
                throw new Exception(string.Format("Static Data Manager not contain data of type {0}!!!", type.Name));
            }

            var arr = new List<T>();
            foreach (T current in StaticData[type].Values)
            {
                if (condition.Invoke(current))
                {
                    arr.Add(current);
                }
            }
            return arr;
        }

        /// <summary>
        /// The cast through object throws InvalidCastException if the stored model is not a T. A
        /// missing id is reported only as a warning, so callers must handle a null result.
        /// </summary>
        public T Get<T>(int id) where T : OMFBaseStaticModel
        {
            var type = typeof(T);
            if (!StaticData.ContainsKey(type))
            {
                throw new Exception(string.Format("Static Data Manager not contain data of type {0}!!!", type.Name));
            }

            if (!StaticData[type].ContainsKey(id))
            {
                Debug.LogWarning(string.Format("There is no result of ID: {0} find from data of type: {1}", id.ToString(), type.Name));
                return null;
            }
            OMFBaseStaticModel staticModel = StaticData[type][id];
            T s = (T)(object)staticModel;
            return s;
        }

        /// <summary>
        /// The action is invoked once per model of the type, in dictionary enumeration order.
        /// </summary>
        public void Foreach<T>(Action<T> action) where T : OMFBaseStaticModel
        {
            var type = typeof(T);
            if (!StaticData.ContainsKey(type))
            {
                throw new Exception(string.Format("Static Data Manager not contain data of type {0}!!!", type.Name));
            }

            foreach (OMFBaseStaticModel current in StaticData[type].Values)
            {
                action.Invoke((T)(object)current);
            }
        }

        /// <summary>
        /// OrderBy returns a new list and leaves the cache untouched. List.Sort is not stable, so
        /// models that compare as equal can come back in any order.
        /// </summary>
        public List<T> OrderBy<T>(Comparison<T> compaire) where T : OMFBaseStaticModel
        {
            var type = typeof(T);
            if (!StaticData.ContainsKey(type))
            {
                throw new Exception(string.Format("Static Data Manager not contain data of type {0}!!!", type.Name));
            }

            List<T> resultList = new List<T>();
            foreach (OMFBaseStaticModel current in StaticData[type].Values)
            {
                resultList.Add((T)(object)current);
            }
            resultList.Sort(compaire);
            return resultList;
        }

        public void Clear()
        {
            StaticData.Clear();
        }

        /// <summary>
        /// This method calls a public static SaveAllData(key, records) on the mapped type, and
        /// FlattenHierarchy allows that method to be declared on a base class. It returns false
        /// when the key has no mapped type or when the call throws. If the type is not a subclass
        /// of OMFBaseStaticModel, the method only logs and still returns true.
        /// </summary>
        private bool SaveStaticModel(String key, object records)
        {
            Type type = ModelKeyConfig.Mapper.GetValue(key);
            if (type == null)
            {
                Debug.LogError("STATIC_MODEL_NOT_DEFINED!!");
                return false;
            }

            try
            {
                if (type.IsSubclassOf(typeof(OMFBaseStaticModel)))
                {
                    type.InvokeMember("SaveAllData", BindingFlags.InvokeMethod | BindingFlags.Static | BindingFlags.Public | BindingFlags.FlattenHierarchy, null,
                    null, new object[] { key, records });
                }
                else
                {
                    Debug.Log("error static model class, [" + type.Name + "]  Not Exist!!");
                }
            }
            catch (Exception e)
            {
                Debug.Log(e.Message);
                return false;
            }
            return true;
        }

        /// <summary>
        /// The cache is checked first. On a miss, the JSON text for the key is loaded and
        /// deserialized into models, and the result is cached. If no text is found, null is
        /// returned and nothing is cached, so the next call tries to load again.
        /// </summary>
        public Dictionary<int, OMFBaseStaticModel> GetStaticDataList(String modelkey)
        {
            Dictionary<int, OMFBaseStaticModel> staticModelList = null;
            Type type = ModelKeyConfig.Mapper.GetValue(modelkey);

            if (type == null)
            {
                Debug.LogWarning("Static Model Key:[" + modelkey + "] NOT Exist!!!");
            }

            // already Loaded
            this.StaticData.TryGetValue(type, out staticModelList);
            if (staticModelList == null)
            {
                // load from player prefs
                string strJson = FileUtil.LoadPlayerPrefs(modelkey);
                if (!string.IsNullOrEmpty(strJson))
                {
                    staticModelList = new Dictionary<int, OMFBaseStaticModel>();
                    List<object> dataList = Json.Deserialize(strJson) as List<object>;
                    foreach (var v in dataList)
                    {
                        // create instance
                        var ci = type.GetConstructor(BindingFlags.Instance | BindingFlags.Public, null, Type.EmptyTypes, null);
                        var model = ci.Invoke(null);

                        OMFBaseStaticModel staticModel = (model as OMFBaseStaticModel);
                        if (staticModel!=null)
                        {
                            // Models are keyed by their Id after Deserialize runs, and two entries
                            // with the same Id make Add throw.
                            staticModel.Deserialize(((Dictionary<string, object>)v));
                            // add to data list
                            staticModelList.Add(staticModel.Id, staticModel);
                        }                        
                    }

                    // StaticData.Add is used here, so this line is only reached when the type had
                    // no cached group.
                    this.StaticData.Add(type, staticModelList);
                }
            }

            return staticModelList;
        }

        /// <summary>
        /// The method scans the values and reads each Id through reflection instead of using the
        /// dictionary key, then returns the first match or null. The int Id is widened to long for
        /// the comparison, so 5 matches 5L.
        /// </summary>
        public OMFBaseStaticModel GetStaticDataById(string type, long id)
        {
            Dictionary<int, OMFBaseStaticModel> staticModelList = GetStaticDataList(type);
            OMFBaseStaticModel model = null;
            if (staticModelList == null)
            {
                return model;
            }
            foreach (OMFBaseStaticModel v in staticModelList.Values)
            {
                Type t = v.GetType();
                PropertyInfo idInfo = t.GetProperty("Id");
                if (idInfo != null)
                {
                    int intId = Convert.ToInt32(idInfo.GetValue(v, null));
                    if (intId == id)
                    {
                        model = v;
                        break;
                    }
                }

            }
            return model;
        }

        /// <summary>
        /// object.Equals needs the same boxed type on both sides. An int property holding 3 does
        /// not match a propertyValue of 3L. Models without the named property are skipped, and an
        /// empty list, never null, is returned when nothing matches.
        /// </summary>
        public List<OMFBaseStaticModel> GetStaticDataByProperty(string type, String propertyName, object propertyValue)
        {
            List<OMFBaseStaticModel> resultlist = new List<OMFBaseStaticModel>();
            Dictionary<int, OMFBaseStaticModel> staticModelList = GetStaticDataList(type);
            if (staticModelList == null)
            {
                return resultlist;
            }
            foreach (OMFBaseStaticModel v in staticModelList.Values)
            {
                Type t = v.GetType();
                PropertyInfo idInfo = t.GetProperty(propertyName);
                if (idInfo != null)
                {
                    object value = idInfo.GetValue(v, null);
                    if (object.Equals(value, propertyValue))
                    {
                        resultlist.Add(v);
                    }
                }

            }
            return resultlist;
        }
    }
}
