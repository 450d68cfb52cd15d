/*
 * Tests the follow command. One press of the pet menu key makes the pet follow: its ZDO flag and
 * owner are set, the AI targets the player, and a minimap pin tracks it. A second press makes it
 * stay and clears all of these. A large pet instead follows a separate goal object kept 5.5 m from
 * the player.
 */
using System.Linq;
using UnityEngine;
using UnityEngine.UI;
using Xunit;

namespace Tests
{
    public class FollowTests : PluginTest
    {
        [Fact]
        public void FollowSetsTheTargetAndAPinAndStayClearsThem()
        {
            Assert.Contains("message: Pet is following you", Run("spawn Wolf 0 3", "key E LeftShift", "key Alpha1"));
            Character wolf = Pet("Wolf");
            Assert.True(Zdo(wolf).GetBool("ppt_follow"));
            Assert.Equal(Player.GetZDOID(), Zdo(wolf).GetZDOID("ppt_follow_owner"));
            Assert.Same(Player.gameObject, wolf.GetComponent<MonsterAI>().GetFollowTarget());
            Run("walk 0 -8", "wait 3");
            // The player ends at z -8 and the wolf stops at -5.5, 2.5 m behind; the check is to 2
            // decimal places.
            Assert.Equal(-5.5f, wolf.transform.position.z, 2);
            Minimap.PinData pin = Assert.Single(Minimap.instance.m_pins);
            Assert.Equal(wolf.transform.position, pin.m_pos);
            Assert.Equal("#8C8C96", Hex(pin.m_icon.texture));
            Assert.Equal(2.1f, pin.m_iconElement.rectTransform.localScale.x, 3);
            Assert.Contains("message: Pet is staying here", Run("key E LeftShift", "key Alpha1"));
            Assert.False(Zdo(wolf).GetBool("ppt_follow"));
            Assert.Null(wolf.GetComponent<MonsterAI>().GetFollowTarget());
            Assert.Empty(Minimap.instance.m_pins);
            Assert.Empty(Minimap.instance.GetComponentsInChildren<Image>());
        }

        [Fact]
        public void LargePetsFollowAPointFiveAndAHalfMetresFromThePlayer()
        {
            Run("spawn Moose -4 0", "aim Moose", "key E", "wait 0.2");
            GameObject goal = Pet("Moose").GetComponent<MonsterAI>().GetFollowTarget();
            Assert.StartsWith("PPT_FollowDistance_", goal.name);
            // With the moose at x -4, the goal lies on its side, 5.5 m from the player. The
            // vectors are compared as formatted text, not as exact floats.
            Assert.Equal(new Vector3(-5.5f, 0f, 0f).ToString(), goal.transform.position.ToString());
            Run("walk 0 -20", "wait 4");
            Assert.Equal(5.5f, Vector3.Distance(goal.transform.position, Player.transform.position), 2);
            Vector3 moose = Pet("Moose").transform.position;
            Run(System.FormattableString.Invariant($"walk {moose.x} {moose.z - 3f}"), "aim Moose", "key E", "wait 0.2");
            // Stopping the follow destroys the goal, and a destroyed Object converts to false.
            Assert.False(goal);
        }
    }
}
