/*
 * Publishes the most recently awakened instance through a static field so other code can reach it.
 */
using UnityEngine;

public class RSNotificationManager : MonoBehaviour
{
public static RSNotificationManager instance;


void Awake()
{
instance = this;
}



public void RegisterForNotifications()
{
}

}
