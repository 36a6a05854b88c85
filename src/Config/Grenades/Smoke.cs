/*
 * Configures the smoke grenade: damage, area duration, radius and cooldown. It also sets the
 * movement speed and armor changes given to allies as a buff and to enemies as a debuff.
 */
using BepInEx.Configuration;
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;
using static M4A1Mod.Survivors.M4A1.Utils.SectionNames;

namespace M4A1Mod.Survivors.M4A1.Config.Grenades {
    internal class Smoke {
        private static readonly Entries entries = new Entries(M4A1Mod.Survivors.M4A1.Utils.SectionNames.Grenades.Smoke);

        /// <summary>
        /// 100 means 100% damage.
        /// </summary>
        public static Entry damageCoefficient = entries.Init(
            percentage("Damage"), 100f, "", true
        );

        public static Entry duration = entries.Init(
            seconds("Area effect duration"), 5f, "", true
        );

        // Buff
        public static Entry buffDuration = entries.Init(
            seconds("Smoke buff duration"), 3f, "", true
        );

        /// <summary>
        /// Wrapped in percentage(), so the label ends in "(%)".
        /// </summary>
        public static Entry movespeedMultiplier = entries.Init(
            percentage("Smoke buff movespeed multiplier"),
            150f,
            "Value is the percentage added on top of the usual. For example, 150% means an ally now has (100 + 150 =) 250% of their base movement speed."
        );

        /// <summary>
        /// Not wrapped in percentage(), so this label has no "(%)" even though the value is a
        /// percentage.
        /// </summary>
        public static Entry movespeedMultiplierDebuff = entries.Init(
            "Smoke debuff movespeed multiplier",
            -40f,
            "Value is the percentage added on top of the usual. For example, at -40%, enemies move at (100 - 40 =) 60% of their base movement speed."
        );

        /// <summary>
        /// With RoR2's armor formula armor / (100 + armor), the default of 150 gives 150 / 250 =
        /// 60% damage reduction.
        /// </summary>
        public static Entry armor = entries.Init(
            "Smoke buff armor",
            150f,
            "For reference, Jade Elephant gives you 500 armor, which is 83.33% damage reduction."
        );

        public static Entry armorDebuff = entries.Init(
            "Smoke debuff armor",
            -30f,
            "Armor reduction from multiple smokes do not stack."
        );

        public static Entry radius = entries.Init(
            "Area effect radius", 7f, "", true
        );

        public static Entry cooldown = entries.Init(
            seconds("Cooldown"), 15f, "", true
        );
    }
}
