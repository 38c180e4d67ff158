using UnityEngine;
using System;

namespace Assets.Script.SaveLoad
{
    /// <summary>
    /// Until assigned, date holds DateTime.MinValue and version stays 0.
    /// </summary>
    public class SerializationContext
    {
        /**
         * The sequence number of the savegame that is serialized.
         */
        public int version = 0;

        /**
         * The date that the serialization took place.
         */
        public DateTime date;
    }
}
