/*
 * Supplies the tests' fixtures: a formatter whose output shows how often it ran, and Build for
 * ready-filled notifications created through NotificationsFactory. Rows reads stored notifications
 * straight from the SQLite file, and SmtpListener is a minimal SMTP server that captures one
 * message.
 */
using System;
using System.Collections.Generic;
using System.IO;
using System.Net;
using System.Net.Sockets;
using System.Text;
using System.Threading.Tasks;
using BELSAVEL.Emotion.Fmks.Notifications.Entities;
using BELSAVEL.Emotion.Fmks.Notifications.Types;
using Mono.Data.Sqlite;
using Xunit;

// The tests share one SQLite file and one SMTP port.
[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace BELSAVEL.Emotion.Fmks.Notifications.Tests
{
    /// <summary>
    /// Appends "!" to the message, so a message formatted twice shows it.
    /// </summary>
    public class ExclaimFormatter : IFormatter
    {
        public string Format(string message)
        {
            // For example "hello" becomes "hello!", and "hello!!" if applied twice.
            return message + "!";
        }
    }

    internal static class Build
    {
        /// <summary>
        /// The default Billing business type selects no formatter, so the message stays "hello"
        /// unless a formatter's class name is passed.
        /// </summary>
        public static EmailNotification Email(string subject, string businessType = "Billing")
        {
            // The cast relies on the factory returning an EmailNotification for
            // NotificationType.Email.
            EmailNotification email = (EmailNotification)NotificationsFactory.CreateNotification(NotificationType.Email, businessType);
            email.Sender = "sender@example.com";
            email.Recipients.Add("first@example.com");
            email.Recipients.Add("second@example.com");
            email.Cc.Add("copy@example.com");
            email.Subject = subject;
            email.Message = "hello";
            return email;
        }

        /// <summary>
        /// Days may be fractional: 0.5 puts the expiration twelve hours after the moment this runs.
        /// </summary>
        public static AppDBNotification AppDB(string subject, double days, string businessType = "Billing")
        {
            AppDBNotification app = (AppDBNotification)NotificationsFactory.CreateNotification(NotificationType.ApplicationDB, businessType);
            app.Sender = "sender@example.com";
            // These are the ids that the tests expect back, in this order.
            app.Recipients.AddRange(new[] { 7, 8, 9 });
            app.Subject = subject;
            app.Message = "hello";
            app.ExpirationDate = DateTime.Now.AddDays(days);
            return app;
        }

        public static string UniqueSubject()
        {
            // "N" gives 32 hex digits without hyphens, which is short enough for the 50-character
            // subject limit.
            return Guid.NewGuid().ToString("N");
        }
    }

    /// <summary>
    /// Reads the rows stored under one subject from the tests' SQLite file, ordered by recipient.
    /// </summary>
    internal static class Rows
    {
        public static List<DBNotification> WithSubject(string subject)
        {
            List<DBNotification> rows = new List<DBNotification>();
            // The relative path resolves against the working directory.
            using (SqliteConnection connection = new SqliteConnection("Data Source=notifications-tests.db"))
            {
                connection.Open();
                SqliteCommand command = connection.CreateCommand();
                // The subject is bound as a parameter, and ordering by Recipient gives the tests a
                // fixed row order.
                command.CommandText = "select Recipient, BusinessType, Sender, Subject, Message, CreationDate, ExpirationDate from DBNotification where Subject = @subject order by Recipient";
                command.Parameters.AddWithValue("@subject", subject);
                // Rows are rebuilt through the DBNotification setters, so their length limits also
                // apply to what is read back.
                using (SqliteDataReader reader = command.ExecuteReader())
                    while (reader.Read())
                        rows.Add(new DBNotification
                        {
                            Recipient = reader.GetInt32(0),
                            BusinessType = reader.GetString(1),
                            Sender = reader.GetString(2),
                            Subject = reader.GetString(3),
                            Message = reader.GetString(4),
                            CreationDate = reader.GetDateTime(5),
                            ExpirationDate = reader.GetDateTime(6)
                        });
            }
            return rows;
        }
    }

    /// <summary>
    /// Answers one SMTP session on the loopback port that the tests' App.config names, and keeps
    /// the headers and the decoded body of the message it receives.
    /// </summary>
    internal sealed class SmtpListener : IDisposable
    {
        private readonly TcpListener listener = new TcpListener(IPAddress.Loopback, 2526);
        private readonly Task<string> received;

        public SmtpListener()
        {
            // This is set before Start so that each test's listener can bind the same port again
            // while the previous socket may still linger.
            listener.Server.SetSocketOption(SocketOptionLevel.Socket, SocketOptionName.ReuseAddress, true);
            listener.Start();
            // Receiving runs on a pool thread so that the constructor returns and the test can
            // send. The listening socket is already open, so an early connection is queued.
            received = Task.Run(() => Receive());
        }

        private string Receive()
        {
            // Only one connection is accepted, and its session ends at QUIT or when the client
            // closes the stream.
            using (TcpClient client = listener.AcceptTcpClient())
            {
                StreamReader reader = new StreamReader(client.GetStream(), Encoding.ASCII);
                StreamWriter writer = new StreamWriter(client.GetStream(), Encoding.ASCII) { AutoFlush = true, NewLine = "\r\n" };
                StringBuilder data = new StringBuilder();
                writer.WriteLine("220 localhost");
                for (string line = reader.ReadLine(); line != null && !line.StartsWith("QUIT"); line = reader.ReadLine())
                {
                    // After the 354 reply, every line up to the lone "." is kept with its CRLF.
                    // That line and every other command get "250 ok".
                    if (line.StartsWith("DATA"))
                    {
                        writer.WriteLine("354 end with .");
                        for (line = reader.ReadLine(); line != "."; line = reader.ReadLine())
                            data.Append(line).Append("\r\n");
                    }
                    writer.WriteLine("250 ok");
                }
                writer.WriteLine("221 bye");
                // Only the DATA content is returned, not the SMTP commands.
                return data.ToString();
            }
        }

        public string Headers
        {
            get { return Parts()[0]; }
        }

        /// <summary>
        /// The body, which the mail client sends in base64.
        /// </summary>
        public string Body
        {
            // Trim drops the trailing CRLF before the base64 is decoded as UTF-8.
            get { return Encoding.UTF8.GetString(Convert.FromBase64String(Parts()[1].Trim())); }
        }

        /// <summary>
        /// The received message split once at the blank line: headers, then body.
        /// </summary>
        private string[] Parts()
        {
            // Waits at most ten seconds for the receiving task before failing the test.
            Assert.True(received.Wait(TimeSpan.FromSeconds(10)), "no message arrived");
            // A limit of two keeps any later blank line inside the body part.
            return received.Result.Split(new[] { "\r\n\r\n" }, 2, StringSplitOptions.None);
        }

        public void Dispose()
        {
            // Stopping ends a pending accept, so a test that sends nothing leaves no listener on
            // the port.
            listener.Stop();
        }
    }
}
