/*
 * Reads the shared grenade settings and clamps the dummy stagger delay range.
 */
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Constants.Grenades
{
    static class General
    {
        public static bool onlyStartCooldownOnThrow => Config.Entry.get<bool>(Config.Grenades.General.onlyStartCooldownOnThrow);
        public static float maxThrowingDistance => Config.Entry.get<float>(Config.Grenades.General.maxThrowingDistance);
        public static float minDummyGrenadeStaggerTime => Mathf.Max(Config.Entry.get<float>(Config.Grenades.General.minDummyGrenadeStaggerTime), 0);
        /// <summary>
        /// Compared against the already-clamped minimum, so the maximum never falls below it. A
        /// minimum of -1 with a maximum of 0.5 gives 0 to 0.5, and a minimum of 2 with a maximum of
        /// 1 reads 2 for both.
        /// </summary>
        public static float maxDummyGrenadeStaggerTime => Mathf.Max(Config.Entry.get<float>(Config.Grenades.General.maxDummyGrenadeStaggerTime), minDummyGrenadeStaggerTime);
    }
}
