/*
 * Builds the configuration section headers for the survivor's settings. Skill sections combine
 * "Skills" with a skill name, such as "Skills - Shotgun". Variants add a parenthesised subtype, as
 * in "Skills - Grenades (Stun)". The nested classes group related headers so settings for one
 * skill share a common prefix.
 */
namespace M4A1Mod.Survivors.M4A1.Utils;

internal static class SectionNames
{
    private const string skill = "Skills";

    public const string Mod = "Mod Options";
    public const string Misc = "Miscellaneous";
    public const string Stats = "Stats";

    private static string section(string prefix, string type) => prefix + " - " + type;

    /// <summary>
    /// Wraps the two-part name, so "Skills", "Dummy Link" and "Passive" become "Skills - Dummy Link
    /// (Passive)".
    /// </summary>
    private static string section(string prefix, string type, string subtype) => section(prefix, type) + " (" + subtype + ")";

    public static string AssaultRifle = section(skill, "Assault Rifle");
    public static string Shotgun = section(skill, "Shotgun");
    public static string ParticleCannon = section(skill, "Particle Cannon");
    public static string Minigun = section(skill, "Minigun");

    public static class Grenades
    {
        public static string General = section(skill, "Grenades");
        public static string Stun = section(skill, "Grenades", "Stun");
        public static string Explosive = section(skill, "Grenades", "Explosive");
        public static string Incendiary = section(skill, "Grenades", "Incendiary");
        public static string Smoke = section(skill, "Grenades", "Smoke");
    }

    public static class DummyLink
    {
        /// <summary>
        /// Shared by every header in this class, so all dummy-link sections begin with "Skills -
        /// Dummy Link".
        /// </summary>
        private const string type = "Dummy Link";

        public static string Skill = section(skill, type);
        public static string InventoryFilter = section(skill, type, "Inventory Filter");
        public static string Passive = section(skill, type, "Passive");
        public static string Dummy = section(skill, type, "Dummy");
    }
}
