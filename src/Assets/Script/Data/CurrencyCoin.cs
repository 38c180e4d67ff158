/*
 * Runs a pooled coin that collects itself once enough game time has passed since GenerateGameTime.
 * On collection it plays a sound, credits ParentRegion and the dark-force points, spawns a collect
 * effect at its position and recycles itself. Whoever spawns the coin must set ParentRegion and
 * GenerateGameTime first. A pointer click hands the coin to ParentRegion.RemoveCoinById instead.
 */
using UnityEngine;
using UnityEngine.EventSystems;

using Assets.Script.Utilities;
using Assets.Script.Manager;

namespace Assets.Script.Data
{
    public class CurrencyCoin : MonoBehaviour
    {
        [HideInInspector]
        public int harborId = -1;
        [HideInInspector]
        public Region ParentRegion = null;
        [HideInInspector]
        public int GenerateGameTime = 0;
        public int DestroyTime = 5;
        public int comboProfit = 0;
        public GameObject GoldMesh = null;

        void Start()
        {
            // Clicks arrive through an added InputListener rather than through a handler interface
            // on this class.
            InputListener listener = gameObject.AddComponent<InputListener>();
            listener.onPointerClick += OnPointerClick;
        }

        void FixedUpdate()
        {
            if (this.gameObject != null)
                if (this.gameObject.activeSelf == false)
                    return;
            // Example: a coin spawned at game time 10 with DestroyTime 5 collects on the first
            // step where gameTime is 16 or more, since the difference must exceed 5.
            if (TimeManager.Instance.gameTime - GenerateGameTime > DestroyTime)
            {
                SoundManager.PlayCoinFireSFX(ESFXType.COIN_IN);
                // A comboProfit of 0 means a plain coin worth OneCoinValue; any other value is
                // credited as the combo amount itself.
                if (comboProfit == 0)
                {
                    ParentRegion.OnCollectOneCoin(harborId);
                    GameObject obj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_NORMAL);
                    obj.transform.position = this.gameObject.transform.position;
                    DarkForceManager.Instance.IncreaseDFP((int)WorldManager.Instance.OneCoinValue);
                    SimpleObjectPool.Instance.RecycleObject(this.gameObject);
                }
                else
                {
                    ParentRegion.OnCollectComboCoin(comboProfit);
                    GameObject obj = SimpleObjectPool.Instance.SpawnObject(EPoolObjectType.COIN_COLLECT_COMBO);
                    obj.transform.position = this.gameObject.transform.position;
                    DarkForceManager.Instance.IncreaseDFP(comboProfit);
                    SimpleObjectPool.Instance.RecycleObject(this.gameObject);
                }
            }
        }

        public void OnClick()
        {
            ParentRegion.RemoveCoinById(this);
        }

        void OnPointerClick(PointerEventData eventData)
        {
            OnClick();
        }
    }
}
