using System;
using UnityEngine;

namespace PerfectPetTransit
{
    /// <summary>
    /// Poses a player's right arm for a hand feed. Each LateUpdate reads the feed from the player's
    /// ZDO (start tick, food, bite), so the pose looks the same on every client. It puts the bones
    /// back and removes itself once the feed is over, so the next feed gets a new pose.
    /// </summary>
    internal sealed class HandFeedPose : MonoBehaviour
    {
        private static readonly string[] BoneNames = { "RightArm", "RightForeArm", "RightHand" };
        /// <summary>Seconds the arm takes to reach forward.</summary>
        private const float ReachTime = .5f;
        private Player player;
        private Transform[] bones;
        private Quaternion[] restRotations;
        private GameObject food;
        internal string RigDescription => bones == null ? "none" : string.Join(" > ", Array.ConvertAll(bones, bone => bone.name));

        /// <summary>
        /// Finds the right-arm bones by name in the player's hierarchy; false when the skeleton lacks
        /// one of them.
        /// </summary>
        internal bool Prepare(Player player)
        {
            Restore();
            Transform[] found = new Transform[BoneNames.Length];
            foreach (Transform candidate in player.GetComponentsInChildren<Transform>(true))
                for (int index = 0; index < BoneNames.Length; index++)
                    if (!found[index] && candidate.name == BoneNames[index]) found[index] = candidate;
            foreach (Transform bone in found) if (!bone) return false;
            this.player = player;
            bones = found;
            restRotations = Array.ConvertAll(found, bone => bone.localRotation);
            return true;
        }

        private void LateUpdate()
        {
            if (bones == null || !ZNet.instance) return;
            ZNetView view = player ? player.GetComponent<ZNetView>() : null;
            long start = view && view.IsValid() ? view.GetZDO().GetLong(Plugin.FeedStartKey, 0L) : 0L;
            // Ticks are 100 ns. A start of 0 means no feed; a start ahead of this clock counts as 0 s.
            double elapsed = start == 0L ? double.MaxValue : Math.Max(0d, (ZNet.instance.GetTime().Ticks - start) / 1e7);
            if (elapsed >= Plugin.FeedDuration) { Restore(); Destroy(this); return; }
            ZDO zdo = view.GetZDO();
            bool bitten = zdo.GetBool(Plugin.FeedBiteKey, false);
            // The arm reaches forward, holds the food out until the bite, then lowers by the end.
            float reach = bitten
                ? 1f - Mathf.Clamp01((float)(elapsed - Plugin.FeedBiteDelay) / (Plugin.FeedDuration - Plugin.FeedBiteDelay))
                : Mathf.SmoothStep(0f, 1f, (float)elapsed / ReachTime);
            bones[0].localRotation = restRotations[0] * Quaternion.Euler(-75f * reach, 0f, 0f);
            bones[1].localRotation = restRotations[1] * Quaternion.Euler(-15f * reach, 0f, 0f);
            bones[2].localRotation = restRotations[2] * Quaternion.Euler(0f, 0f, 80f * reach);
            ShowFood(bitten ? "" : zdo.GetString(Plugin.FeedFoodKey, ""));
        }

        /// <summary>Puts the named food in the hand, or takes it away for an empty name.</summary>
        private void ShowFood(string name)
        {
            if (food && food.name == name) return;
            if (food) Destroy(food);
            food = null;
            if (string.IsNullOrEmpty(name)) return;
            food = new GameObject(name);
            food.transform.SetParent(bones[2], false);
            food.transform.localPosition = new Vector3(0f, -.08f, .04f);
        }

        private void Restore()
        {
            if (bones != null) for (int index = 0; index < bones.Length; index++) if (bones[index]) bones[index].localRotation = restRotations[index];
            ShowFood("");
        }

        private void OnDestroy() => Restore();
    }
}
