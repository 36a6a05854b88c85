/*
 * Supplies the default names that dummy links skip when they copy items or inherit equipment,
 * stored as comma-joined strings.
 */
using BepInEx.Configuration;
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;
using static M4A1Mod.Survivors.M4A1.Utils.SectionNames.DummyLink;

namespace M4A1Mod.Survivors.M4A1.Config.DummyLink {
    internal static class InventoryFilter {
        /// <summary>
        /// The arrays below must stay above items and equipments, because static fields initialize
        /// in order and string.Join would otherwise get null.
        /// </summary>
        private static readonly Entries entries = new Entries(M4A1Mod.Survivors.M4A1.Utils.SectionNames.DummyLink.InventoryFilter);

        /// <summary>
        /// Joined with ',' and no spaces, matching the format the entry text asks for. The first
        /// two names give "TreasureCache,TreasureCacheVoid".
        /// </summary>
        private static string[] itemList = {
            "TreasureCache",
            "TreasureCacheVoid",
            "FreeChest",
            "FocusConvergence",
            "ArtifactKey",
            "WardOnLevel" // Warbanner
        };

        /// <summary>
        /// Left empty, so no equipment is filtered by default.
        /// </summary>
        private static string[] equipmentList = {

        };

        public static Entry items = entries.Init(
            "Filter items copied by dummies",
            string.Join(',', itemList),
            "Comma-separated list with no spaces. " +
            "FOLLOW THIS FORMAT, OR IT WONT WORK!!1 " +
            "\nGo to https://risk-of-thunder.github.io/R2Wiki/Mod-Creation/Developer-Reference/Items-and-Equipments-Data/ " +
            "to see what (code) names are valid."
        );

        public static Entry equipments = entries.Init(
            "Filter equipment inherited by dummies",
            string.Join(',', equipmentList),
            "Comma-separated list with no spaces. " +
            "FOLLOW THIS FORMAT, OR IT WONT WORK!!1 " +
            "\nGo to https://risk-of-thunder.github.io/R2Wiki/Mod-Creation/Developer-Reference/Items-and-Equipments-Data/ " +
            "to see what (code) names are valid."
        );
    }
}
