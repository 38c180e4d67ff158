/*
 * Clears all pending local notifications at startup. On pause it refreshes and schedules them, and
 * on resume it clears them again, but only while the scenario manager's last notify-warning result
 * is true.
 */
using Assets.Script.Plugin.Utilities;
using UnityEngine;

public class LocalNotificationController : MonoBehaviour
{
    private float _saveDeltaTime = 0;
    /// <summary>
    /// Seconds; Update adds Time.deltaTime to _saveDeltaTime and resets it to zero once it reaches
    /// this value.
    /// </summary>
    private float _SaveTimeInterval = 60;

    private void Start()
    {
        Singleton<Assets.Script.Notifications.LocalNotificationManager>.Instance.CleanAll();
    }

    private void Update()
    {
        if (_saveDeltaTime >= _SaveTimeInterval)
        {
            _saveDeltaTime = 0;
        }
        else
        {
            _saveDeltaTime += Time.deltaTime;
        }
    }

    private void OnApplicationPause(bool pauseStatus)
    {
        // When this result is false, pausing and resuming leave existing notifications as they
        // are.
        if (!Assets.Script.Manager.General.ScenarioManager.Instance.lastNotifyWarningResult)
        {
            return;
        }

        if (!pauseStatus)
        {
            Singleton<Assets.Script.Notifications.LocalNotificationManager>.Instance.CleanAll();
        }
        else
        {
            // Refreshing runs before NotifyAll so scheduling uses the updated notifications.
            Singleton<Assets.Script.Notifications.LocalNotificationManager>.Instance.UpdateAllNotifications();
            Singleton<Assets.Script.Notifications.LocalNotificationManager>.Instance.NotifyAll();
        }
    }
}
