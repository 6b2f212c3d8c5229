// Stand-in for the OneSignal push-notification plugin: the app registers its handler as with the real
// SDK; Open(...) plays the user tapping a notification with that additional data, and IdsAvailable
// answers a fixed device id and push token. Nothing leaves the machine.
using System.Collections.Generic;
using UnityEngine;

public class OneSignal
{
    public enum OSInFocusDisplayOption
    {
        None, InAppAlert, Notification
    }

    public delegate void NotificationOpened(OSNotificationOpenedResult result);

    public delegate void IdsAvailableCallback(string playerID, string pushToken);

    public class UnityBuilder
    {
        public UnityBuilder InFocusDisplaying(OSInFocusDisplayOption option)
        {
            return this;
        }

        public UnityBuilder HandleNotificationOpened(NotificationOpened handler)
        {
            opened = handler;
            return this;
        }

        public void EndInit()
        {
        }
    }

    private static NotificationOpened opened;

    /// <summary>The push id and token this device answers to IdsAvailable.</summary>
    public static string PlayerId = "onesignal-device";
    public static string PushToken = "onesignal-push-token";

    public static UnityBuilder StartInit(string appId, string googleProjectNumber)
    {
        return new UnityBuilder();
    }

    public static void IdsAvailable(IdsAvailableCallback callback)
    {
        callback(PlayerId, PushToken);
    }

    /// <summary>A tap on a notification whose payload carries this additional data (e.g. "Id": a game id).</summary>
    public static void Open(Dictionary<string, object> additionalData)
    {
        Debug.Log("OneSignal: notification opened");
        opened?.Invoke(new OSNotificationOpenedResult
        {
            notification = new OSNotification { payload = new OSNotificationPayload { additionalData = additionalData } }
        });
    }
}

public class OSNotificationOpenedResult
{
    public OSNotification notification;
}

public class OSNotification
{
    public OSNotificationPayload payload;
}

public class OSNotificationPayload
{
    public Dictionary<string, object> additionalData;
}
