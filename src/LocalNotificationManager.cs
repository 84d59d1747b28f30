/*
 * Keeps the device's scheduled local notifications in step with game state by rebuilding them all
 * from scratch on start, pause and quit, and whenever the player toggles the option. Each rebuild
 * first purges existing notifications through the bridge. If the stored preference allows it, the
 * rebuild then queues one notification for each future research completion and one for the energy
 * refill. It may also add a test notification, and it ends by flushing the queue in a single
 * commit. The bridge is created in Awake, and the Android bridge passes each entry to the binding
 * class with its fire time in milliseconds.
 */
using UnityEngine;
using System;

/// <summary>
/// Manages the firing of local notifications on mobile devices.
/// </summary>
public class LocalNotificationManager : MonoBehaviour
{
    #region Public Members

    /// <summary>
    /// When true, every rebuild switches logging to verbose and queues a test notification 70
    /// seconds ahead.
    /// </summary>
    public bool debugging = false;

    #endregion

    #region Global Constants

    //Pull messages from here
    private const string FETCH_SETTINGS_BASE_OBJECT = "LocalNotifications";
    private const string FETCH_SETTINGS_ENABLED = "enabled";
    private const string FETCH_SETTINGS_RESEARCH_MESSAGE = "ResearchMessage";
    private const string FETCH_SETTINGS_ENERGY_MESSAGE = "EnergyMessage";

    //Defaults
    private const string DEFAULT_RESEARCH_MESSAGE = "You have researched a new combo! Go to the garage to see what it is!";
    private const string DEFAULT_ENERGY_MESSAGE = "Feeling Fabulous? Energy has been fully recharged!";
    private const string DEFAULT_SMALL_FREE_ENERGY_MESSAGE = "It's been 5 days since your last Drop! Here's 3 FREE cans of Adrenaline! Get jumping!";
    private const string DEFAULT_LARGE_FREE_ENERGY_MESSAGE = "Death Drop misses you! Here's 10 FREE cans of Adrenaline! Get jumping!";

    #endregion

    #region Global Members

    /// <summary>
    /// Set in Awake, so the most recently awakened component becomes the instance.
    /// </summary>
    public static LocalNotificationManager Instance;

    /// <summary>
    /// Assigned in Awake. RescheduleNotifications returns early while it is still null.
    /// </summary>
    private INotificationBridge nativeBridge; 

    #endregion

    #region Unity Code

    /// <summary>
    /// Ensure instance is set.
    /// </summary>
    private void Awake()
    {
        LocalNotificationManager.Instance = this;

        // The Android bridge is created whatever the platform.
        nativeBridge = new AndroidNotificationBridge();
    }

    /// <summary>
    /// Reschedule on start.
    /// </summary>
    private void Start()
    {
        RescheduleNotifications();
    }

    private void OnApplicationPause()
    {

        RescheduleNotifications();

    }

    private void OnApplicationQuit()
    {

        RescheduleNotifications();

    }

    /// <summary>
    /// Order matters here. Cancelling first removes stale times, and the flush comes last because
    /// on Android nothing reaches the plugin until the queued list is committed.
    /// </summary>
    private void RescheduleNotifications()
    {
        if (nativeBridge == null)
        {
            Debug.Log("LocalNotificationManager  - native bridge is null, no local notification scheduling...");

            return;
        }

        //Clear current notifications
        nativeBridge.CancelAllNotifications();

        //Only schedule notifications if we're enabled in cloud and local options
        bool isEnabled = true;
        bool userEnabled = IsLocalNotificationsEnabled();

        if (isEnabled && userEnabled)
        {
            //Schedule everything fresh
            ScheduleResearchNotifications();
            ScheduleEnergyNotification();
        }
        else
            Debug.Log("LocalNotificationManager - not scheduling, cloud enabled? " + isEnabled + ", userEnabled? " + userEnabled);

        if (debugging)
        {

            Yerdy.SetLogLevel(Yerdy.LogLevel.Verbose);

            ScheduleTestNotifcation();

            Debug.Log("Test notification added.");

        }

        // Runs even when nothing was queued, in which case an empty list is committed after the
        // purge.
        nativeBridge.FlushNotifications();
    }

    /// <summary>
    /// ComboResearchPanel.Instance must already be set, or the rebuild throws.
    /// </summary>
    private void ScheduleResearchNotifications()
    {
        //Schedule each individual research notification
        foreach (DateTime researchCompletion in ComboResearchPanel.Instance.GetCompletionTimes())
        {
            // The remaining time span is added to the current Unix time. For example, a completion
            // 90 seconds ahead yields CurrentUnixTime() + 90. Completions that have already passed
            // are skipped.
            TimeSpan researchDifference = researchCompletion.Subtract(DateTime.Now);

            if (researchDifference.TotalSeconds > 0)
            {
                //Only schedule research notifications if they're in the future
                double researchUnixTime = UtilScript.CurrentUnixTime() + researchDifference.TotalSeconds;

                string researchMessage = DEFAULT_RESEARCH_MESSAGE;

                // Every research entry uses id 2, and energy uses id 1. These are the two ids that
                // CancelAllNotifications purges.
                nativeBridge.AddNotification(researchUnixTime, researchMessage, 1, 2);

                Debug.Log("Research notification added: " + DateTime.Now.Add(researchDifference).ToString());
            }
        }
    }

    private void ScheduleEnergyNotification()
    {
        //Schedule the energy notification
        int energyMinutes = SinglePlayerEnergyManager.Instance.MinutesToFill();
        if (energyMinutes > 0)
        {
            // For example, 45 minutes to fill schedules the alert 2700 seconds after the current
            // Unix time. Zero or negative minutes schedule nothing.
            double energyUnixTime = UtilScript.CurrentUnixTime() + energyMinutes * 60.0;

            string energyMessage = DEFAULT_ENERGY_MESSAGE;

            nativeBridge.AddNotification(energyUnixTime, energyMessage, 1, 1);

            Debug.Log("Energy notification added: " + DateTime.Now.Add(new TimeSpan(0, energyMinutes, 0)).ToString());
        }
    }

    private void ScheduleTestNotifcation()
    {
        // Fires 70 seconds after the current Unix time and uses id 1, the same id as the energy
        // entry.
        double testUnixTime = UtilScript.CurrentUnixTime() + 70;

        string testMessage = "This is a test notification. It only shows in Test Mode.";

        nativeBridge.AddNotification(testUnixTime, testMessage, 1,1);

        Debug.Log("ScheduleTestNotifcation - Test notification being added at unix time " + testUnixTime );

    }

    #endregion

    #region Local Notification Preference

    /// <summary>
    /// Check whether local notifications are enabled within the keychain.
    /// </summary>
    /// <returns>Whether local notices are enabled.</returns>
    public bool IsLocalNotificationsEnabled()
    {
        // A missing key defaults to 1, so notifications stay on until the player turns them off.
        // Any stored value other than 1 counts as off.
        return KeychainPrefs.GetInt(DataKeys.OPTIONS_PUSHNOTES_KEY, 1) == 1;
    }

    /// <summary>
    /// Set whether local notications are enabled within the keychain.
    /// </summary>
    /// <param name="value">TRue if they're enabled.</param>
    public void SetLocalNotificationsEnabled(bool value)
    {
        // Storing the choice before the rebuild lets RescheduleNotifications read the new value at
        // once.
        KeychainPrefs.SetInt(DataKeys.OPTIONS_PUSHNOTES_KEY, value ? 1 : 0);

        //Reschedule, since user has changed the option within game
        RescheduleNotifications();
    }

    #endregion

    #region Native Implementations of Notification System.

    /// <summary>
    /// A bridge whose three steps do nothing.
    /// </summary>
    private class EditorNotificationBridge : INotificationBridge
    {
        #region Global Constants

        private const bool DEBUG = false;

        #endregion

        public void CancelAllNotifications()
        {

        }

        public void AddNotification(double fireDate, string message, int badge, int notificationID)
        {

        }

        public void FlushNotifications()
        {

        }
    }

    private class AndroidNotificationBridge : INotificationBridge
    {
        #region Local Members

        private int currentNotificationId = 0;

        #endregion

        /// <summary>
        /// Purges ids 1 and 2, which are the only ids this manager schedules.
        /// </summary>
        public void CancelAllNotifications()
        {
            AndroidNotificationBinding.PurgeNotifications(1);
            AndroidNotificationBinding.PurgeNotifications(2);

            currentNotificationId = 0;
        }

        public void AddNotification(double fireDate, string message, int badge, int notificationID = 1)
        {
            // Seconds are scaled to milliseconds and truncated to a long. For example, 1000.5
            // seconds becomes 1000500. The message fills both the ticker text and the body.
            AndroidNotificationBinding.AddNotification(
                new AndroidNotification()
                {
                    notificationId = notificationID,
                    title = "Gaybots",
                    tickerText = message,
                    alertBody = message,
                    notifyTime = (long)(fireDate * 1000),
                });
        }

        public void FlushNotifications()
        {
            // Sends everything queued since the last commit to the plugin in one call.
            AndroidNotificationBinding.CommitNotifications();
        }
    }

    /// <summary>
    /// The manager calls these in order: cancel, add any number of entries, then flush.
    /// </summary>
    private interface INotificationBridge
    {
        void CancelAllNotifications();

        void AddNotification(double fireDate, string message, int badge, int notificationID = 1);

        void FlushNotifications();
    }


    #endregion
}
