/*
 * Two exceptions for send failures, one for mail delivery and one for saving to the database. Each
 * prefixes its message with a source string and keeps the cause as the inner exception.
 */
using System;

namespace BELSAVEL.Emotion.Fmks.Notifications.Entities
{
    public class EmailNotificationException : ApplicationException
    {
        /// <summary>
        /// The private parameterless constructor leaves the source-and-cause constructor as the
        /// only public way to create one.
        /// </summary>
        private EmailNotificationException(){}

        public EmailNotificationException(string source, Exception ex) 
            : base(source + ": Notification couldn't be sent, plase verify that email services are correctly configured and running.", ex)
        {
        }
    }
    /// <summary>
    /// Class DBNotificationException
    /// </summary>
    public class DBNotificationException : ApplicationException
    {
        private DBNotificationException() { }
        public DBNotificationException(string source, Exception ex) 
            : base(source + ": Notification couldn't be save into the DB, please verify settings are correct.", ex)
        {
        }
    }
}
