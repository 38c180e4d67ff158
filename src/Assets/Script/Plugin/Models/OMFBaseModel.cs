/*
 * Defines a base for models that turn themselves into strings and store them through FileUtil's
 * player-prefs helpers, plus a static variant whose save, load and serialize steps do nothing.
 * Deserialize parses a JSON string into a dictionary. For each non-null entry it turns the key
 * into a property name with CommonFunc.TitleName, looks up that public property by reflection, and
 * sets it with Convert.ChangeType. A key with no matching property only logs a warning, and a
 * failed conversion logs errors and moves on to the next key.
 */
using System;
using System.Collections.Generic;
using System.Reflection;
using UnityEngine;

using Assets.Script.Plugin.Utilities;

namespace Assets.Script.Plugin.Models
{
    /// <summary>
    /// Dynamic data model base
    /// </summary>
    [Serializable]
    public abstract class OMFBaseModel
    {
        public abstract string Serialize();

        public abstract bool Save();

        public abstract bool Load(bool sync, ResponseCallBack responseFunc);

        public delegate string ResponseCallBack();

        public OMFBaseModel()
        {
        }

        ~OMFBaseModel()
        {
        }

        /// <summary>
        /// Subclasses save through FileUtil.SavePlayerPrefs and load through
        /// FileUtil.LoadPlayerPrefs under a caller-given key, so a subclass must use the same key
        /// for both.
        /// </summary>
        protected bool doRealSave(string Key, string SerializeData)
        {
            return FileUtil.SavePlayerPrefs(Key, SerializeData);
        }

        protected string doRealLoad(string Key)
        {
            return FileUtil.LoadPlayerPrefs(Key);
        }

        public void Deserialize(string JsonString)
        {
            var data = Json.Deserialize(JsonString) as Dictionary<string, object>;
            // If the parsed result is not a dictionary or has no entries, no property is changed.
            if (data != null && data.Count > 0)
            {
                Deserialize(data);
            }
        }

        public virtual void Deserialize(Dictionary<string, object> data)
        {
            foreach (var kv in data)
            {
                // Null values are skipped, so a JSON null never clears a property's current value.
                if (kv.Value == null)
                {
                    continue;
                }
                var propName = CommonFunc.TitleName(kv.Key);
                var prop = GetType().GetProperty(propName);

                if (prop == null)
                {
                    Debug.LogWarning(string.Format("Could not find property[{0}] in class[{1}]", propName, GetType().Name));
                    continue;
                }

                try
                {
                    var propType = prop.PropertyType;
                    // Convert.ChangeType needs a value that implements IConvertible. For example,
                    // a numeric value converts to an int property, while a nested object or list
                    // throws and is caught below.
                    var val = Convert.ChangeType(kv.Value, propType);
                    prop.SetValue(this, val, null);
                }
                catch (Exception e)
                {
                    Debug.LogError(string.Empty + e.ToString());
                    Debug.LogError("Model Deserialize error: [" + propName + "]: Value:" + kv.Value.ToString() + "Type:" + prop.PropertyType.ToString());
                }
            }
        }
    }

    public abstract class OMFBaseStaticModel : OMFBaseModel
    {
        public OMFBaseStaticModel()
        {
        }

        public OMFBaseStaticModel(string jsonString)
        {
        }

        #region 本地程序控制变量

        public int Id { get; set; }

        #endregion


        /// <summary>
        /// Load, Serialize and Save are sealed here: Load and Save return true, Serialize returns
        /// an empty string, and subclasses cannot override any of them.
        /// </summary>
        public sealed override bool Load(bool sync, ResponseCallBack responseFunc)
        {
            return true;
        }

        public sealed override string Serialize()
        {
            return string.Empty;
        }

        public sealed override bool Save()
        {
            return true;
        }

        public static List<OMFBaseStaticModel> LoadAllData()
        {
            return null;
        }
    }
}
