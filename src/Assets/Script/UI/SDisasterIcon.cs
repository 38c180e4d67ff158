/*
 * Serializable pairing of a disaster type with the sprite used for it.
 */
using System;
using Assets.Script.Skill;
using UnityEngine;

namespace Assets.Script.UI
{
    [Serializable]
    public struct SDisasterIcon
    {
        public EDisasterType type;
        public Sprite sprite;
    }
}
