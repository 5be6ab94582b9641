/*
 * Passes notifications received through the handler interface on to the database handler, keeping
 * no state of its own.
 */
using System;
using BELSAVEL.Emotion.Fmks.Notifications.Entities;
using BELSAVEL.Emotion.Fmks.Notifications.Types;

namespace BELSAVEL.Emotion.Fmks.Notifications.Handlers
{
    public class AppNotificationHandler : INotificationHandler
    {

        #region INotificationHandler Members
        public void SendNotification(Notification notification)
        {
            // Each call builds a new database handler, so no instance is reused between sends.
            new AppDBNotificationHandler().SendNotification(notification);
        }
        #endregion
    }
}
