/*
 * Describes a notification kept in the application database. It adds an expiration date and
 * integer recipient ids to the shared notification fields. Dispose, also run by the finalizer,
 * drops the recipient list and then clears the base fields.
 */
using System;
using System.Collections.Generic;
using BELSAVEL.Emotion.Fmks.Notifications.Types;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace BELSAVEL.Emotion.Fmks.Notifications.Entities
{
    /// <summary>
    /// Class AppDBNotification
    /// </summary>
    public class AppDBNotification : Notification
    {
        private DateTime expirationDate;
        /// <summary>
        /// Each id in this list becomes one stored DBNotification row when AppDBNotificationHandler
        /// sends the notification.
        /// </summary>
        private List<int> recipients;

        /// <summary>
        /// Constructor for AppDBNotification
        /// </summary>
        public AppDBNotification()
        {
            this.recipients = new List<int>();
        }
        ~AppDBNotification()
        {
            this.Dispose();
        }
        new public void Dispose()
        {
            this.recipients = null;
            base.Dispose();
        }

        /// <summary>
        /// When the handler validates the object, Enterprise Library requires this date to lie
        /// between 1 and 365 days from now.
        /// </summary>
        [RelativeDateTimeValidator(1, DateTimeUnit.Day, 365, DateTimeUnit.Day, 
            MessageTemplate = "Expiration date must be set for 2 days after now and within 365 days")]
        public DateTime ExpirationDate
        {
            get { return this.expirationDate; }
            set { this.expirationDate = value; }
        }
        public List<int> Recipients
        {
            get { return this.recipients; }
        }
    }
}
