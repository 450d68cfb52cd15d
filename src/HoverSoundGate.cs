namespace PerfectPetTransit
{
    /// <summary>
    /// Lets the wheel's button sound play once as the pointer enters a slot. Leaving to no slot and
    /// coming back plays it again; a fast sweep across slots does not stack sounds.
    /// </summary>
    internal sealed class HoverSoundGate
    {
        /// <summary>Shortest time between two sounds, in seconds.</summary>
        private const float MinimumInterval = .06f;
        private int lastSelected = -1;
        private float lastPlayed = float.NegativeInfinity;
        /// <summary>Called on each opening of the wheel.</summary>
        internal void Reset() { lastSelected = -1; lastPlayed = float.NegativeInfinity; }
        /// <summary>selected is the hovered slot, or -1 for none.</summary>
        internal bool Enter(int selected, float time)
        {
            if (selected == lastSelected) return false;
            lastSelected = selected;
            if (selected < 0 || time - lastPlayed < MinimumInterval) return false;
            lastPlayed = time;
            return true;
        }
    }
}
