/*
 * Builds notification objects by type and attaches a message formatter chosen by business type.
 * Formatters live in one static list shared across the process. RegisterFormatter adds to that
 * list, and CreateNotification looks formatters up by class name. A formatter therefore affects
 * only notifications created after it is registered.
 */
using BELSAVEL.Emotion.Fmks.Notifications.Entities;
using BELSAVEL.Emotion.Fmks.Notifications.Types;
using System;
using System.Collections.Generic;

namespace BELSAVEL.Emotion.Fmks.Notifications
{
    public static class NotificationsFactory
    {
        private static IList<IFormatter> messageFormatters;

        static NotificationsFactory()
        {
            messageFormatters = new List<IFormatter>();
        }

        public static Notification CreateNotification(NotificationType notificationType)
        {
            // An empty business type skips the formatter lookup and leaves BusinessType as "".
            return CreateNotification(notificationType, "");
        }

        public static Notification CreateNotification(NotificationType notificationType, string businessType)
        {
            Notification notification = null;

            // Only Email and ApplicationDB produce an object; SMS and Other throw
            // NotSupportedException.
            switch (notificationType)
            {
                case NotificationType.Email:
                    notification = new EmailNotification();
                    break;
                case NotificationType.ApplicationDB:
                    notification = new AppDBNotification();
                    break;
                case NotificationType.SMS:
                    throw new NotSupportedException("No SMS notification can be built.");
                case NotificationType.Other:
                    throw new NotSupportedException("No notification of type Other can be built.");
            }

            if (messageFormatters != null && !string.IsNullOrEmpty(businessType))
                notification.MessageFormatter = FindFormatter(businessType);

            notification.BusinessType = businessType;

            return notification;
        }

        public static void RegisterFormatter(IFormatter formatter)
        {
            // Duplicates are allowed. FindFormatter returns the first match, so the earliest
            // registration with a given class name wins.
            messageFormatters.Add(formatter);
        }

        private static IFormatter FindFormatter(string name)
        {
            foreach (IFormatter formatter in messageFormatters)
                if (formatter.GetType().Name == name)
                    return formatter;
            return null;
        }
    }
}
