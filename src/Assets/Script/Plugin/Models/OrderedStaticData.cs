/*
 * Base for singletons that keep one model type's rows in a fixed order. The constructor asks
 * StaticDataManager for the PT rows sorted by the subclass's OrderCondition and stores that list
 * in Data.
 */
using Assets.Script.Plugin.StaticSync;
using Assets.Script.Plugin.Utilities;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Plugin.Models
{
    public abstract class OrderedStaticData<T, PT> : Singleton<T>
    where T : class, new()
    where PT : FEBaseStaticModel
    {
        public List<PT> Data { get; private set; }

        protected OrderedStaticData()
        {
            this.Data = Singleton<StaticDataManager>.Instance.OrderBy<PT>(OrderCondition);
        }

        protected abstract int OrderCondition(PT left, PT right);
    }
}
