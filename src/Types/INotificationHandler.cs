/*
 * The contract shared by the email and database handlers for delivering a notification.
 */
using BELSAVEL.Emotion.Fmks.Notifications.Entities;

namespace BELSAVEL.Emotion.Fmks.Notifications.Types
{
    public interface INotificationHandler 
    {
        void SendNotification(Notification notification);
    }
}
