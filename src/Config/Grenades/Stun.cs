/*
 * Configures the stun grenade's damage percentage (default 200), effect radius (12) and cooldown
 * (5 seconds) under the stun grenade section.
 */
using BepInEx.Configuration;
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;
using static M4A1Mod.Survivors.M4A1.Utils.SectionNames;

namespace M4A1Mod.Survivors.M4A1.Config.Grenades {
    internal static class Stun {
        private static readonly Entries entries = new Entries(M4A1Mod.Survivors.M4A1.Utils.SectionNames.Grenades.Stun);

        /// <summary>
        /// The only entry here that passes false as its last argument.
        /// </summary>
        public static Entry damageCoefficient = entries.Init(
            percentage("Damage"), 200f, "", false
        );

        public static Entry radius = entries.Init(
            "Effect Radius", 12f, "", true
        );

        public static Entry cooldown = entries.Init(
            seconds("Cooldown"), 5f, "", true
        );
    }
}
