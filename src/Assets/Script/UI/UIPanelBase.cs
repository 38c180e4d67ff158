/*
 * Base contract for UI panels: each reports its panel and time types and handles show and hide.
 * Initialize, destroy and destroy-on-hide (false by default) are optional overrides.
 */
using UnityEngine;

namespace Assets.Script.UI
{
    public abstract class UIPanelBase : MonoBehaviour
    {
        public abstract UIPanelType GetPanelType();
        public abstract UITimeType GetTimeType();
        public virtual bool IsPanelDestroyOnHide()
        {
            return false;
        }
        public virtual void Initialize() {
        }
        public abstract void OnShowPanel();

        public abstract void OnHidePanel();

        public virtual void OnDestroyPanel()
        {
        }
    }

}
