/*
 * The kinds of notification the factory accepts; only Email and ApplicationDB are built.
 */
namespace BELSAVEL.Emotion.Fmks.Notifications.Types
{
    public enum NotificationType
    {
        Email,
        ApplicationDB,
        SMS,
        Other
    }
}
