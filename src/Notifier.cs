/*
 * An abstract base that holds a private list of notification handlers, created empty for each
 * instance.
 */
using System.Collections.Generic;
using BELSAVEL.Emotion.Fmks.Notifications.Entities;
using BELSAVEL.Emotion.Fmks.Notifications.Types;

namespace BELSAVEL.Emotion.Fmks.Notifications
{
    public abstract class Notifier
    {
        private IList<INotificationHandler> handlers = new List<INotificationHandler>();
    }
}
