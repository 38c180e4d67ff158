/*
 * Scenarios with NONE at -1 and TUTORIAL at 0; each value is one less than the same name in
 * ESceneType.
 */
using System;

namespace Assets.Script.Manager.General
{
    [Serializable]
    public enum EScenarioType
    {
        NONE = -1,
        TUTORIAL,
        SCENARIO1,
        SCENARIO2,
        SCENARIO3,
        SCENARIO4,
        SCENARIO5,
        SCENARIO6,
        SCENARIO7
    };
}
