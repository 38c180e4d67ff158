/*
 * Android implementation of LocalNotificationService that schedules and cancels notifications by
 * calling static methods on a Java class through AndroidJavaClass. Device registration and the
 * token are no-ops here.
 */
using System;
using UnityEngine;

namespace Assets.Script.Notifications
{
    public class AndroidLocalNotificationService : LocalNotificationService
    {
        private static string fullClassName = "net.agasper.unitynotification.UnityNotificationManager";
        private static string mainActivityClassName = "com.unity3d.player.UnityPlayerActivity";

        public AndroidLocalNotificationService() : base() { }

        public override void RegisterDevice() { }
        public override void UnRegisterDevice() { }
        public override string GetDeviceToken() { return string.Empty; }

        /// <summary>
        /// Converts one LocalNotificationInfo into a SetNotification call with sound, vibration and
        /// lights on, and the game title from localization.
        /// </summary>
        protected override void Send2Device(int badget, LocalNotificationInfo notificationInfo)
        {
            bool sound = true;
            bool vibrate = true;
            bool lights = true;

            string smallIcon = string.Empty;
            string title = Localization.LocalizationManager.Instance.GetText("LOC_MainMenu_CarbonWarfare");
            string message = notificationInfo.Msg;
            NotificationExecuteMode executeMode = NotificationExecuteMode.ExactAndAllowWhileIdle;

            long uid = notificationInfo.UID;
            TimeSpan timeSpan = notificationInfo.FireDateTime - DateTime.Now;
            // The cast applies before the multiply, so fractions are dropped; 90.7 seconds ahead
            // becomes 90000 ms. A fire time already past gives a negative value.
            long fireTime = (long)timeSpan.TotalSeconds * 1000; // Convert time unit to milliseconds

            AndroidJavaClass unityClass = new AndroidJavaClass(fullClassName);

            if (unityClass != null)
            {
                // Passed positionally: the 13 entries must stay in the order and types the Java
                // SetNotification expects. The UID is narrowed to int.
                object[] parameters = new object[13]{
                (int)uid, //notificationId
                fireTime,
                title, //title
                message, //message
                string.Empty, //ticker
                sound ? 1 : 0,
                vibrate ? 1 : 0,
                lights ? 1 : 0,
                smallIcon,
                "notify_icon_small",
                0,//bgColor
                (int)executeMode,
                mainActivityClassName
            };

                unityClass.CallStatic("SetNotification", parameters);
            }
        }

        /// <summary>
        /// Cancels every tracked notification by its int-narrowed UID; an empty collection only
        /// logs.
        /// </summary>
        protected override void CleanOnDevice()
        {
            AndroidJavaClass unityClass = new AndroidJavaClass(fullClassName);

            if (notifications.Count == 0)
                Debug.Log("NotificationList is empty.");

            foreach (var item in notifications.Values)
            {
                if (unityClass != null)
                {
                    string message = item.Msg;
                    unityClass.CallStatic("CancelNotification", (int)item.UID);
                    
                    Debug.Log("Notification {" + message + "} has been cleaned.");
                }
            }
        }

        public enum NotificationExecuteMode
        {
            Inexact = 0,
            Exact = 1,
            /// <summary>
            /// Sent as its integer value, so the numbers must match the Java side.
            /// </summary>
            ExactAndAllowWhileIdle = 2
        }
    }
}
