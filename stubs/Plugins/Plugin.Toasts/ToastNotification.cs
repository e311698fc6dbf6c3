// Stand-in for the Plugin.Toasts package (not served here): a toast is shown on the stand-in
// screen; a clickable one waits until the screen's `toast` command clicks it (Clicked) or a newer
// toast replaces it (Dismissed); one that can't be clicked times out at once.
using System;
using System.Threading.Tasks;

namespace Plugin.Toasts
{
    public enum NotificationAction { Timeout, Clicked, Dismissed }

    public interface INotificationResult
    {
        NotificationAction Action { get; }
    }

    public interface IToastNotificator
    {
        Task<INotificationResult> Notify(NotificationOptions options);
    }

    public class NotificationOptions
    {
        public string Title { get; set; }
        public string Description { get; set; }
        public bool IsClickable { get; set; }
        public bool ClearFromHistory { get; set; }
    }

    public class NotificationResult : INotificationResult
    {
        public NotificationAction Action { get; set; }
    }

    public class ToastNotification : IToastNotificator
    {
        static TaskCompletionSource<INotificationResult> _pending;

        /// <summary>The last toast shown, for the screen.</summary>
        public static NotificationOptions Last { get; private set; }
        public static event Action<NotificationOptions> Shown;

        public Task<INotificationResult> Notify(NotificationOptions options)
        {
            Finish(NotificationAction.Dismissed);
            Last = options;
            Shown?.Invoke(options);
            if (!options.IsClickable)
                return Task.FromResult<INotificationResult>(new NotificationResult { Action = NotificationAction.Timeout });
            _pending = new TaskCompletionSource<INotificationResult>(TaskCreationOptions.RunContinuationsAsynchronously);
            return _pending.Task;
        }

        /// <summary>Taps the last toast; false when there is none waiting for a tap.</summary>
        public static bool Click() => Finish(NotificationAction.Clicked);

        static bool Finish(NotificationAction action)
        {
            var pending = _pending;
            _pending = null;
            return pending != null && pending.TrySetResult(new NotificationResult { Action = action });
        }
    }
}
