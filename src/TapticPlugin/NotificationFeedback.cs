/*
 * Notification kinds, passed as int: Success 0, Warning 1, Error 2.
 */
namespace TapticPlugin {
    public enum NotificationFeedback {
        Success,
        Warning,
        Error
    }
}
