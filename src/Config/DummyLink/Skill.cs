/*
 * Declares the dummy link skill's tuning: the deploy cap, stock cap, recharge time and forced gap
 * between spawns. It also sets the fractional stocks granted at run start, at the next stage and
 * on respawn, plus the Ancient Scepter elite buff count and name filter.
 */
using BepInEx.Configuration;
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;
using static M4A1Mod.Survivors.M4A1.Utils.SectionNames.DummyLink;

namespace M4A1Mod.Survivors.M4A1.Config.DummyLink {
    internal static class Skill {
        private static readonly Entries entries = new Entries(M4A1Mod.Survivors.M4A1.Utils.SectionNames.DummyLink.Skill);

        /// <summary>
        /// The deploy cap and the stock cap are separate values, both defaulting to 4: one limits
        /// living dummies, the other limits stored charges.
        /// </summary>
        public static Entry maximumDeployed = entries.Init(
            "Maximum active dummy links", 4,
            "",
            true
        );

        public static Entry maxStocks = entries.Init(
            "Maximum number of stored stocks.", 4,
            "",
            true
        );

        /// <summary>
        /// The label has no seconds() suffix, although the value is 60 seconds.
        /// </summary>
        public static Entry restockTime = entries.Init(
            "Cooldown", 60f,
            "",
            true
        );

        /// <summary>
        /// A value of 0.5 means half a stock, so the first dummy is not ready as soon as the run
        /// begins.
        /// </summary>
        public static Entry startOfRunStocks = entries.Init(
            "Stocks at start of run", 0.5f,
            "When you get out of the helicopter, how many dummy links do you get? Decimal values indicate a fraction of a stock."
        );

        /// <summary>
        /// The default of 0 grants nothing after the teleporter.
        /// </summary>
        public static Entry startOfNextStageStocks = entries.Init(
            "Stocks at start of next stage", 0f,
            "How many charges do you get after going through the teleporter. Decimal values indicate a fraction of a stock."
        );

        public static Entry respawnStocks = entries.Init(
            "Stocks on Respawn", 0.6f,
            "When you revive, how many dummy links do you get? Decimal values indicate a fraction of a stock."
        );

        public static Entry forcedCooldown = entries.Init(
            "Cooldown between spawn usage", 2f,
            "How long she has to wait at minimum, before spawning another one. Affected by cooldown reduction."
        );

        /// <summary>
        /// The default of 1 gives each upgraded dummy a single elite affix.
        /// </summary>
        public static Entry scepterEliteBuffCount = entries.Init(
            "Amount of Elite Buffs provided with Ancient Scepter upgrade", 1,
            "With the Ancient Scepter, the Dummy Link Spawn skill will upgrade to give dummy links elite affixes. This is the amount of them."
        );

        /// <summary>
        /// The default holds a single buff name. More names go in the same comma-separated string.
        /// </summary>
        public static Entry scepterEliteBuffFilter = entries.Init(
            "Filter elite buffs by name", "bdEliteSecretSpeed",
            "Comma-separated list with no spaces. " +
            "FOLLOW THIS FORMAT, OR IT WONT WORK!!1 " +
            "\nGo to https://risk-of-thunder.github.io/R2Wiki/Mod-Creation/Developer-Reference/Items-and-Equipments-Data/ " +
            "to see what (code) names are valid."
        );
    }
}
