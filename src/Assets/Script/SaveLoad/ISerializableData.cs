/*
 * Serialize builds a string-keyed Dictionary of values, and Deserialize reads them back from a
 * CWDictionary with the same key and value types; both calls receive a SerializationContext.
 */
using System.Collections.Generic;
using Assets.Script.Utilities;

namespace Assets.Script.SaveLoad
{
    /// <summary>
    /// 遊戲中所有需存檔的類別皆必須實作此介面
    /// </summary>
    public interface ISerializableData
    {
        Dictionary<string, object> Serialize(SerializationContext context);
        void Deserialize(SerializationContext context, CWDictionary<string, object> data);
    }
}
