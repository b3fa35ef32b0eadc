// Stand-in for ToastNotificationManagerCompat of Microsoft.Toolkit.Uwp.Notifications. The
// registry's package (7.1.3) does not restore for net48 here: it needs
// Microsoft.Windows.SDK.Contracts, which no registry here serves. The notifier it returns is the
// Windows stand-in's, which reports every toast as failed (no Windows toasts in this build).
using Windows.UI.Notifications;

namespace Microsoft.Toolkit.Uwp.Notifications
{
    /// <summary>
    /// Toast access for desktop apps.
    /// </summary>
    public static class ToastNotificationManagerCompat
    {
        public static ToastNotifier CreateToastNotifier()
        {
            return new ToastNotifier();
        }
    }
}
