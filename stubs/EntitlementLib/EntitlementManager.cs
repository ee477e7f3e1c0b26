// Stand-in for the product's licence library (EntitlementLib), which can't be had here: only the
// member that this library calls. The host program subscribes to the event.
using System;

namespace EntitlementLib
{
    public static class EntitlementManager
    {
        /// <summary>
        /// Raised by Utils when a web request fails on the network.
        /// </summary>
        public static Action NetSocketEvent;
    }
}
