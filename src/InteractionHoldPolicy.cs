namespace PerfectPetTransit
{
    /// <summary>
    /// Decides whether a pet's AI stays paused for a player's wheel or feed. The holder refreshes the
    /// deadline 2 s ahead every .5 s, so a hold that is no longer refreshed ends by itself.
    /// </summary>
    internal static class InteractionHoldPolicy
    {
        /// <summary>
        /// True only on the client that owns the pet, while a holder is set, the pet is tamed and
        /// alive, and the network time is still before the deadline.
        /// </summary>
        internal static bool Active(long now, long holdUntil, bool isOwner, bool hasHolder, bool tamed, bool dead) =>
            isOwner && hasHolder && tamed && !dead && now < holdUntil;
    }
}
