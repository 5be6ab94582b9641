/*
 * Drives the notification handlers end to end against the loopback SMTP listener and the shared
 * SQLite file, using Build to create notifications and Rows to read stored ones back. Each sending
 * test uses a fresh GUID subject, so rows left in the file by earlier runs never match its query.
 * Further tests check refusals and their exception types, formatter choice by business type, and
 * the DBNotification entity's length limits, change tracking and Id-based equality.
 */
using System;
using System.Collections.Generic;
using BELSAVEL.Emotion.Fmks.Notifications.Entities;
using BELSAVEL.Emotion.Fmks.Notifications.Handlers;
using BELSAVEL.Emotion.Fmks.Notifications.Types;
using Xunit;

namespace BELSAVEL.Emotion.Fmks.Notifications.Tests
{
    public class NotificationTests
    {
        [Fact]
        public void EmailArrivesWithSenderRecipientsCopySubjectAndBody()
        {
            string subject = Build.UniqueSubject();
            // The listener must be accepting before the handler connects, and disposing it frees
            // the port for the next test.
            using (SmtpListener smtp = new SmtpListener())
            {
                new EmailNotificationHandler().SendNotification(Build.Email(subject));

                Assert.Contains("From: sender@example.com", smtp.Headers);
                // Both recipients land in one To header, joined with a comma and a space in the
                // order they were added.
                Assert.Contains("To: first@example.com, second@example.com", smtp.Headers);
                Assert.Contains("Cc: copy@example.com", smtp.Headers);
                Assert.Contains("Subject: " + subject, smtp.Headers);
                // The Billing business type selects no formatter, so the body arrives unchanged.
                Assert.Equal("hello", smtp.Body);
            }
        }

        [Fact]
        public void AppDBNotificationIsStoredAsOneRowPerRecipient()
        {
            string subject = Build.UniqueSubject();
            AppDBNotification app = Build.AppDB(subject, 30);
            // The dates are captured before sending, and the stored copies are compared within a
            // millisecond of these.
            DateTime created = app.CreationDate, expires = app.ExpirationDate;

            new AppDBNotificationHandler().SendNotification(app);

            List<DBNotification> rows = Rows.WithSubject(subject);
            // There is one row per recipient, in the order set by Rows' query, and each row
            // repeats the shared fields checked below.
            Assert.Equal(new[] { 7, 8, 9 }, rows.ConvertAll(row => row.Recipient));
            foreach (DBNotification row in rows)
            {
                Assert.Equal("Billing", row.BusinessType);
                Assert.Equal("sender@example.com", row.Sender);
                Assert.Equal("hello", row.Message);
                Assert.Equal(created, row.CreationDate, TimeSpan.FromMilliseconds(1));
                Assert.Equal(expires, row.ExpirationDate, TimeSpan.FromMilliseconds(1));
            }
        }

        [Fact]
        public void AppNotificationHandlerStoresOneRowPerRecipient()
        {
            string subject = Build.UniqueSubject();

            // This handler stores the same per-recipient rows as AppDBNotificationHandler.
            new AppNotificationHandler().SendNotification(Build.AppDB(subject, 30));

            Assert.Equal(new[] { 7, 8, 9 }, Rows.WithSubject(subject).ConvertAll(row => row.Recipient));
        }

        [Fact]
        public void FormatterChosenByBusinessTypeFormatsTheMessageOnce()
        {
            NotificationsFactory.RegisterFormatter(new ExclaimFormatter());
            // A business type equal to the registered formatter's class name selects that
            // formatter, and any other name gets null.
            Assert.IsType<ExclaimFormatter>(NotificationsFactory.CreateNotification(NotificationType.Email, "ExclaimFormatter").MessageFormatter);
            Assert.Null(NotificationsFactory.CreateNotification(NotificationType.Email, "OtherFormatter").MessageFormatter);

            using (SmtpListener smtp = new SmtpListener())
            {
                new EmailNotificationHandler().SendNotification(Build.Email(Build.UniqueSubject(), "ExclaimFormatter"));
                // If ExclaimFormatter ran twice the body would read "hello!!", so "hello!" shows a
                // single pass, and the stored rows below must show the same.
                Assert.Equal("hello!", smtp.Body);
            }
            string subject = Build.UniqueSubject();
            new AppDBNotificationHandler().SendNotification(Build.AppDB(subject, 30, "ExclaimFormatter"));
            Assert.All(Rows.WithSubject(subject), row => Assert.Equal("hello!", row.Message));
        }

        [Fact]
        public void NotificationBreakingARuleIsRefused()
        {
            // Each case is refused with InvalidOperationException: an empty subject, an expiration
            // half a day or 366 days ahead, and a notification handed to the handler of the other
            // kind.
            Assert.Throws<InvalidOperationException>(() => new EmailNotificationHandler().SendNotification(Build.Email("")));
            Assert.Throws<InvalidOperationException>(() => new AppDBNotificationHandler().SendNotification(Build.AppDB("early", 0.5)));
            Assert.Throws<InvalidOperationException>(() => new AppDBNotificationHandler().SendNotification(Build.AppDB("late", 366)));
            Assert.Throws<InvalidOperationException>(() => new EmailNotificationHandler().SendNotification(Build.AppDB("kind", 30)));
            Assert.Throws<InvalidOperationException>(() => new AppDBNotificationHandler().SendNotification(Build.Email("kind")));
        }

        [Fact]
        public void MalformedAddressGivesEmailNotificationException()
        {
            EmailNotification email = Build.Email(Build.UniqueSubject());
            // One malformed address among valid ones is enough for the send to throw.
            email.Recipients.Add("not an address");

            Assert.Throws<EmailNotificationException>(() => new EmailNotificationHandler().SendNotification(email));
        }

        [Fact]
        public void SubjectOverDBNotificationLimitGivesDBNotificationExceptionAndStoresNoRow()
        {
            // A 32-character GUID plus this 24-character suffix makes 56 characters, which is over
            // the 50 that a DBNotification subject allows.
            string subject = Build.UniqueSubject() + "-beyond-fifty-characters";

            Exception error = Assert.Throws<DBNotificationException>(() => new AppDBNotificationHandler().SendNotification(Build.AppDB(subject, 30)));

            // The handler wraps the setter's ArgumentOutOfRangeException, and no row remains for
            // any of the three recipients.
            Assert.IsType<ArgumentOutOfRangeException>(error.InnerException);
            Assert.Empty(Rows.WithSubject(subject));
        }

        [Fact]
        public void DBNotificationEnforcesLengthLimits()
        {
            // Each field set exactly at its limit is accepted: 50 characters for the first three
            // and 500 for the message.
            DBNotification row = new DBNotification { BusinessType = new string('b', 50), Sender = new string('s', 50), Subject = new string('t', 50), Message = new string('m', 500) };

            Assert.Throws<ArgumentOutOfRangeException>(() => row.BusinessType = new string('b', 51));
            Assert.Throws<ArgumentOutOfRangeException>(() => row.Sender = new string('s', 51));
            Assert.Throws<ArgumentOutOfRangeException>(() => row.Subject = new string('t', 51));
            Assert.Throws<ArgumentOutOfRangeException>(() => row.Message = new string('m', 501));
            // A refused assignment leaves the previous value in place.
            Assert.Equal(new string('t', 50), row.Subject);
        }

        [Fact]
        public void DBNotificationChangeFlagStaysSetOnceAValueDiffers()
        {
            DBNotification row = new DBNotification();
            // IsChanged stays false after this assignment. Once a differing value has been set, it
            // stays true even after the value is set back.
            row.Subject = "";
            Assert.False(row.IsChanged);

            row.Subject = "changed";
            row.Subject = "";
            Assert.True(row.IsChanged);

            DBNotification deleted = new DBNotification();
            // Marking a row deleted also marks it changed.
            deleted.MarkAsDeleted();
            Assert.True(deleted.IsDeleted && deleted.IsChanged);
        }

        [Fact]
        public void DBNotificationsAreEqualByIdAlone()
        {
            Guid id = Guid.NewGuid();
            DBNotification first = new DBNotification { Id = id, Subject = "first" };
            DBNotification second = new DBNotification { Id = id, Subject = "second" };

            // Equality and the hash code depend on Id only, so differing subjects do not matter,
            // while a different Id breaks equality.
            Assert.Equal(first, second);
            Assert.Equal(first.GetHashCode(), second.GetHashCode());
            Assert.NotEqual(first, new DBNotification { Id = Guid.NewGuid(), Subject = "first" });
        }
    }
}
