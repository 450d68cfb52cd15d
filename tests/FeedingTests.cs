/*
 * Tests hand feeding through the plugin test harness. Run takes scripted commands for spawning,
 * giving items, keys, walking and waiting, and returns the log text that the assertions search.
 * One test follows a feed from the key press through the held food and the bite to the arm's
 * return to rest. Another covers refusals, a cancel and a failing consume, and the last poses
 * another player only from fields in their ZDO.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class FeedingTests : PluginTest
    {
        /// <summary>
        /// Single throws unless exactly one Transform under the player has that name, so a
        /// duplicated or missing bone fails the test.
        /// </summary>
        private Transform Bone(Player player, string name) => player.GetComponentsInChildren<Transform>().Single(bone => bone.name == name);

        [Fact]
        public void FeedHoldsTheFoodOutAndConsumesOneItemAtTheBite()
        {
            Run("spawn Wolf 0 2", "give RawMeat 3", "key E LeftShift");
            Quaternion rest = Bone(Player, "RightArm").localRotation;
            Assert.Contains("Hand feeding: Wolf <- RawMeat; arm=RightArm > RightForeArm > RightHand", Run("key Alpha5", "wait 1.5"));
            Character wolf = Pet("Wolf");
            // While the food is held out, the hand item is unequipped and a RawMeat object hangs
            // under RightHand, yet all 3 are still counted: nothing is used before the bite.
            Assert.Null(Player.m_rightItem);
            Assert.Equal("RawMeat", Bone(Player, "RightHand").GetChild(0).name);
            Assert.False(rest == Bone(Player, "RightArm").localRotation);
            Assert.NotEqual(0L, Zdo(Player).GetLong("ppt_handfeed_start"));
            Assert.Equal(3, Count("RawMeat"));
            Assert.True(wolf.GetComponent<Tameable>().IsHungry());
            // At 1.5 s the wolf is still hungry and 0.6 s later it has eaten, so the bite falls
            // between 1.5 and 2.1 s after the key press.
            string bite = Run("wait 0.6");
            Assert.Contains("message: Your pet ate from your hand", bite);
            Assert.Contains("Wolf(Clone) animation: consume", bite);
            Assert.Equal(2, Count("RawMeat"));
            Assert.False(wolf.GetComponent<Tameable>().IsHungry());
            Assert.True(Zdo(Player).GetBool("ppt_handfeed_bite"));
            Assert.Equal(0, Bone(Player, "RightHand").childCount);
            Run("wait 1");
            Assert.Equal(0L, Zdo(Player).GetLong("ppt_handfeed_start"));
            Assert.True(rest == Bone(Player, "RightArm").localRotation);
            Assert.NotNull(Player.m_rightItem);
            Assert.Equal(ZDOID.None, Zdo(wolf).GetZDOID("ppt_interaction_holder"));
            Assert.Contains("message: Your pet is already fed", Run("key E LeftShift", "key Alpha5"));
        }

        [Fact]
        public void FeedIsRefusedOrCancelledWithoutLosingFood()
        {
            Run("spawn Wolf 0 2", "give Carrot");
            Assert.Contains("message: No suitable food in your inventory", Run("key E LeftShift", "key Alpha5"));
            Run("give RawMeat 2", "walk 0 -1.5");
            // The same request is refused after walking to 0 -1.5 and accepted at 0 0, which is
            // nearer the wolf spawned at 0 2.
            Assert.Contains("message: Move closer to your pet", Run("key E LeftShift", "key Alpha5"));
            Run("walk 0 0", "key E LeftShift", "key Alpha5", "wait 1");
            Assert.Contains("message: Feeding cancelled", Run("walk 0 -0.5", "wait 0.1"));
            Assert.Equal(2, Count("RawMeat"));
            Assert.Equal(0, Bone(Player, "RightHand").childCount);
            // A consume that does not take: the item comes back.
            MonsterAI ai = Pet("Wolf").GetComponent<MonsterAI>();
            // With the callback cleared, the bite fails: the test expects the warning, the
            // message, both RawMeat still counted and the wolf still hungry.
            ai.m_onConsumedItem = null;
            string failed = Run("walk 0 0", "key E LeftShift", "key Alpha5", "wait 2.2");
            Assert.Contains("message: Could not feed your pet", failed);
            Assert.Contains("[Warning: Perfect Pet Transit] Hand feeding callback: System.InvalidOperationException: Missing consume callback", failed);
            Assert.Equal(2, Count("RawMeat"));
            Assert.True(Pet("Wolf").GetComponent<Tameable>().IsHungry());
        }

        [Fact]
        public void AnotherPlayersFeedIsPosedFromTheirZdo()
        {
            GameObject remote = new GameObject("Remote");
            remote.AddComponent<ZNetView>();
            Player other = remote.AddComponent<Player>();
            Zdo(other).Set("ppt_handfeed_food", "DeerMeat");
            Zdo(other).Set("ppt_handfeed_bite", false);
            // A start of the current network time makes the feed look just begun. Setting bite
            // hides the food, and about 3.2 s after the start the arm is back at identity.
            Zdo(other).Set("ppt_handfeed_start", ZNet.instance.GetTime().Ticks);
            Run("wait 1");
            Assert.Equal("DeerMeat", Bone(other, "RightHand").GetChild(0).name);
            Zdo(other).Set("ppt_handfeed_bite", true);
            Run("wait 0.2");
            Assert.Equal(0, Bone(other, "RightHand").childCount);
            Run("wait 2");
            Assert.True(Quaternion.identity == Bone(other, "RightArm").localRotation);
        }
    }
}
