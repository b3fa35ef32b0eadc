using System;

namespace Mascot_TX
{
    /// <summary>
    /// Clean-up used by Dispose methods.
    /// </summary>
    public static class DeposeHelper
    {
        /// <summary>
        /// Drops every handler subscribed to a delegate field. The field is passed by reference,
        /// because clearing a copy would leave the subscribers in place.
        /// </summary>
        public static void UnregisterEventHandler<T>(ref T eventHandler) where T : class
        {
            eventHandler = null;
        }
    }
}
