/*
 * Publishes the most recently awakened instance through a static field so other code can reach it.
 * RegisterForNotifications asks the platform for a device token, keeps it as "device_token_hex" and
 * sends it to the server.
 */
using UnityEngine;
using UnityEngine.iOS;
using System.Collections;

public class RSNotificationManager : MonoBehaviour
{
public static RSNotificationManager instance;


void Awake()
{
instance = this;
}



public void RegisterForNotifications()
{
NotificationServices.RegisterForNotifications(NotificationType.Alert | NotificationType.Badge | NotificationType.Sound);
StartCoroutine(SendDeviceToken());
}

IEnumerator SendDeviceToken()
{
while (NotificationServices.deviceToken == null)
{
yield return null;
}
string hex = System.BitConverter.ToString(NotificationServices.deviceToken).Replace("-", "").ToLowerInvariant();
PlayerPrefs.SetString("device_token_hex", hex);
DigIt.GameManager.instance.localDB.UpdateDeviceToken(hex);
}

}
