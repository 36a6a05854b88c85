/*
 * Wraps BepInEx config binding for the plugin's ConfigFile. CharacterEnableConfig, the short
 * overload and the slider overload all funnel into one BindAndOptions. That method fills an empty
 * description with the entry name, appends a restart note when asked, and binds the entry. Min and
 * max are passed along, but only section, name, default and description reach Bind. GetKeyPressed
 * checks a keyboard shortcut on the current frame.
 */
using BepInEx.Configuration;
using BepInEx.Bootstrap;
using System.Runtime.CompilerServices;
using UnityEngine;

namespace M4A1Mod.Modules {
    public static class Config {
        /// <summary>
        /// Set on first use of this class, so the plugin instance must already exist before any
        /// member here is touched.
        /// </summary>
        public static ConfigFile MyConfig = M4A1Plugin.instance.Config;

        public static ConfigEntry<bool> CharacterEnableConfig(string section, string characterName, string description = "", bool enabledByDefault = true) {
            if (string.IsNullOrEmpty(description)) {
                description = "Set to false to disable this character and as much of its code and content as possible";
            }

            return BindAndOptions(section, "Enable " + characterName, enabledByDefault, description, true);
        }

        /// <summary>
        /// Uses a default range of 0 to 20.
        /// </summary>
        public static ConfigEntry<T> BindAndOptions<T>(string section, string name, T defaultValue, string description = "", bool restartRequired = false) => BindAndOptions(section, name, defaultValue, 0, 20, description, restartRequired);

        public static ConfigEntry<T> BindAndOptions<T>(string section, string name, T defaultValue, float min, float max, string description = "", bool restartRequired = false) {
            if (string.IsNullOrEmpty(description)) {
                description = name;
            }

            if (restartRequired) {
                // For example, name "Cooldown" with no description and restartRequired true gives
                // "Cooldown (restart required)".
                description += " (restart required)";
            }

            var configEntry = MyConfig.Bind(section, name, defaultValue, description);

            if (Chainloader.PluginInfos.ContainsKey("com.rune580.riskofoptions")) {
            }

            return configEntry;
        }
        public static ConfigEntry<float> BindAndOptionsSlider(string section, string name, float defaultValue, string description, float min = 0, float max = 20, bool restartRequired = false) => BindAndOptions(section, name, defaultValue, min, max, description, restartRequired);

        [MethodImpl(MethodImplOptions.NoInlining | MethodImplOptions.NoOptimization)]
        static void TryRegisterOption<T>(ConfigEntry<T> entry, float min, float max, bool restartRequired) {
        }

        /// <summary>
        /// Every modifier must already be held, and the result is true only on the frame the main
        /// key goes down. With no modifiers, only the main key counts.
        /// </summary>
        public static bool GetKeyPressed(ConfigEntry<BepInEx.Configuration.KeyboardShortcut> entry) {
            foreach (var key in entry.Value.Modifiers) {
                if (!Input.GetKey(key)) {
                    return false;
                }
            }

            return Input.GetKeyDown(entry.Value.MainKey);
        }
    }
}
