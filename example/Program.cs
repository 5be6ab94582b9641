/*
 * Sends one notification built from seven command-line arguments. A signing formatter is
 * registered, NotificationsFactory creates an email or application-database notification, the
 * arguments fill it, and the handler picked by the first argument sends it. Exit code 0 means
 * sent, 1 means an exception was thrown, and 2 means bad usage.
 */
using System;
using BELSAVEL.Emotion.Fmks.Notifications.Entities;
using BELSAVEL.Emotion.Fmks.Notifications.Handlers;
using BELSAVEL.Emotion.Fmks.Notifications.Types;

namespace BELSAVEL.Emotion.Fmks.Notifications.Example
{
    /// <summary>
    /// Signs the message. Used for notifications whose business type is "SignatureFormatter".
    /// </summary>
    public class SignatureFormatter : IFormatter
    {
        public string Format(string message)
        {
            // For example "hi" becomes "hi -- sent by the notifications example".
            return message + " -- sent by the notifications example";
        }
    }

    /// <summary>
    /// Builds a notification from the arguments, sends it with the handler of its kind and prints
    /// what it sent.
    /// </summary>
    public static class Program
    {
        public static int Main(string[] args)
        {
            // The first argument picks the kind: "app" and "appdb" both build an
            // application-database notification and differ only in the handler used.
            if (args.Length != 7 || (args[0] != "email" && args[0] != "appdb" && args[0] != "app"))
            {
                Console.Error.WriteLine("usage: Example.exe email|appdb|app BUSINESS_TYPE SENDER RECIPIENTS SUBJECT MESSAGE CC|DAYS");
                return 2;
            }
            // It is registered before CreateNotification so that the business type
            // "SignatureFormatter" can select it.
            NotificationsFactory.RegisterFormatter(new SignatureFormatter());
            try
            {
                bool isEmail = args[0] == "email";
                Notification notification = NotificationsFactory.CreateNotification(
                    isEmail ? NotificationType.Email : NotificationType.ApplicationDB, args[1]);
                notification.Sender = args[2];
                notification.Subject = args[4];
                notification.Message = args[5];
                // Reports which formatter, if any, the business type selected, or "none" when the
                // factory attached none.
                string formatter = notification.MessageFormatter == null ? "none" : notification.MessageFormatter.GetType().Name;
                INotificationHandler handler;
                if (isEmail)
                {
                    EmailNotification email = (EmailNotification)notification;
                    foreach (string recipient in args[3].Split(','))
                        email.Recipients.Add(recipient);
                    // Empty entries are dropped here, so an empty last argument adds no copy.
                    // Recipients keep empty entries, so "a,,b" yields an empty recipient.
                    foreach (string cc in args[6].Split(new[] { ',' }, StringSplitOptions.RemoveEmptyEntries))
                        email.Cc.Add(cc);
                    handler = new EmailNotificationHandler();
                }
                else
                {
                    AppDBNotification app = (AppDBNotification)notification;
                    // Application recipients are numeric ids, and a non-numeric entry throws a
                    // FormatException that ends in exit code 1.
                    foreach (string recipient in args[3].Split(','))
                        app.Recipients.Add(int.Parse(recipient));
                    // The last argument is a day count that may be fractional: "0.5" expires
                    // twelve hours from now.
                    app.ExpirationDate = DateTime.Now.AddDays(double.Parse(args[6]));
                    handler = args[0] == "app" ? (INotificationHandler)new AppNotificationHandler() : new AppDBNotificationHandler();
                }
                handler.SendNotification(notification);
                Console.WriteLine("Sent {0} notification from {1} to {2} ({3}): subject \"{4}\", message \"{5}\", formatter {6}",
                    args[0], args[2], args[3], isEmail ? "cc " + args[6] : "expires in " + args[6] + " days", args[4], args[5], formatter);
                return 0;
            }
            catch (Exception ex)
            {
                // Prints the message of each nested exception, outermost first, because handlers
                // wrap the underlying error.
                for (Exception e = ex; e != null; e = e.InnerException)
                    Console.Error.WriteLine(e.Message);
                return 1;
            }
        }
    }
}
