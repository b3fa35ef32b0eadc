// Stand-in for the toast types of Windows.UI.Notifications of the Windows Runtime, which a net48
// build cannot reference here. GetTemplateContent gives the real ToastImageAndText02 template.
// Windows toasts cannot be shown from this build, so ToastNotifier.Show shows nothing and raises
// the notification's Failed event with an error saying so; Activated and Dismissed are never
// raised.
using System;
using Windows.Data.Xml.Dom;
using Windows.Foundation;

namespace Windows.UI.Notifications
{
    /// <summary>
    /// Toast templates.
    /// </summary>
    public enum ToastTemplateType
    {
        /// <summary>
        /// An image, a bold text line and a wrapped text line.
        /// </summary>
        ToastImageAndText02 = 1
    }

    /// <summary>
    /// Creates toast content.
    /// </summary>
    public static class ToastNotificationManager
    {
        /// <summary>
        /// A new document holding the template: one image element and two text elements.
        /// </summary>
        public static XmlDocument GetTemplateContent(ToastTemplateType type)
        {
            XmlDocument document = new XmlDocument();
            document.Document.LoadXml("<toast><visual><binding template=\"" + type + "\">"
                + "<image id=\"1\" src=\"\"/><text id=\"1\"></text><text id=\"2\"></text>"
                + "</binding></visual></toast>");
            return document;
        }
    }

    /// <summary>
    /// A toast built from its XML content.
    /// </summary>
    public class ToastNotification
    {
        /// <summary>
        /// The content is not kept: no toast is ever shown from it.
        /// </summary>
        public ToastNotification(XmlDocument content)
        {
        }

#pragma warning disable CS0067 // Activated and Dismissed are never raised: no toast is shown.
        public event TypedEventHandler<ToastNotification, object> Activated;

        public event TypedEventHandler<ToastNotification, ToastDismissedEventArgs> Dismissed;

#pragma warning restore CS0067

        public event TypedEventHandler<ToastNotification, ToastFailedEventArgs> Failed;

        internal void OnFailed(Exception error)
        {
            Failed?.Invoke(this, new ToastFailedEventArgs(error));
        }
    }

    /// <summary>
    /// Arguments of ToastNotification.Dismissed.
    /// </summary>
    public class ToastDismissedEventArgs
    {
    }

    /// <summary>
    /// Arguments of ToastNotification.Failed.
    /// </summary>
    public class ToastFailedEventArgs
    {
        internal ToastFailedEventArgs(Exception errorCode)
        {
            ErrorCode = errorCode;
        }

        public Exception ErrorCode { get; private set; }
    }

    /// <summary>
    /// Shows toasts.
    /// </summary>
    public class ToastNotifier
    {
        internal ToastNotifier()
        {
        }

        /// <summary>
        /// Windows toasts are not available to this build: raises the notification's Failed event.
        /// </summary>
        public void Show(ToastNotification notification)
        {
            notification.OnFailed(new PlatformNotSupportedException("Windows toast notifications are not available in this build."));
        }
    }
}
