/*
 * Builds config labels by appending a unit, so "Damage" becomes "Damage (%)" and "Cooldown"
 * becomes "Cooldown (s)".
 */
using BepInEx.Configuration;

namespace M4A1Mod.Survivors.M4A1.Config.Common {
    class Formatting {
        public static string suffixed(string text, string suffix) {
            return text + suffix;
        }

        public static string percentage(string text) {
            return suffixed(text, " (%)");
        }

        public static string seconds(string text) {
            return suffixed(text, " (s)");
        }
    }
}
