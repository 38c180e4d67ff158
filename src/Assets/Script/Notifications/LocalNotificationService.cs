/*
 * Keeps an in-memory table of pending local notifications keyed by increasing ids, and leaves
 * delivery to the device to subclasses through Send2Device, CleanOnDevice and the registration
 * methods. Notify adds an entry and returns its id, and Clean removes one by id. NotifyAll sends
 * the entries whose time is still ahead in fire-time order, dropping the ones already past, and
 * CleanAll empties the table, first clearing the device unless forced.
 */
using System;
using System.Collections.Generic;
using UnityEngine;

namespace Assets.Script.Notifications
{
    public abstract class LocalNotificationService
    {
        protected Dictionary<long, LocalNotificationInfo> notifications = new Dictionary<long, LocalNotificationInfo>();
        /// <summary>
        /// Static, so ids are shared by every service instance; Interlocked.Increment keeps them
        /// distinct across threads, and the first id handed out is 1.
        /// </summary>
        private static long uniqueID = 0;
        static long GenerateNotificationID()
        {
            return System.Threading.Interlocked.Increment(ref uniqueID); 
        }

        public Dictionary<long, LocalNotificationInfo> Notifications
        {
            get { return notifications; }
            set { notifications = value; }
        }

        protected LocalNotificationService()
        {
            
        }

        /// <summary>
        /// NotifyAll compares fireDateTime with DateTime.Now without regard to DateTimeKind, so the
        /// time should be given in local time.
        /// </summary>
        public long Notify(string msg, DateTime fireDateTime, RepeatUnit unit = RepeatUnit.None)
        {
            long nid = GenerateNotificationID();
            
            Debug.Log(string.Format("Schedule Notification[{0}] for notify[{1}] at {2}", msg, nid, fireDateTime.ToString()));
            LocalNotificationInfo notification = new LocalNotificationInfo(nid, msg, fireDateTime, unit);
            notifications.Add(nid, notification);
            return nid;
        }

        /// <summary>
        /// An unknown id only logs a warning and returns; it does not throw.
        /// </summary>
        public void Clean(long notificationID)
        {
            Debug.Log(string.Format("Clean local Notification<{0}>", notificationID));

            if (!notifications.ContainsKey(notificationID))
            {
                string msg = string.Format("Not find local notification[{0}]", notificationID);
                Debug.LogWarning(msg);                
                return;
            }

            notifications.Remove(notificationID);
        }

        public void NotifyAll()
        {
            // Loops over a copy so past entries can be removed from the dictionary during the loop
            // without breaking enumeration.
            List<LocalNotificationInfo> notificationList = new List<LocalNotificationInfo>(notifications.Values);
            notificationList.Sort(new SortedLocalNotificationCompare());//pre-sort the notifications
            DateTime dt = DateTime.Now;
            // Counts only notifications still ahead: with entries due one hour ago, in one hour
            // and in two hours, the first is removed and the others are sent with 1 and 2.
            int badget = 0;
            foreach(var notification in notificationList)
            {
                //if the notification is past, ignore it
                if (notification.FireDateTime <= dt)
                {
                    notifications.Remove(notification.UID);
                    continue;
                }

                badget ++;
                Send2Device(badget, notification);
            }
        }

        /// <summary>
        /// With force set, the device is not touched and only the local table is emptied.
        /// </summary>
        public void CleanAll(bool force = false)
        {
            if(!force)
            {
                CleanOnDevice();
            }

            notifications.Clear();
        }

        public abstract void RegisterDevice();

        public abstract void UnRegisterDevice();

        public abstract string GetDeviceToken();

        protected abstract void Send2Device(int badget, LocalNotificationInfo notificationInfo);

        protected abstract void CleanOnDevice();

        class SortedLocalNotificationCompare : IComparer<LocalNotificationInfo>
        {
            /// <summary>
            /// Orders by ascending FireDateTime; equal times compare as 0, and List.Sort is not
            /// stable, so their relative order is not fixed.
            /// </summary>
            public int Compare(LocalNotificationInfo obj_l, LocalNotificationInfo obj_r)
            {
                if(obj_l.FireDateTime < obj_r.FireDateTime)
                {
                    return -1;
                }
                else if(obj_l.FireDateTime == obj_r.FireDateTime)
                {
                    return 0;
                }
                return 1;
            }
        }
    }
}
