/*
 * A static haptics facade in which each public call casts its enum to int and forwards to a
 * private method. Those private methods have empty bodies and the support check returns false, so
 * the calls have no effect and IsSupport always reports false.
 */
using UnityEngine;

namespace TapticPlugin {
    public static class TapticManager {

        public static void Notification (NotificationFeedback feedback)
        {
            _unityTapticNotification ((int) feedback);
        }

        public static void Impact (ImpactFeedback feedback)
        {
            _unityTapticImpact ((int) feedback);
        }

        public static void Selection ()
        {
            _unityTapticSelection ();
        }

        public static bool IsSupport ()
        {
            return _unityTapticIsSupport ();
        }

        static void _unityTapticNotification (int type) {
        }

        static void _unityTapticSelection () {
        }

        static void _unityTapticImpact (int style) {
        }

        static bool _unityTapticIsSupport () {
            return false;
        }
    }

}
