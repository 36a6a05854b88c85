/*
 * Holds the dummy link respawn timings in seconds: how long invincibility lasts and how long
 * respawn sickness lasts.
 */
using BepInEx.Configuration;
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;
using static M4A1Mod.Survivors.M4A1.Utils.SectionNames.DummyLink;

namespace M4A1Mod.Survivors.M4A1.Config.DummyLink {
    internal class Passive {
        private static readonly Entries entries = new Entries(M4A1Mod.Survivors.M4A1.Utils.SectionNames.DummyLink.Passive);

        /// <summary>
        /// The label becomes "Respawn Invincibility Time (s)" through seconds().
        /// </summary>
        public static Entry respawnInvincibilityTime = entries.Init(
            seconds("Respawn Invincibility Time"), 3f,
            "This does not activate until after respawn."
        );

        public static Entry respawnSicknessTime = entries.Init(
            seconds("Respawn Sickness"), 20f,
            "How long M4A1 cannot use her grenades, particle cannon, or summon new dummy links."
        );
    }
}
