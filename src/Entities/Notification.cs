/*
 * The base for every notification. It holds sender, recipients, subject, message, business type
 * and an optional message formatter, with Enterprise Library validation attributes that the
 * handlers check before sending. The constructor stamps the creation time and starts the strings
 * empty. Dispose, also run by the finalizer, nulls every reference field. ApplyFormatter rewrites
 * the message in place before a handler copies it out.
 */
using System;
using System.Collections.Generic;
using Microsoft.Practices.EnterpriseLibrary.Validation.Validators;
using BELSAVEL.Emotion.Fmks.Notifications.Types;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace BELSAVEL.Emotion.Fmks.Notifications.Entities
{
    public abstract class Notification : IDisposable
    {
        private string businessType;
        private DateTime creationDate;
        private string message;
        private IFormatter messageFormatter;
        private IList<string> recipients;
        private string sender;
        private string subject;

        public Notification()
        {
            // Local time at construction. There is no setter, so this is the value the handlers
            // copy.
            this.creationDate = DateTime.Now;
            this.sender = "";
            this.recipients = new List<string>();
            // Empty rather than null, so the NotNull validators pass, but the length validators on
            // Subject and Message fail until real text is set.
            this.subject = "";
            this.message = "";
        }
        ~Notification()
        {
            this.Dispose();
        }
        /// <summary>
        /// creationDate is left as it is. Afterwards Recipients and the string properties return
        /// null.
        /// </summary>
        public void Dispose()
        {
            this.businessType = null;
            this.message = null;
            this.messageFormatter = null;
            this.recipients = null;
            this.sender = null;
            this.subject = null;
        }
        /// <summary>
        /// An empty string fails this 1-character minimum. CreateNotification called without a
        /// business type stores "", so that notification fails validation.
        /// </summary>
        [StringLengthValidator(1, 50, MessageTemplate = "Bussines Type definition must be between 1 - 50 characters")]
        public string BusinessType
        {
            get { return this.businessType; }
            set { this.businessType = value; }
        }
        public DateTime CreationDate
        {
            get { return this.creationDate; }
        }
        [StringLengthValidator(1, 500, MessageTemplate = "Message can not be null and must be between 1 - 500 characters")]
        public string Message
        {
            get { return message; }
            set { message = value; }
        }
        public IFormatter MessageFormatter
        {
            get { return this.messageFormatter; }
            set { this.messageFormatter = value; }
        }
        [NotNullValidator(Tag="Missing recipients")]
        public IList<string> Recipients
        {
            get { return this.recipients; }
        }
        [NotNullValidator(Tag = "Missing sender")]
        public string Sender
        {
            get { return this.sender; }
            set { this.sender = value; }
        }
        [NotNullValidator(Tag = "Missing subject")]
        [StringLengthValidator(1, 150, MessageTemplate = "Subject can not be null and must be between 1 - 150 characters")]
        [ValidatorComposition(CompositionType.And)]
        public string Subject
        {
            get { return this.subject; }
            set { this.subject = value; }
        }
        public void ApplyFormatter()
        {
            // A missing formatter or a null or empty message skips formatting. Otherwise the
            // formatter output replaces the message, so calling this twice formats twice.
            if (this.messageFormatter != null && !string.IsNullOrEmpty(this.message))
                this.message = this.messageFormatter.Format(this.message);
        }
    }
}
