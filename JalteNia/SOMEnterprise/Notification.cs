using System.Collections.Generic;
using JalteNia.Localization;
using SOMobileEnterpriseNotification;

namespace SOMEnterprise
{
    /// <summary>
    /// Upload outcomes shown to the user; a record that keeps failing stops the pass and offers a retry.
    /// </summary>
    public static class Notification
    {
        public static bool hasFailure;
        public static int failureWaitTimeMilliSeconds = 10000;

        private const int maxTries = 3;
        private const string retryActionId = "retry";
        private static readonly Dictionary<string, int> failures = new Dictionary<string, int>();

        public static void ResetNotificationFailures()
        {
            failures.Clear();
            hasFailure = false;
        }

        public static void NotifySuccess(string postId)
        {
            Device.DoNotification(new NotificationBuider
            {
                Title = AppResources.Title,
                Body = "Upload complete.",
                NotificationIntId = postId.GetHashCode()
            });
        }

        /// <summary>
        /// True when this was the record's last try: the pass should stop.
        /// </summary>
        public static bool NotifyFailure(string postId, int id)
        {
            string key = postId + "/" + id;
            failures.TryGetValue(key, out int count);
            failures[key] = ++count;
            if (count < maxTries)
            {
                return false;
            }
            hasFailure = true;
            Device.DoNotification(new NotificationBuider
            {
                Title = AppResources.Title,
                Body = "Upload failed. Tap Retry to try again.",
                NotificationIntId = postId.GetHashCode(),
                ActionSet = new NotificationActionSet
                {
                    ActionSetId = "upload",
                    DefaultNotificationActionId = retryActionId,
                    Actions = { new NotificationAction { ActionId = retryActionId, Title = "Retry" } }
                }
            });
            return true;
        }

        public static void HandleNotificationResponse(NotificationResponse response)
        {
            if (response.ActionId == retryActionId)
            {
                Device.StartUploadManagerService();
            }
        }
    }
}
