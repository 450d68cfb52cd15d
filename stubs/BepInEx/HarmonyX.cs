// Stand-in for the one member of HarmonyX, the Harmony that BepInEx ships, that the plug-in calls and
// the Lib.Harmony package lacks: UnpatchSelf, which removes every patch of this Harmony instance.
namespace HarmonyLib
{
    public static class HarmonyXExtensions
    {
        public static void UnpatchSelf(this Harmony harmony) => harmony.UnpatchAll(harmony.Id);
    }
}
