/*
 * Stand-in for the device's push-notification service: registering gives the device a token of
 * 32 random bytes, as the platform hands one out; nothing is ever delivered.
 */
using System;

namespace UnityEngine.iOS
{
    [Flags]
    public enum NotificationType { None = 0, Badge = 1, Sound = 2, Alert = 4 }

    public static class NotificationServices
    {
        public static byte[] deviceToken { get; private set; }

        public static void RegisterForNotifications(NotificationType notificationTypes)
        {
            if (deviceToken == null)
            {
                byte[] token = new byte[32];
                new System.Random().NextBytes(token);
                deviceToken = token;
            }
        }
    }
}
