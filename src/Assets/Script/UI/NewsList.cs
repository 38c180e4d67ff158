/*
 * Runs a stack of news entries under this object as a single shared instance reached through
 * Instance. Callers queue requests with AddNewsListItem, and Update releases them one at a time,
 * at least 0.9 seconds apart as measured from LastModifiedTime. Each new entry slides in at the
 * bottom while older entries are tweened up one row. When nothing is queued, Update removes one
 * completed entry and shifts the entries above it down. RemoveListItem moves LastModifiedTime 2.1
 * seconds into the future, so the next add or remove waits for the removal animation to finish.
 */
using System;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.UI;
using Assets.Script.Localization;
using Assets.Script.Data;
using Assets.Script.Manager;
using Assets.Script.Cameras;

namespace Assets.Script.UI
{
    public class NewsList : MonoBehaviour
    {
        public NewsListItem itemPrefab;
        public static NewsList Instance
        {
            get { return _instance; }
        }

        private static NewsList _instance;
        /// <summary>
        /// Time.time of the last add, or a future time after a removal; Update compares against it
        /// to pace list changes.
        /// </summary>
        private float LastModifiedTime;
        /// <summary>
        /// Row height: each add moves every existing entry up by this much, and each removal moves
        /// the older entries down by it.
        /// </summary>
        private float yDistance = 50f;
        /// <summary>
        /// New entries start this far left, and NewsListItem.Add slides them right by its own width
        /// of 350, so they land at x 0.
        /// </summary>
        private float xDistance = 350f;
        /// <summary>
        /// Ordered oldest first; the last element is the newest entry at y 0, and each earlier
        /// element sits one row higher.
        /// </summary>
        private List<NewsListItem> newsItemList = new List<NewsListItem>();
        private List<waitAddItem> waitAddList = new List<waitAddItem>();
        /// <summary>
        /// In milliseconds; Update multiplies elapsed seconds by 1000 before comparing, so the gap
        /// is 0.9 seconds.
        /// </summary>
        private float interval = 900;
        /// <summary>
        /// when Awake
        /// </summary>
        private void Awake()
        {
            // A second instance destroys only this component and leaves _instance on the first.
            if (_instance != null)
            {
                Destroy(this);
            }
            else
            {
                _instance = this;
            }
        }
        /// <summary>
        /// when Update
        /// </summary>
        private void Update()
        {
            // Example: a removal at time 10 sets LastModifiedTime to 12.1, so nothing happens
            // until 13.0, which matches MoveDown's 2.7 s delay plus its 0.3 s tween.
            if ((Time.time - LastModifiedTime) * 1000 >= interval)
            {
                // Queued adds come first: while any are waiting, no completed entry is removed,
                // and return ends the tick after one add.
                if (waitAddList.Count > 0)
                {
                    AddListItem(waitAddList[0].type, waitAddList[0].belongRegionId);
                    waitAddList.RemoveAt(0);
                    return;
                }
                else
                {
                    List<NewsListItem> removedItems = new List<NewsListItem>();
                    foreach (NewsListItem item in newsItemList)
                    {
                        if (item.IsComplete())
                        {
                            removedItems.Add(item);
                            // The break stops at the oldest completed entry, so at most one entry
                            // is removed per pacing window.
                            break;
                        }
                    }
                    foreach (NewsListItem item in removedItems)
                    {
                        RemoveListItem(item);
                    }
                }
            }
        }
        /// <summary>
        /// Add news list item
        /// </summary>
        /// <param name="newsType"></param>
        /// <param name="belongRegionId"></param>
        public void AddNewsListItem(NewsListType newsType, int belongRegionId)
        {
            waitAddItem item = new waitAddItem();
            item.type = newsType;
            item.belongRegionId = belongRegionId;
            waitAddList.Add(item);
        }
        /// <summary>
        /// Returns the first entry that matches both type and region, or null.
        /// </summary>
        public NewsListItem GetNewsListItem(NewsListType newsType, int belongRegionId)
        {
            foreach (NewsListItem item in newsItemList)
            {
                if (item.newsType == newsType && item.belongRegionId == belongRegionId)
                {
                    return item;
                }
            }
            return null;
        }
        /// <summary>
        /// Returns the newest entry, or null when the list is empty.
        /// </summary>
        public NewsListItem GetNewsListItem()
        {
            if (newsItemList.Count > 0)
            {
                return newsItemList[newsItemList.Count - 1];
            }
            return null;
        }
        private void AddListItem(NewsListType newsType, int belongRegionId)
        {
            NewsListItem item = Instantiate(itemPrefab);
            item.name = "News_" + newsType + "_" + belongRegionId;
            item.Initialize(newsType, belongRegionId);
            item.transform.SetParent(transform);
            item.transform.localScale = Vector3.one;
            item.transform.localPosition = new Vector3(-xDistance, 0f, 0f);
            // Existing entries move up before the new item is added, so the new item itself stays
            // on the bottom row.
            foreach (NewsListItem item2 in newsItemList)
            {
                MoveUp(item2);
            }
            newsItemList.Add(item);
            item.Add();
            LastModifiedTime = Time.time;
        }
        private void RemoveListItem(NewsListItem removeItem)
        {
            // Only entries before removeIndex move down a row, because they are older and sit
            // higher; newer entries below keep their places.
            int removeIndex = newsItemList.IndexOf(removeItem);
            for (int index = 0; index < removeIndex; index += 1)
            {
                MoveDown(newsItemList[index]);
            }
            newsItemList.Remove(removeItem);
            removeItem.Remove();
            LastModifiedTime = Time.time + 2.1f;
        }
        private void MoveUp(NewsListItem moveUpItem)
        {
            Vector3 newLcoalPos = moveUpItem.transform.localPosition;
            newLcoalPos.y += yDistance;
            iTween.MoveTo(moveUpItem.gameObject, iTween.Hash(
                "position", newLcoalPos,
                "isLocal", true,
                "time", 0.3f
            ));
        }
        private void MoveDown(NewsListItem moveDownItem)
        {
            Vector3 newLcoalPos = moveDownItem.transform.localPosition;
            newLcoalPos.y += -yDistance;
            // The delay lets the removed entry play its result animation before the gap closes.
            iTween.MoveTo(moveDownItem.gameObject, iTween.Hash(
                "position", newLcoalPos,
                "isLocal", true,
                "time", 0.3f,
                "delay", 2.7f
            ));
        }

        /// <summary>
        /// A pending add request that waits until Update's pacing allows it.
        /// </summary>
        private struct waitAddItem
        {
            public NewsListType type;
            public int belongRegionId;
        }
    }

}
