/*
 * Holds one snapshot of eight game statistics and converts it to and from a string-keyed
 * dictionary. The keys "0" to "7" follow the field order in both methods. When a previous snapshot
 * is supplied, only the changed values are written. Reading fills any missing key from that
 * previous snapshot.
 */
using UnityEngine;
using System.Collections.Generic;
using Assets.Script.SaveLoad;
using System;
using Assets.Script.Manager;

namespace Assets.Script.UI
{
    /// <summary>
    /// One sample of the eight statistics. Panel_SubInfo2 reads these fields from region and world
    /// histories to plot one curve per field.
    /// </summary>
    public class DataCollection
    {
        public float cityNumbers;
        public float populations;

        public float ccpProgress;
        public float awareness;
        public float research;

        public float tempIncrease;
        public float carbonEmission;

        public float currency;

        public DataCollection() { }

        /// <summary>
        /// Returns all eight values when prevDic holds no "0" key; otherwise returns only the
        /// values that differ from prevDic. For example, if only currency moved from 10 to 12, the
        /// result is just {"7": 12}. Once prevDic has "0" it must also hold "1" to "7", or the
        /// lookups below throw.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context, Dictionary<string, float> prevDic) {
            var dic = new Dictionary<string, object>();

            if (!prevDic.ContainsKey("0")) {
                dic["0"] = this.cityNumbers;
                dic["1"] = this.populations;

                dic["2"] = this.ccpProgress;
                dic["3"] = this.awareness;
                dic["4"] = this.research;

                dic["5"] = this.tempIncrease;
                dic["6"] = this.carbonEmission;

                dic["7"] = this.currency;
            }
            else {
                // The comparison is exact float equality, so any change at all, however small, is
                // written.
                if (this.cityNumbers != prevDic["0"])
                    dic["0"] = this.cityNumbers;
                if (this.populations != prevDic["1"])
                    dic["1"] = this.populations;

                if (this.ccpProgress != prevDic["2"])
                    dic["2"] = this.ccpProgress;
                if (this.awareness != prevDic["3"])
                    dic["3"] = this.awareness;
                if (this.research != prevDic["4"])
                    dic["4"] = this.research;

                if (this.tempIncrease != prevDic["5"])
                    dic["5"] = this.tempIncrease;
                if (this.carbonEmission != prevDic["6"])
                    dic["6"] = this.carbonEmission;

                if (this.currency != prevDic["7"])
                    dic["7"] = this.currency;
            }

            return dic;
        }

        /// <summary>
        /// The reverse of Serialize. It must be given the same prevDic that Serialize compared
        /// against, so that values left out as unchanged are taken back from it.
        /// </summary>
        public void Deserialize(SerializationContext context, Dictionary<string, object> data, Dictionary<string, float> prevDic) {
            if (!prevDic.ContainsKey("0")) {
                // With no previous snapshot, all eight keys must be present in data.
                // Convert.ToSingle accepts whatever numeric type the deserializer produced, such
                // as double or long.
                this.cityNumbers = Convert.ToSingle(data["0"]);
                this.populations = Convert.ToSingle(data["1"]);

                this.ccpProgress = Convert.ToSingle(data["2"]);
                this.awareness = Convert.ToSingle(data["3"]);
                this.research = Convert.ToSingle(data["4"]);

                this.tempIncrease = Convert.ToSingle(data["5"]);
                this.carbonEmission = Convert.ToSingle(data["6"]);

                this.currency = Convert.ToSingle(data["7"]);
            }
            else {
                // A missing key means the value was unchanged, so the previous value is restored.
                if (data.ContainsKey("0"))
                    this.cityNumbers = Convert.ToSingle(data["0"]);
                else
                    this.cityNumbers = prevDic["0"];
                if (data.ContainsKey("1"))
                    this.populations = Convert.ToSingle(data["1"]);
                else
                    this.populations = prevDic["1"];

                if (data.ContainsKey("2"))
                    this.ccpProgress = Convert.ToSingle(data["2"]);
                else
                    this.ccpProgress = prevDic["2"];
                if (data.ContainsKey("3"))
                    this.awareness = Convert.ToSingle(data["3"]);
                else
                    this.awareness = prevDic["3"];
                if (data.ContainsKey("4"))
                    this.research = Convert.ToSingle(data["4"]);
                else
                    this.research = prevDic["4"];

                if (data.ContainsKey("5"))
                    this.tempIncrease = Convert.ToSingle(data["5"]);
                else
                    this.tempIncrease = prevDic["5"];
                if (data.ContainsKey("6"))
                    this.carbonEmission = Convert.ToSingle(data["6"]);
                else
                    this.carbonEmission = prevDic["6"];

                if (data.ContainsKey("7"))
                    this.currency = Convert.ToSingle(data["7"]);
                else
                    this.currency = prevDic["7"];
            }
        }
    }
}
