/*
 * Covers wheel slot 2 on two species. On a Lox it fits a carried SaddleLox, and once saddled it
 * offers Remove saddle, which puts the saddle back in the inventory. On a wolf it opens the game's
 * text input to rename the pet.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class SaddleAndRenameTests : PluginTest
    {
        [Fact]
        public void SaddleSlotFitsTheCarriedSaddleAndTakesItOffAgain()
        {
            Run("spawn Lox -3 1", "aim Lox");
            Assert.Contains("message: No suitable saddle in inventory", Run("key E LeftShift", "key Alpha2"));
            Run("give SaddleLox", "key E LeftShift", "key Alpha2");
            Tameable lox = Pet("Lox").GetComponent<Tameable>();
            Assert.True(lox.HaveSaddle());
            Assert.Equal(0, Count("SaddleLox"));
            // The pointer is moved over the slot first, so the wheel shows the Remove saddle label
            // before the click runs it.
            Run("key E LeftShift", "mouse 11.26 6.5");
            Assert.Contains("Remove saddle", GUI.Drawn.Select(record => record.Text));
            Run("click");
            Assert.False(lox.HaveSaddle());
            Assert.Equal(1, Count("SaddleLox"));
        }

        [Fact]
        public void RenameOpensTheGameTextInputOnTheNextFrameAndTheTypedNameIsShown()
        {
            Run("spawn Wolf 0 3", "key E LeftShift");
            // The text input is deferred: the key press alone opens nothing, and one 0.034 s frame
            // later it appears with a 20-character limit.
            Assert.DoesNotContain("text input", Run("key Alpha2"));
            Assert.Contains("text input: Rename (20 characters)", Run("wait 0.034"));
            Run("type Walter", "key E LeftShift");
            Assert.Contains("Walter", GUI.Drawn.Select(record => record.Text));
            // The typed name is drawn on the reopened wheel and returned as the pet's hover name.
            Assert.Equal("Walter", Pet("Wolf").GetHoverName());
            // A name holding "alt" is no key hint: the hover text keeps it.
            Run("key Escape");
            Assert.StartsWith("Walter ( Tame", Pet("Wolf").GetComponent<Tameable>().GetHoverText());
        }
    }
}
