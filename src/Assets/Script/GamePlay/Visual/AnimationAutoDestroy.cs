/*
 * Destroys its own GameObject once the first child Animator's current layer-0 state has played,
 * plus `delay` seconds. On any destruction, by that timer or otherwise, it raises OnAutoDestroy
 * with `id`.
 */
using UnityEngine;

namespace Assets.Script.GamePlay.Visual
{
    /// <summary>
    /// 自动销毁自己的动画
    /// </summary>
    public class AnimationAutoDestroy : MonoBehaviour
    {
        public float delay = 0;
        public delegate void onAutoDestroy(int id);
        public event onAutoDestroy OnAutoDestroy;
        [HideInInspector]
        public int id;

        // Use this for initialization
        void Start()
        {
            GameObject obj = gameObject;
            Animator anim = GetComponentInChildren<Animator>();
            // The length is read once in Start, so the state active on the first frame sets the
            // lifetime.
            Destroy(obj, anim.GetCurrentAnimatorStateInfo(0).length + delay);
        }

        private void OnDestroy()
        {
            if (OnAutoDestroy != null)
            {
                OnAutoDestroy(id);
            }
        }
    }
}
