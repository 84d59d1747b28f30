/*
 * Queues Android local notifications as string-keyed dictionaries and hands them to a native Java
 * plugin class. AddNotification appends to a static list. CommitNotifications serializes the whole
 * list to JSON, sends it in one plugin call and then starts a new empty list. PurgeNotifications
 * asks the plugin to remove notifications by id.
 */
using System.Collections.Generic;
using UnityEngine;

using FLIP.MiniJSON;

public class AndroidNotification : Dictionary<string, object>
{
    /// <summary>
    /// Each property reads and writes a fixed dictionary key, so reading one that was never set
    /// throws KeyNotFoundException. The stored value must be exactly the cast type to unbox.
    /// </summary>
    public int notificationId { get { return (int)this["notificationId"]; } set { this["notificationId"] = value; } }
    public string title { get { return (string)this["title"]; } set { this["title"] = value; } }
    public string tickerText { get { return (string)this["tickerText"]; } set { this["tickerText"] = value; } }
    public long notifyTime { get { return (long)this["notifyTime"]; } set { this["notifyTime"] = value; } }
    public string alertBody { get { return (string)this["alertBody"]; } set { this["alertBody"] = value; } }

}


public class AndroidNotificationBinding
{

    public static void PurgeNotifications(int id)
    {
        Debug.Log("AndroidNotificationBinding - purge with id " + id );
        // A new Java object is created for each call and disposed when the using block ends.
        using( AndroidJavaObject plugin = new AndroidJavaObject("com.yerdy.services.YerdyUnity"))
        {
            plugin.Call( "purgeLocalNotifications", id );
        }

    }

    public static void AddNotification( AndroidNotification notify)
    {
        androidNotifications.Add( notify );
        
    }

    public static void CommitNotifications()
    {
        // convert to json
        string jsonString = Json.Serialize(androidNotifications);

        Debug.Log("AndroidNotificationBinding - call notifications over YerdyUnity...");

        using( AndroidJavaObject plugin = new AndroidJavaObject("com.yerdy.services.YerdyUnity"))
        {
            plugin.Call( "commitLocalNotifications", jsonString );
        }

        // Replacing the list after sending means each queued notification is committed once. A
        // later commit with no new adds sends an empty JSON array.
        androidNotifications = new List<AndroidNotification>();
    }

    static List<AndroidNotification> androidNotifications = new List<AndroidNotification>();
}
