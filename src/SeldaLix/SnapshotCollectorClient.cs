using System;

namespace SeldaLix
{
    public static class SnapshotCollectorClient
    {
        /// <summary>
        /// The running session's id, sent with every usage event.
        /// </summary>
        public static readonly Guid sessionId = Guid.NewGuid();
    }
}
