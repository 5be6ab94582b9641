using BELSAVEL.Emotion.Fmks.Notifications.Entities;

namespace BELSAVEL.Emotion.Fmks.Notifications.Types
{
    /// <summary>
    /// Summary description for IFormatter.
    /// </summary>
    public interface IFormatter
    {
        /// <summary>
        /// The returned text replaces the message. ApplyFormatter never passes a null or empty
        /// message.
        /// </summary>
        string Format(string message);
    }
}
