/*
 * An email notification that adds a carbon-copy address list to the shared fields; Dispose drops
 * that list before clearing the base fields.
 */
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;

namespace BELSAVEL.Emotion.Fmks.Notifications.Entities
{
    public class EmailNotification : Notification
    {
        /// <summary>
        /// Each address becomes one CC entry in EmailNotificationHandler; this list is never null
        /// until Dispose.
        /// </summary>
        private IList<string> cc;

        public EmailNotification()
        {
            this.cc = new List<string>();
        }
        ~EmailNotification()
        {
            this.Dispose();
        }
        new public void Dispose()
        {
            this.cc = null;
            base.Dispose();
        }
        public IList<string> Cc
        {
            get { return this.cc; }
        }
    }
}
