/*
 * Checks the hover prompt and plain E interaction on tamed pets. Wolves and rideables get a Follow
 * or Stay line plus an Interaction menu line, boars get Pet, and other species such as the deer
 * keep the game's bolded text. Pressing E toggles the ppt_follow flag stored on the pet's ZDO.
 */
using Xunit;

namespace Tests
{
    public class HoverAndInteractTests : PluginTest
    {
        [Fact]
        public void HoverPromptReplacesTheGameLinesByFollowStateAndSpecies()
        {
            Run("spawn Wolf 0 3", "aim Wolf");
            string wolf = Pet("Wolf").GetComponent<Tameable>().GetHoverText();
            Assert.Equal("Wolf ( Tame, Hungry )\n[<color=yellow>E</color>] Follow\n[<color=yellow>Shift + E</color>] Interaction menu", wolf);
            // Pressing E makes the wolf follow, so the first prompt line flips from Follow to
            // Stay.
            Run("key E");
            Assert.Contains("[<color=yellow>E</color>] Stay", Pet("Wolf").GetComponent<Tameable>().GetHoverText());
            Run("spawn Boar 2 3", "spawn Deer -2 3");
            Assert.Equal("Boar ( Tame, Hungry )\n[<color=yellow>E</color>] Pet\n[<color=yellow>Shift + E</color>] Interaction menu",
                Pet("Boar").GetComponent<Tameable>().GetHoverText());
            // Other species keep the game's own text.
            Assert.Equal("Deer ( Tame, Hungry )\n[<color=yellow><b>E</b></color>] Pet\n[<color=yellow><b>Shift + E</b></color>] Rename",
                Pet("Deer").GetComponent<Tameable>().GetHoverText());
            // While the interaction wheel opened by Shift + E is showing, the wolf's hover text is
            // empty.
            Run("key E LeftShift");
            Assert.Equal("", Pet("Wolf").GetComponent<Tameable>().GetHoverText());
        }

        [Fact]
        public void EToggleFollowForWolvesAndRideablesAndLeavesBoarsToTheGame()
        {
            Run("spawn Wolf 0 3", "spawn Boar 2 2", "spawn Lox -4 2", "aim Wolf");
            Assert.Contains("message: Pet is following you", Run("key E"));
            Assert.True(Zdo(Pet("Wolf")).GetBool("ppt_follow"));
            Assert.Contains("message: Pet is staying here", Run("key E"));
            Assert.False(Zdo(Pet("Wolf")).GetBool("ppt_follow"));
            string boar = Run("aim Boar", "key E");
            Assert.Contains("message: Boar loves you", boar);
            // The boar's E goes to the game's own pet interaction, so its follow flag is never
            // set.
            Assert.False(Zdo(Pet("Boar")).GetBool("ppt_follow"));
            // The Lox is treated like the wolf here, and the same E starts following.
            Assert.Contains("message: Pet is following you", Run("aim Lox", "key E"));
            // E with Alt held, the game's alternate interact, opens the wheel.
            Assert.Contains("Opened pet wheel for Boar, actions=5", Run("aim Boar", "key E LeftAlt"));
        }
    }
}
