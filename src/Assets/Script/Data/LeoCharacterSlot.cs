// The slot a Leo AI fills on the map: the character it drives and the action modes Leo works in (numbered as WorldManager.PM_LeoActionMode, Region and LeoIcon read them).
using Assets.Script.Manager;
using UnityEngine;

namespace Assets.Script.Data
{
    public abstract class LeoCharacterSlot : MonoBehaviour
    {
        public enum LeoActionMode
        {
            Mode_TreePlant = 1,
            Mode_AwareConvince = 2,
            Mode_LabConstruct = 3,
            Mode_DarkForceKill = 4,
        }

        protected CharacterLeo Leo
        {
            get { return CharacterManager.Instance.Leo; }
        }
    }
}
