/*
 * Shared constants: the earth's center, the earth radius and the disaster height.
 */
using UnityEngine;

namespace Assets.Script.Data
{
    public class GameConstConfig
    {
        public static Vector3 earthcenter = Vector3.zero;
        public const float earthRadius = 63.71f;
        public const float disasterHeight = 63.71f;
    }
}
