/*
 * Singleton front end for local notifications, delegating to an Android LocalNotificationService
 * created in the constructor. UpdateAllNotifications rebuilds the schedule from scratch: it
 * force-clears everything, then schedules a tutorial or scenario reminder and five retention
 * reminders. Each public call goes to LocNotify and returns a neutral value when no service is
 * set. Serialize and Deserialize save each tracked notification as a K/V pair and restore only
 * entries the service already tracks.
 */
using Assets.Script.Plugin.Utilities;
using System;
using System.Collections.Generic;
using UnityEngine;
using Assets.Script.Localization;
using Assets.Script.Manager.General;
using Assets.Script.SaveLoad;
using Assets.Script.Utilities;

namespace Assets.Script.Notifications
{
    /// <summary>
    /// Notification manager of our game.
    /// </summary>
    public class LocalNotificationManager : Singleton<LocalNotificationManager>
    {
        /// <summary>
        /// Captured once per UpdateAllNotifications, so all reminders in one rebuild are offset
        /// from the same moment.
        /// </summary>
        private DateTime _timeNow;

        /// <summary>
        /// Localization keys resolved through LocalizationManager at scheduling time, so the text
        /// is in the language active when the schedule is rebuilt.
        /// </summary>
        private string Loc_Tutorial = "LOC_Notification_Tutorial_Unfinished";    
        
        private string Loc_Retention_1 = "LOC_Notification_Retention_1";
        private string Loc_Retention_2 = "LOC_Notification_Retention_2";
        private string Loc_Retention_3 = "LOC_Notification_Retention_3";
        private string Loc_Retention_4 = "LOC_Notification_Retention_4";

        private string Loc_Scenario1 = "LOC_Notification_Gamplay_Scenario1";
        private string Loc_Scenario2 = "LOC_Notification_Gamplay_Scenario2";
        private string Loc_Scenario3 = "LOC_Notification_Gamplay_Scenario3";
        private string Loc_Scenario4 = "LOC_Notification_Gamplay_Scenario4";
        private string Loc_Scenario5 = "LOC_Notification_Gamplay_Scenario5";

        private string loc_retention_random = string.Empty;

        public LocalNotificationManager()
        {
            LocNotify = new AndroidLocalNotificationService();
        }

        private LocalNotificationService LocNotify { get; set; }

        /// <summary>
        /// Call whenever the schedule should be refreshed; the forced CleanAll first prevents
        /// reminders from earlier calls from piling up.
        /// </summary>
        public void UpdateAllNotifications()
        {
            //This will clean up enables notification in local notification service.
            Singleton<LocalNotificationManager>.Instance.CleanAll(true);

            _timeNow = DateTime.Now;

            // The game-state reminder is skipped until ScenarioManager is initialized, but the
            // retention reminders below are always scheduled.
            if (ScenarioManager.Instance.isInitialized)
            {
                if (!ScenarioManager.Instance.IsTutorialFinished)
                {
                    // An unfinished tutorial gets a reminder after one hour instead of a scenario
                    // reminder.
                    Notify(LocalizationManager.Instance.GetText(Loc_Tutorial), _timeNow.AddHours(1));
                }
                else
                {
                    // Scene types with no case here get no twelve-hour reminder.
                    switch (SceneManager.Instance.GetCurrentSceneType)
                    {
                        case ESceneType.SCENARIO1:
                            Notify(LocalizationManager.Instance.GetText(Loc_Scenario1), _timeNow.AddHours(12));
                            break;
                        case ESceneType.SCENARIO2:
                            Notify(LocalizationManager.Instance.GetText(Loc_Scenario2), _timeNow.AddHours(12));
                            break;
                        case ESceneType.SCENARIO3:
                            Notify(LocalizationManager.Instance.GetText(Loc_Scenario3), _timeNow.AddHours(12));
                            break;
                        case ESceneType.SCENARIO5:
                            Notify(LocalizationManager.Instance.GetText(Loc_Scenario4), _timeNow.AddHours(12));
                            break;
                        case ESceneType.SCENARIO4:
                            Notify(LocalizationManager.Instance.GetText(Loc_Scenario5), _timeNow.AddHours(12));
                            break;
                    }
                } 
            }

            // Retention reminders after 1, 2, 3, 6 and 14 days, each with an independently drawn
            // text, so the same text can repeat.
            Notify(RandomRetentionLocal(), _timeNow.AddDays(1));
            Notify(RandomRetentionLocal(), _timeNow.AddDays(2));
            Notify(RandomRetentionLocal(), _timeNow.AddDays(3));
            Notify(RandomRetentionLocal(), _timeNow.AddDays(6));
            Notify(RandomRetentionLocal(), _timeNow.AddDays(14));
        }

        private string RandomRetentionLocal()
        {
            // The integer overload of Random.Range excludes its upper bound, giving 0 to 3, so
            // every case below is reachable.
            int index = UnityEngine.Random.Range(0, 4);
            string temp = string.Empty;
            switch (index)
            {
                case 0:
                    temp = LocalizationManager.Instance.GetText(Loc_Retention_1);
                    break;
                case 1:
                    temp = LocalizationManager.Instance.GetText(Loc_Retention_2);
                    break;
                case 2:
                    temp = LocalizationManager.Instance.GetText(Loc_Retention_3);
                    break;
                case 3:
                    temp = LocalizationManager.Instance.GetText(Loc_Retention_4);
                    break;
            }
            return temp;
        }

        public void RegisterDevice()
        {
            if (LocNotify == null)
                return;

            LocNotify.RegisterDevice();
        }

        public void UnRegisterDevice()
        {
            if (LocNotify == null)
                return;

            LocNotify.UnRegisterDevice();
        }

        public string GetDeficeToken()
        {
            if (LocNotify == null)
                return string.Empty;

            return LocNotify.GetDeviceToken();
        }

        /// <summary>
        /// Returns the service's notification ID, or -1 without a service; Clean ignores negative
        /// IDs, so passing that -1 back is a no-op.
        /// </summary>
        public long Notify(string msg, DateTime fireDateTime, RepeatUnit unit = RepeatUnit.None)
        {
            if (LocNotify == null)
                return -1;

            return LocNotify.Notify(msg, fireDateTime, unit);
        }

        public void Clean(long notificationID)
        {
            if (LocNotify == null || notificationID < 0)
                return;

            LocNotify.Clean(notificationID);
        }

        public void NotifyAll()
        {
            if (LocNotify == null)
                return;

            LocNotify.NotifyAll();
        }

        public void CleanAll(bool force = false)
        {
            if (LocNotify == null)
                return;

            LocNotify.CleanAll(force);
        }

        private enum SaveLoadItem
        {
            NOTIFICATIONS,
        }

        private string T(SaveLoadItem item) { return ((int)item).ToString(); }

        /// <summary>
        /// Returns null when there is no service, otherwise a list of pairs whose "K" holds the
        /// notification key as a long and whose "V" holds the serialized info.
        /// </summary>
        public Dictionary<string, object> Serialize(SerializationContext context)
        {
            if (LocNotify == null)
                return null;

            var savedData = new Dictionary<string, object>();

            List<object> savedFactoryList = new List<object>();
            foreach (var kvp in LocNotify.Notifications)
            {
                var pair = new Dictionary<string, object>();
                pair["K"] = (long)kvp.Key;
                pair["V"] = kvp.Value.Serialize(context);
                savedFactoryList.Add(pair);
            }
            savedData[T(SaveLoadItem.NOTIFICATIONS)] = savedFactoryList;

            return savedData;
        }

        /// <summary>
        /// Saved keys are read back with Convert.ToInt32. Entries whose key the service does not
        /// already hold are skipped, so loading updates existing notifications and never creates
        /// new ones.
        /// </summary>
        public void Deserialize(SerializationContext context, CWDictionary<string, object> data)
        {
            List<object> savedNotificationList = data[T(SaveLoadItem.NOTIFICATIONS)] as List<object>;
            for (int i = 0; savedNotificationList != null && i < savedNotificationList.Count; ++i)
            {
                Dictionary<string, object> pair = savedNotificationList[i] as Dictionary<string, object>;
                int key = Convert.ToInt32(pair["K"]);
                LocalNotificationInfo loadedElement = null;

                if (LocNotify.Notifications.TryGetValue(key, out loadedElement))
                {
                    var dictionary = new CWDictionary<string, object>(pair["V"] as Dictionary<string, object>);
                    // The stored info object is updated in place, so the service sees the loaded
                    // values without reinsertion.
                    loadedElement.Deserialize(context, dictionary);
                }
            }
        }
    }
}
