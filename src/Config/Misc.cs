/*
 * Declares three bool toggles: the survivor icon choice, voicelines, and invincibility while
 * spawning in the helicopter. All three are read with Entry.get<bool>. Only the icon setting
 * requires a restart; the other two take the default false.
 */
using BepInEx.Configuration;
using EntityStates;
using M4A1Mod.Survivors.M4A1.Utils;
using RiskOfOptions;
using RiskOfOptions.Options;
using RoR2;
using RoR2.UI;
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;

namespace M4A1Mod.Survivors.M4A1.Config
{
    static class Misc
    {
        private static readonly Entries entries = new Entries(SectionNames.Misc);
        public static Entry usePreMod3Icon = entries.Init("Use Pre-MOD3 Icon", false, "Switches her survivor icon to the image before her depression.", true);
        public static Entry useVoicelines = entries.Init("Use Voicelines", true, "Plays her voicelines whenever she would.");
        public static Entry invincibilityDuringSpawn = entries.Init("Invincibility inside helicopter", true, "While sitting in the helicopter, is M4A1 invincible? I think it's funny to have this off, but I understand that it may be annoying to have to instantly restart.");
    }
}
