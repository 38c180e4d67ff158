/*
 * Serializable pairing of a UI panel type with a path string, so Unity can keep it inside
 * serialized fields.
 */
using System;

namespace Assets.Script.UI
{
    [Serializable]
    public struct UIPanelInfo
    {
        public UIPanelType type;
        public string path;
    }
}
