using System.Collections.Generic;

namespace SOMobileEnterpriseNotification
{
    /// <summary>
    /// What a platform shows for one notification, and what it reports back when an action is used.
    /// </summary>
    public class NotificationBuider
    {
        public string Title { get; set; }
        public string SubTitle { get; set; }
        public string Body { get; set; }
        public int NotificationIntId { get; set; }
        public NotificationActionSet ActionSet { get; set; }
    }

    public class NotificationActionSet
    {
        public string ActionSetId { get; set; }
        public string DefaultNotificationActionId { get; set; }
        public List<NotificationAction> Actions { get; set; } = new List<NotificationAction>();
    }

    public class NotificationAction
    {
        public string ActionId { get; set; }
        public string Title { get; set; }
    }

    public class NotificationResponse
    {
        public string ActionSetId { get; set; }
        public string ActionId { get; set; }
        public bool isDefaultAction { get; set; }
        public bool isDismissAction { get; set; }
    }
}
