/*
 * Fills a model by reflection from a dictionary that maps column headers to text.
 * CommonFunc.TitleName turns each key into a property name, and the public property of that name
 * is looked up on the runtime type. The text is then converted to the property's type with a
 * TypeConverter and assigned. An unknown name logs a warning and a failed conversion logs an
 * error; neither stops the loop, so the remaining entries are still applied.
 */
using Assets.Script.Plugin.Utilities;
using System;
using System.Collections.Generic;
using System.ComponentModel;
using System.Reflection;
using UnityEngine;

namespace Assets.Script.Plugin.Models
{
    public class FEBaseStaticModel : OMFBaseStaticModel
    {
        public virtual void DeserializeCSVData(Dictionary<string, string> data)
        {
            foreach (KeyValuePair<string, string> i in data)
            {
                string titleName = CommonFunc.TitleName(i.Key);
                PropertyInfo property = this.GetType().GetProperty(titleName);
                if (property == null)
                {
                    Debug.LogWarning(string.Format("Could not find property[{0}] in class[{1}]", titleName, this.GetType().Name));
                }
                else
                {
                    try
                    {
                        string str = i.Value;
                        System.Type propertyType = property.PropertyType;
                        // Bool columns hold numbers, so only "0" becomes false, and any other
                        // text, such as "1" or "2", becomes true before the converter sees it.
                        if (propertyType == typeof(bool))
                        {
                            str = !str.Equals("0") ? "true" : "false";
                        }
                        TypeConverter converter = TypeDescriptor.GetConverter(propertyType);
                        object value = converter.ConvertFromString(str);
                        property.SetValue(this, value, null);
                    }
                    catch (System.Exception ex)
                    {
                        string str = string.Format("Model[{4}] Deserialize [{2} {0}: {1}], Error: {3}", new object[]
                        {
                            titleName,
                            i.Value.ToString(),
                            property.PropertyType.ToString(),
                            ex.ToString(),
                            this.GetType().Name
                         });
                        Debug.LogError(str);
                    }
                }
            }
        }
    }
}
