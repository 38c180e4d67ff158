/*
 * Abstract base for disaster data: an ID plus a per-instance list of affected region IDs, with
 * setup left to each subclass's Initialize.
 */
namespace Assets.Script.Data
{
    public abstract class BaseDisaster
    {
        /// <summary>
        /// 灾难ID
        /// </summary>
        public int ID;

        /// <summary>
        /// 影响区域
        /// </summary>
        public System.Collections.Generic.List<int> AffectedRegions =
            new System.Collections.Generic.List<int>();

        public abstract void Initialize();
    }
}
