/*
 * Verifies what loading sets up and what disposing the world tears down. It covers the icon log
 * lines, Harmony patches on hover, interact, input, attack, menu and AI methods, and both wheels'
 * slice artwork. It then boards a boar, sets a wolf following and starts a hand feed. After
 * World.Dispose, the rope, minimap pin and hand prop must be gone, the plugin's Harmony patches
 * removed and the boar's physics restored.
 */
using System.Linq;
using HarmonyLib;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class LoadTests : PluginTest
    {
        [Fact]
        public void LoadsArtAndPatchesAndUnloadReleasesWhatItHeld()
        {
            Assert.Contains("[Info   : Perfect Pet Transit] Perfect Pet Transit 0.9.5 loaded; animated sector buttons", Log);
            // Five follower map icons and six stone icons are logged, one per line.
            Assert.Equal(5, Log.Split('\n').Count(line => line.Contains("Follower map icon loaded")));
            Assert.Equal(6, Log.Split('\n').Count(line => line.Contains("Stone icon loaded")));
            string[] patched = Harmony.GetAllPatchedMethods().Select(method => method.DeclaringType.Name + "." + method.Name).ToArray();
            foreach (string method in new[] { "Tameable.GetHoverText", "Tameable.Interact", "Player.SetMouseLook", "Player.PlayerAttackInput",
                "Humanoid.StartAttack", "Menu.Update", "BaseAI.UpdateAI", "MonsterAI.UpdateAI" }) Assert.Contains(method, patched);
            // Both wheels' artwork: the five and the six slices are drawn.
            Run("spawn Wolf 0 3", "spawn Lox -3 0", "aim Wolf", "key E LeftShift");
            Assert.Equal(5, Drawn("#3A3028"));
            Run("key Escape", "wait 0.2", "aim Lox", "key E LeftShift");
            Assert.Equal(6, Drawn("#3A3028"));
            Run("key Escape", "wait 0.2");

            // A pet aboard with its rope, a following pet with its pin, and a feed with its pose.
            Run("spawn Boar -1 3", "ship Karve 5 3", "aim Boar", "key E LeftShift", "key Alpha4", "aim Wolf", "key E", "wait 0.3",
                "give RawMeat", "aim Wolf", "key E LeftShift", "key Alpha5", "wait 0.5");
            // After boarding via slot 4, following via E and feeding RawMeat via slot 5, these
            // checks hold. The boar is parented to the ship, exactly one LineRenderer rope and one
            // minimap pin exist, and one object sits under the player's RightHand bone.
            Character boar = Pet("Boar");
            Assert.NotNull(boar.transform.parent);
            Assert.Single(Object.FindObjectsOfType<LineRenderer>());
            Assert.Single(Minimap.instance.m_pins);
            Transform hand = Player.GetComponentsInChildren<Transform>().Single(bone => bone.name == "RightHand");
            Assert.Equal(1, hand.childCount);
            // Disposing the world must undo each of those effects and leave nothing patched under
            // the plugin's Harmony id.
            World.Dispose();

            Assert.False(Harmony.HasAnyPatches("perfect.pet.transit"));
            Assert.Null(boar.transform.parent);
            Assert.True(boar.GetComponent<Rigidbody>().useGravity);
            Assert.Equal(RigidbodyConstraints.None, boar.GetComponent<Rigidbody>().constraints);
            Assert.Empty(Object.FindObjectsOfType<LineRenderer>());
            Assert.Empty(Minimap.instance.m_pins);
            Assert.Equal(0, hand.childCount);
            // The right-hand item is back. The hand-feed start stamp on the player's ZDO reads 0
            // rather than the -1 default, so it was written back to zero rather than removed.
            Assert.NotNull(Player.m_rightItem);
            Assert.Equal(0L, Zdo(Player).GetLong("ppt_handfeed_start", -1L));
            // Only the wheel's pointer stays; the icons and the wheel's artwork are released.
            Assert.All(Resources.FindObjectsOfTypeAll<Texture2D>(), texture => Assert.Equal("#F0E6D2", Hex(texture)));
            // No error line may appear in the log across load, use and unload.
            Assert.DoesNotContain("[Error", Log);
        }
    }
}
