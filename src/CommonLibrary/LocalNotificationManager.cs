using UnityEngine;

namespace CommonLibrary
{
    public class LocalNotificationManager : MonoBehaviour
    {
#if UNITY_EDITOR
        public static void SendNotification(string message, int interval)
        {
            Debug.Log("For publish to Android, please build again.");
        }

#elif UNITY_IOS || UNITY_IPHONE
        public static void SendNotification(string message, int interval)
        {

        }
#else
        public static void SendNotification(string message, int interval)
        {
            using (AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass("jp.milt.flameandice3d.LocalNotification"))
            {
                cls_UnityPlayer.CallStatic("sendNotification", new object[] { interval, 1, message });
            }
        }
#endif

#if UNITY_EDITOR
        public static void ClearNotification() { }

#elif UNITY_IOS || UNITY_IPHONE
        public static void ClearNotification()
        {

        }
#else
        public static void ClearNotification()
        {
            using (
                AndroidJavaClass cls_UnityPlayer = new AndroidJavaClass(
                    "jp.milt.flameandice3d.LocalNotification"))
            {
                cls_UnityPlayer.CallStatic("clearNotification",new object[]{1});
            }
        }
#endif
    }
}
