/*
 * Exercises carrying pets by ship through wheel slot 4. A following pet is parented to a nearby
 * ship, frozen in place, tied to the mast by a rope and linked to the ship through its ZDO.
 * Species rules, ship capacity and a 10 m reach decide refusals, and disembarking either puts the
 * pet ashore or refuses when no shore is near. The Ship helper finds a spawned ship by its prefab
 * name plus the "(Clone)" suffix Unity gives instantiated copies.
 */
using System.Linq;
using UnityEngine;
using Xunit;

namespace Tests
{
    public class ShipTests : PluginTest
    {
        private Ship Ship(string prefab) => Object.FindObjectsOfType<Ship>().First(ship => ship.name == prefab + "(Clone)");

        [Fact]
        public void BoardingSeatsTheFollowingPetOnDeckTiedToTheMastAndKeepsItThere()
        {
            // The wolf is made to follow before boarding. Once aboard, following is cleared in
            // both the ZDO flag and the MonsterAI target.
            Run("spawn Wolf -1 3", "ship Karve 5 2", "aim Wolf", "key E");
            Assert.Contains("message: Pet secured to the mast", Run("key E LeftShift", "key Alpha4"));
            Character wolf = Pet("Wolf");
            Ship karve = Ship("Karve");
            Assert.Same(karve.transform, wolf.transform.parent);
            Assert.Equal(Zdo(karve).m_uid, Zdo(wolf).GetZDOID("ppt_ship"));
            Assert.False(Zdo(wolf).GetBool("ppt_follow"));
            Assert.Null(wolf.GetComponent<MonsterAI>().GetFollowTarget());
            // The seated height on the Karve is 0.8, compared to two decimals.
            Assert.Equal(.8f, wolf.transform.position.y, 2);
            Rigidbody body = wolf.GetComponent<Rigidbody>();
            // Frozen constraints, gravity off and ignored collisions with the ship's collider keep
            // the pet still on deck.
            Assert.Equal(RigidbodyConstraints.FreezeAll, body.constraints);
            Assert.False(body.useGravity);
            Assert.True(Physics.GetIgnoreCollision(wolf.GetComponent<Collider>(), karve.GetComponentInChildren<Collider>()));
            LineRenderer rope = Assert.Single(Object.FindObjectsOfType<LineRenderer>());
            // The rope runs from 2.1 m above the ship's origin to the point (0, 0.93, 0.42) in the
            // pet's local space.
            Assert.Equal(karve.transform.position + Vector3.up * 2.1f, rope.GetPosition(0));
            Assert.Equal(wolf.transform.TransformPoint(new Vector3(0f, .93f, .42f)), rope.GetPosition(rope.positionCount - 1));
            // Plain E on a pet aboard is refused until it disembarks.
            Assert.Contains("Disembark the pet first", Run("aim Wolf", "key E"));
            // Its AI stays off aboard; when the ship unloads it is let go, and tied on again once it is back.
            Vector3 seat = wolf.transform.position;
            wolf.GetComponent<MonsterAI>().SetFollowTarget(Player.gameObject);
            // Deactivating the ship unparents the pet, and reactivating it reparents the pet at
            // exactly the same seat position.
            karve.gameObject.SetActive(false);
            Run("wait 0.2");
            Assert.Null(wolf.transform.parent);
            karve.gameObject.SetActive(true);
            Run("wait 0.2");
            Assert.Same(karve.transform, wolf.transform.parent);
            Assert.Equal(seat, wolf.transform.position);
        }

        [Fact]
        public void ShipRulesRefuseSpeciesLimitsWeightAndShipsOutOfReach()
        {
            Assert.Contains("This animal cannot travel on this ship", Run("ship Raft 4 0", "spawn Wolf -1 1", "aim Wolf", "key E LeftShift", "key Alpha4"));
            // Each scenario is set 40 m further along z, so ships from the previous one stay
            // beyond the 10 m reach.
            Run("walk 0 40", "ship Karve 4 40", "spawn Boar -1 41", "aim Boar", "key E LeftShift", "key Alpha4", "spawn Boar -1 39", "aim Boar");
            // One boar per Karve; a wolf beside the boar weighs 3 of its 2.
            Assert.Contains("Not enough room on the ship", Run("key E LeftShift", "key Alpha4"));
            Assert.Contains("Not enough room on the ship", Run("spawn Wolf -1 42", "aim Wolf", "key E LeftShift", "key Alpha4"));
            // Only the first boar ends up parented; both refusals leave the other pets off the
            // ship.
            Assert.Single(Character.GetAllCharacters(), pet => pet.transform.parent);
            // The nearest listed ship within 10 m; an unlisted one does not count.
            Assert.Contains("No suitable ship nearby", Run("walk 0 80", "ship Karve 9 80", "ship Longship 3 80", "spawn Wolf -1 81", "aim Wolf", "key E LeftShift", "key Alpha4"));
        }

        [Fact]
        public void DisembarkingLandsThePetOnSafeShoreOrRefusesOutAtSea()
        {
            Run("spawn Wolf -1 3", "ship Karve 5 2", "key E LeftShift", "key Alpha4", "walk 4 0", "aim Wolf");
            // The wolf lands at x ≤ 0, between 3 and 12.2 m from the ship. Its ship ZDOID is
            // cleared, the rope is removed and gravity is back on.
            Assert.Contains("message: Pet disembarked ashore", Run("key E LeftShift", "key Alpha4", "wait 0.2"));
            Character wolf = Pet("Wolf");
            Assert.Null(wolf.transform.parent);
            Assert.True(wolf.transform.position.x <= 0f);
            float distance = Vector3.Distance(wolf.transform.position, Ship("Karve").transform.position);
            Assert.InRange(distance, 3f, 12.2f);
            Assert.Equal(ZDOID.None, Zdo(wolf).GetZDOID("ppt_ship"));
            Assert.Empty(Object.FindObjectsOfType<LineRenderer>());
            Assert.True(wolf.GetComponent<Rigidbody>().useGravity);
            // The ship sails out of reach of land, and there is no shore left.
            Run("walk 0 3", "aim Wolf", "key E LeftShift", "key Alpha4");
            // Setting the ship's transform to x = 30 moves it away from any shore before
            // disembarking is tried.
            Ship("Karve").transform.position = new Vector3(30f, 0f, 2f);
            Run("walk 29 0", "aim Wolf");
            Assert.Contains("No safe shore for disembarking", Run("key E LeftShift", "key Alpha4"));
            Assert.NotNull(wolf.transform.parent);
        }
    }
}
