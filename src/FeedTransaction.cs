using System;

namespace PerfectPetTransit
{
    /// <summary>
    /// Commits one hand feed so that no food is lost: the item is removed only after the recheck
    /// holds, and it is refunded whenever the consume does not take.
    /// </summary>
    internal static class FeedTransaction
    {
        /// <summary>
        /// Order: recheck, then remove one item (its answer decides; nothing removed fails without a
        /// refund), then the consume callback. The feed counts only if the callback did not throw and
        /// the pet is then no longer hungry; otherwise refund runs. Exceptions come back in
        /// callbackError and are never thrown.
        /// </summary>
        internal static bool Commit(Func<bool> recheck, Func<bool> removeOne, Action consume, Func<bool> satisfied, Action refund, out Exception callbackError)
        {
            callbackError = null;
            try {
                if (!recheck() || !removeOne()) return false;
            } catch (Exception exception) { callbackError = exception; return false; }
            try {
                consume();
                if (satisfied()) return true;
            } catch (Exception exception) { callbackError = exception; }
            try { refund(); } catch (Exception exception) { if (callbackError == null) callbackError = exception; }
            return false;
        }
    }
}
