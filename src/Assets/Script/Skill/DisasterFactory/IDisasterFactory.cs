using UnityEngine;

namespace Assets.Script.Skill.DisasterFactory
{
    /// <summary>
    /// 災害工廠，所有災害工廠必須繼承此類別，實作各種災害的生成方式及型態
    /// </summary>
    public interface IDisasterFactory
    {
        /// <summary>
        /// 建立災害
        /// </summary>
        /// <param name="pos">災害生成點</param>
        /// <param name="destPos">災害目的點</param>
        void CreateDisaster(Vector3 pos, Vector3 destPos);
    
        /// <summary>
        /// 摧毀災害
        /// </summary>
        void DestroyDisaster();
    }
}
