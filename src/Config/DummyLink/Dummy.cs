/*
 * Declares the dummy link behaviour toggles, each bound through an Entries helper made for the
 * DummyLink Dummy section.
 */
using BepInEx.Configuration;
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;
using static M4A1Mod.Survivors.M4A1.Utils.SectionNames.DummyLink;

namespace M4A1Mod.Survivors.M4A1.Config.DummyLink {
    internal class Dummy {
        /// <summary>
        /// Static fields initialize in the order they are written, so entries must stay above every
        /// Init call, or those calls would see null.
        /// </summary>
        private static readonly Entries entries = new Entries(M4A1Mod.Survivors.M4A1.Utils.SectionNames.DummyLink.Dummy);

        public static Entry autoEquipmentUsage = entries.Init(
            "Auto Equipment Usage", false,
            "Should Dummy Links automatically use equipment during combat without external factors? Enabling this will make dummy links use their equipment off cooldown during combat.",
            true
        );

        public static Entry copyPowerWeaponUsage = entries.Init(
            "Copy Power Weapon Usage", true,
            "Should Dummy Links use power weapons whenever M4A1 does?",
            true
        );

        public static Entry keepUpdatingInventory = entries.Init(
            "Keep Inventory Updated", false,
            "Should the inventory of Dummy Links stay updated?",
            true
        );

        /// <summary>
        /// Unlike the other three entries here, this one passes false as its last argument.
        /// </summary>
        public static Entry teleportOnTeleporterStart = entries.Init(
            "Teleport dummies on teleporter activation", false,
            "Should Dummy Links teleport closer to their owner on activation?",
            false
        );
    }
}
