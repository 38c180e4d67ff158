/*
 * Serializable settings for one disaster type: a highlight color and a hint icon sprite.
 */
using Assets.Script.Skill;
using System;

namespace Assets.Script.Manager
{
    using UnityEngine;

    [Serializable]
    public struct SDisasterVFXBg
    {
        public EDisasterType type;
        public Color highlightColor;
        public Sprite hintIcon;
    }
}
