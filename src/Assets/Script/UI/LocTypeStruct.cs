/*
 * Serializable pairing of a localization category with a string id.
 */
using System;

namespace Assets.Script.UI
{
    [Serializable]
    public struct LocTypeStruct
    {
        public ELocType type;
        public string locId;
    }
}
