/*
 * Sends an email notification over SMTP. It validates the notification, applies its formatter and
 * builds a high-priority UTF-8 message with From, To and CC addresses. It sends the message
 * through an SmtpClient whose host settings come from application configuration. Any failure after
 * validation is wrapped in EmailNotificationException, and the notification is disposed once
 * validation has passed.
 */
using System;
using BELSAVEL.Emotion.Fmks.Notifications.Entities;
using BELSAVEL.Emotion.Fmks.Notifications.Types;
using Microsoft.Practices.EnterpriseLibrary.Validation;
using System.Net.Mail;
using System.Text;

namespace BELSAVEL.Emotion.Fmks.Notifications.Handlers
{
    public class EmailNotificationHandler : INotificationHandler
    {
        #region NotificationHandler Members
        public void SendNotification(Notification notification)
        {
            EmailNotification email = notification as EmailNotification;

            //Se valida el tipo de notificación enviada
            ValidationResults results = Validation.Validate<EmailNotification>(email);

            // This throws before the try, so a failed validation leaves the notification
            // undisposed.
            if (!results.IsValid)
                throw new InvalidOperationException("Validation error found.");
            try
            {
                email.ApplyFormatter();

                using (MailMessage msg = new MailMessage())
                {
                    msg.Priority = MailPriority.High;
                    // MailAddress throws FormatException for a malformed address, and the catch
                    // turns it into EmailNotificationException.
                    msg.From = new MailAddress(email.Sender);

                    foreach (string recipient in email.Recipients)
                        msg.To.Add(new MailAddress(recipient));

                    foreach (string cc in email.Cc)
                        msg.CC.Add(new MailAddress(cc));

                    msg.Subject = email.Subject;
                    msg.Body = email.Message;
                    msg.BodyEncoding = Encoding.UTF8;
                
                    msg.DeliveryNotificationOptions = DeliveryNotificationOptions.Never;

                    // The client and the message are both disposed on leaving their using blocks,
                    // even if Send throws.
                    using (SmtpClient smtpClient = new SmtpClient())
                        smtpClient.Send(msg);
                }

                email.Dispose();
            }
            catch(Exception ex)
            {
                throw new EmailNotificationException(ToString(), ex);
            }
            finally
            {
                notification.Dispose();
                notification = null;
            }
        }
        #endregion
    }
}
