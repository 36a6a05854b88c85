/*
 * Declares the grenade settings shared by every grenade type: when the cooldown starts, how far a
 * grenade can be thrown, and the delay range for dummy grenade throws.
 */
using BepInEx.Configuration;
using EntityStates;
using M4A1Mod.Survivors.M4A1.Utils;
using R2API;
using RiskOfOptions;
using RiskOfOptions.Options;
using On.RoR2.UI;
using RoR2.UI;
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;

namespace M4A1Mod.Survivors.M4A1.Config.Grenades
{
    static class General
    {
        private static readonly Entries entries = new Entries(SectionNames.Grenades.General);
        public static Entry onlyStartCooldownOnThrow = entries.Init("Start Cooldown only on throw", true, "If left off, the cooldown will proceed while she's aiming", true);
        public static Entry maxThrowingDistance = entries.Init("Max Throwing Distance", 128f, "");
        /// <summary>
        /// Stored exactly as entered. Constants.Grenades.General clamps this and the maximum, so a
        /// minimum of -1 with a maximum of 0.5 reads back as 0 to 0.5.
        /// </summary>
        public static Entry minDummyGrenadeStaggerTime = entries.Init("Min grenade throw stagger delay", 0f, "Lower bound of the delay time to follow a grenade throw command. Negative values are treated as a zero delay.");
        public static Entry maxDummyGrenadeStaggerTime = entries.Init("Max grenade throw stagger delay", 1f, "Upper bound of the delay time to follow a grenade throw command. Values less than the minimum are treated as the same.");
    }
}
