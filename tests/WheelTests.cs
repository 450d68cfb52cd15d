/*
 * Tests the pet wheel opened by Shift + E on the aimed pet or the best-aligned one nearby. Opening
 * writes a hold, made of a holder ZDOID and expiry ticks, onto the pet's ZDO. It also confines and
 * hides the cursor, and swallows mouse look, attacks and Escape until three frames after closing.
 * Other tests cover the drawn art, labels and pointer, which slot a pointer position or number key
 * runs on the five- and six-slot wheels, what closes the wheel, and how the hold stops and later
 * releases a following pet.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class WheelTests : PluginTest
    {
        [Fact]
        public void ShiftEOpensTheWheelAndHoldsThePetAndBlocksGameInputUntilThreeFramesAfter()
        {
            // Not aimed: the camera ray misses, and the best-aligned pet within 7 m is taken.
            Run("spawn Wolf 0 3");
            Assert.Contains("Opened pet wheel for Wolf, actions=5", Run("key E LeftShift"));
            Assert.Equal(Player.GetZDOID(), Zdo(Pet("Wolf")).GetZDOID("ppt_interaction_holder"));
            // The hold's expiry is stored as ticks of the network clock and lies in the future
            // while the wheel is open.
            Assert.True(Zdo(Pet("Wolf")).GetLong("ppt_interaction_until") > ZNet.instance.GetTime().Ticks);
            Assert.Equal(CursorLockMode.Confined, Cursor.lockState);
            Assert.False(Cursor.visible);
            Quaternion view = Player.transform.rotation;
            Run("mouse 0 3");
            // Mouse movement while the wheel is open leaves the view rotation unchanged, and a
            // click produces no attack.
            Assert.True(view == Player.transform.rotation);
            Assert.DoesNotContain("attack", Run("click"));
            // Escape closes the wheel; the three frames after it still keep Escape from the game's menu.
            Assert.DoesNotContain("game menu", Run("key Escape", "key Escape", "wait 0.033", "key Escape"));
            Assert.False(WheelOpen);
            Assert.Equal(ZDOID.None, Zdo(Pet("Wolf")).GetZDOID("ppt_interaction_holder"));
            Assert.Contains("game menu: open", Run("key Escape"));
            Assert.Contains("Player: attack", Run("click"));
            Run("mouse 10 0");
            Assert.False(view == Player.transform.rotation);
            // Reopening on the Lox after Escape and a wait gives six actions, one more than the
            // wolf's five.
            Assert.Contains("actions=6", Run("spawn Lox -3 0", "aim Lox", "key Escape", "wait 0.2", "key E LeftShift"));
        }

        [Fact]
        public void WheelDrawsArtIconsPortraitStatusAndPointerAndHoverPlaysTheSoundOnce()
        {
            Run("spawn Wolf 0 3 pregnant", "key E LeftShift");
            // The wheel background is 760 px wide. Five slices are drawn, one of each icon colour,
            // plus one #8C8C96 draw that vanishes once a slot is hovered.
            Assert.Equal(760, GUI.Drawn[0].Rect.width);
            Assert.Equal(5, Drawn("#3A3028"));
            foreach (string icon in new[] { "#3CA050", "#C09A2F", "#B03A3A", "#2F6FC0", "#D07020" }) Assert.Equal(1, Drawn(icon));
            Assert.Equal(1, Drawn("#8C8C96"));
            Assert.Equal(new[] { "Wolf", "Hungry", "Pregnant" }, GUI.Drawn.Where(record => record.Text != null).Select(record => record.Text));
            // With no slot hovered, the pointer is a 28 by 36 rect at screen centre (960, 540) and
            // is drawn last.
            Assert.Equal(new Rect(960, 540, 28, 36).ToString(), GUI.Drawn.Last().Rect.ToString());
            // Slot 1 on the five-slot wheel is Rename.
            string entered = Run("mouse 12.36 4.02", "wait 0.3");
            Assert.Single(entered.Split('\n'), line => line.StartsWith("sound: gui_click"));
            Assert.Contains("Rename", GUI.Drawn.Where(record => record.Text != null).Select(record => record.Text));
            Assert.Equal(0, Drawn("#8C8C96"));
            // Hovering slot 1 moves the pointer to (1207.2, 459.6). The click sound plays once in
            // 0.3 s, and again after the pointer leaves and returns.
            Assert.Equal(new Rect(1207.2f, 459.6f, 28, 36).ToString(), GUI.Drawn.Last().Rect.ToString());
            Assert.Contains("sound: gui_click", Run("mouse -12.36 -4.02", "mouse 12.36 4.02"));
        }

        [Fact]
        public void ClicksAndKeysRunTheSlotUnderThePointerOnBothWheels()
        {
            Run("spawn Wolf 0 3", "spawn Lox -3 1", "aim Wolf", "key E LeftShift");
            // The hole and outside the ring run nothing.
            Assert.Equal("", Run("mouse 0 3", "click", "mouse 0 22", "click"));
            Assert.True(WheelOpen);
            // Slot 3 of five is Ship.
            Assert.Contains("No suitable ship nearby", Run("mouse 0 -25", "mouse -7.64 -10.52", "click"));
            Assert.False(WheelOpen);
            Assert.Contains("text input", Run("key E LeftShift", "key Alpha2", "wait 0.1"));
            Assert.DoesNotContain("message", Run("type Fang", "key E LeftShift", "key Alpha6", "key Alpha3", "wait 0.2"));
            Assert.False(WheelOpen);
            // On the six-slot wheel slot 3 is Rename and key 2 is Saddle.
            Assert.Contains("text input", Run("aim Lox", "key E LeftShift", "mouse 0 -13", "click", "wait 0.1"));
            Assert.Contains("No suitable saddle in inventory", Run("type Tusk", "key E LeftShift", "key Alpha2"));
            Assert.Contains("Pet is following you", Run("key E LeftShift", "key Alpha1"));
        }

        [Fact]
        public void EscapeDeathUntamingOrWalkingAwayClosesTheWheel()
        {
            Run("spawn Wolf 0 3", "key E LeftShift", "key Escape");
            Assert.False(WheelOpen);
            Run("wait 0.2", "key E LeftShift");
            Assert.True(WheelOpen);
            // Walking 2.5 m back closes the wheel, and so do untaming and death, each checked
            // after a 0.1 s wait.
            Run("walk 0 -2.5", "wait 0.1");
            Assert.False(WheelOpen);
            Run("walk 0 0", "key E LeftShift");
            Pet("Wolf").SetTamed(false);
            Run("wait 0.1");
            Assert.False(WheelOpen);
            Pet("Wolf").SetTamed(true);
            Run("key E LeftShift");
            Pet("Wolf").SetHealth(0f);
            Run("wait 0.1");
            Assert.False(WheelOpen);
        }

        [Fact]
        public void HoldStopsThePetWhileTheWheelIsOpenAndLapsesTwoSecondsAfterItsLastRefresh()
        {
            // The wolf follows, the player steps 2 m back and the wheel opens; the pet's z then
            // stays fixed for a second while the hold is held.
            Run("spawn Wolf 0 3", "aim Wolf", "key E", "walk 0 -2", "key E LeftShift");
            float held = Pet("Wolf").transform.position.z;
            Run("wait 1");
            Assert.Equal(held, Pet("Wolf").transform.position.z, 3);
            Run("key Escape", "wait 1");
            // After Escape the pet resumes following and settles at z = 0.5.
            Assert.Equal(.5f, Pet("Wolf").transform.position.z, 2);
            // A hold left by another player who stopped refreshing it.
            Zdo(Pet("Wolf")).Set("ppt_interaction_holder", new ZDOID(2L, 7U));
            Zdo(Pet("Wolf")).Set("ppt_interaction_until", ZNet.instance.GetTime().Ticks + System.TimeSpan.TicksPerSecond * 2L);
            // The foreign hold expires 2 s after it was written. At 1.9 s the pet still stands,
            // and by 2.4 s it has followed the player past z = 0.
            Run("walk 0 -5", "wait 1.9");
            Assert.Equal(.5f, Pet("Wolf").transform.position.z, 2);
            Run("wait 0.5");
            Assert.True(Pet("Wolf").transform.position.z < 0f);
        }
    }
}
