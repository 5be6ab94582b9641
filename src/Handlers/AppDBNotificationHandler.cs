/*
 * Stores an application-database notification as one DBNotification row per recipient through the
 * NhbBusiness base manager. SendNotification first validates the notification, then formats its
 * message. It saves every row inside one transaction, committing after the last save or rolling
 * back and wrapping the error in DBNotificationException. Once past validation, the notification
 * is disposed whether saving succeeds or fails.
 */
using System;
using BELSAVEL.Emotion.Fmks.Notifications.Entities;
using BELSAVEL.Emotion.Fmks.Notifications.Types;
using NhbBusiness;
using Microsoft.Practices.EnterpriseLibrary.Validation;

namespace BELSAVEL.Emotion.Fmks.Notifications.Handlers
{
    /// <summary>
    /// Definition for class AppDBNotificationHandler
    /// </summary>
    public class AppDBNotificationHandler : BaseManager<DBNotification>, INotificationHandler
    {
        /// <summary>
        /// Constructor for AppDBNotificationHandler
        /// </summary>
        public AppDBNotificationHandler() : base("BELSAVEL.Emotion.Fmks.Notifications") { }
        /// <summary>
        /// NhbBusiness.BaseManager&lt;BELSAVEL.Emotion.Fmks.Notifications.Entities.DBNotification&gt; constructor
        /// </summary>
        /// <param name="transactionContext">NhbBusiness.TransactionContext object</param>
        public AppDBNotificationHandler(TransactionContext transactionContext) : base("BELSAVEL.Emotion.Fmks.Notifications", transactionContext) { }
        /// <summary>
        /// NhbBusiness.BaseManager&lt;BELSAVEL.Emotion.Fmks.Notifications.Entities.DBNotification&gt; constructor
        /// </summary>
        /// <param name="man">NhbBusiness.Interfaces.IBaseManager object</param>
        public AppDBNotificationHandler(NhbBusiness.Interfaces.IBaseManager man) : base(man) { }
        /// <summary>
        /// This override adds no checks of its own. Field limits are enforced by the DBNotification
        /// setters and by validating the incoming notification.
        /// </summary>
        protected override bool ValidateCore(DBNotification objectToBeSaved, SaveAction action)
        {
            return true;
        }

        #region INotificationHandler Members
        public void SendNotification(Notification notification)
        {
            // For any other notification type, `as` gives null here.
            AppDBNotification appDBNotification = notification as AppDBNotification;

            //Se valida el tipo de notificación enviada
            ValidationResults results = Validation.Validate<AppDBNotification>(appDBNotification);

            // This throws outside the try, so a failed validation neither opens a transaction nor
            // disposes the notification.
            if (!results.IsValid)
                throw new InvalidOperationException("Validation error found:");

            try
            {
                // Formatting happens once before the loop, so every row gets the same formatted
                // message.
                appDBNotification.ApplyFormatter();

                // The transaction opened here spans every Save in the loop. It is closed either by
                // Commit or by Rollback in the catch.
                this.BeginTrans();

                // An empty recipient list saves nothing and commits an empty transaction.
                foreach (int recipient in appDBNotification.Recipients)
                {
                    DBNotification dbNotification = new DBNotification();

                    dbNotification.BusinessType = appDBNotification.BusinessType;
                    dbNotification.CreationDate = appDBNotification.CreationDate;
                    dbNotification.ExpirationDate = appDBNotification.ExpirationDate;
                    // These setters throw for a message over 500 characters, or a subject, sender
                    // or business type over 50. That exception reaches the catch, which rolls
                    // back.
                    dbNotification.Message = appDBNotification.Message;
                    dbNotification.Recipient = recipient;
                    dbNotification.Sender = appDBNotification.Sender;
                    dbNotification.Subject = appDBNotification.Subject;

                    this.Save(dbNotification);

                    dbNotification = null;

                }
                this.Commit();
                appDBNotification.Dispose();
            }
            catch (Exception ex)
            {                
                this.Rollback();
                // The handler's ToString() supplies the source prefix of the exception message.
                throw new DBNotificationException(ToString(), ex);
            }
            finally
            {
                // On success this disposes the same object a second time, because both variables
                // point to it; the repeat just nulls fields that are already null.
                notification.Dispose();
                // Clears only the local parameter; the caller's reference is unchanged.
                notification = null;
            }
        }
        #endregion
    }
}
