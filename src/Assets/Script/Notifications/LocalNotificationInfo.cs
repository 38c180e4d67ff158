/*
 * Describes one scheduled local notification (id, message, fire time, repeat unit) and converts it
 * to and from a dictionary for saving. The dictionary keys are the numeric strings of the
 * SaveLoadItem values, "0" to "3". Serialize stores the fire time as DateTime.ToBinary and the
 * unit as an Int16, and Deserialize reverses both conversions, so keys and stored types must stay
 * in step between the two methods.
 */
using System;
using System.Collections.Generic;

using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Notifications
{
    public class LocalNotificationInfo
    {
        public long UID { get; private set; }
        public string Msg { get; private set; }
        public DateTime FireDateTime { get; private set; }
        public RepeatUnit Unit { get; private set; }
        public LocalNotificationInfo(long uid, string msg, DateTime fireDateTime, RepeatUnit unit)
        {
            UID = uid;
            Msg = msg;
            FireDateTime = fireDateTime;
            Unit = unit;
        }

        public override string ToString()
        {
            return string.Format("Raise Notification {0} on {1} every {2}", Msg, FireDateTime.ToString(), Unit);
        }

        /// <summary>
        /// The integer value of each member becomes a saved key, so renumbering or reordering
        /// members makes earlier saved data load into the wrong fields.
        /// </summary>
        private enum SaveLoadItem : int
        {
            UID = 0,
            MSG,
            FIREDATETIME,
            UNIT,
        }
        /// <summary>
        /// For example, SaveLoadItem.FIREDATETIME gives the key "2".
        /// </summary>
        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            Dictionary<string, object> data = new Dictionary<string, object>();
            data[T(SaveLoadItem.UID)] = UID;
            data[T(SaveLoadItem.MSG)] = Msg;
            // ToBinary keeps the DateTimeKind with the ticks, so FromBinary in Deserialize
            // restores a local or UTC time as it was.
            data[T(SaveLoadItem.FIREDATETIME)] = FireDateTime.ToBinary();
            data[T(SaveLoadItem.UNIT)] = Convert.ToInt16(Unit);
            return data;
        }

        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            // Convert.ToInt64 accepts any numeric type the save layer hands back, not only a long.
            UID = Convert.ToInt64(data[T(SaveLoadItem.UID)]);
            Msg = data[T(SaveLoadItem.MSG)].ToString();
            FireDateTime = DateTime.FromBinary(Convert.ToInt64(data[T(SaveLoadItem.FIREDATETIME)]));
            Unit = (RepeatUnit)Convert.ToInt16(data[T(SaveLoadItem.UNIT)]);
        }
    }
}
