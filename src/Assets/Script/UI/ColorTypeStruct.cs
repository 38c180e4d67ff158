/*
 * Serializable pairing of a news type with a color held as a string.
 */
using System;
using Assets.Script.Data;

namespace Assets.Script.UI
{
    [Serializable]
    public struct ColorTypeStruct
    {
        public ENewsType type;
        public string color;
    }
}
