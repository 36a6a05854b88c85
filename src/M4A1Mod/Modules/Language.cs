using R2API;

namespace M4A1Mod.Modules
{
    internal static class Language
    {
        /// <summary>
        /// Registers the text for the token in the game's default language.
        /// </summary>
        public static void Add(string token, string text)
        {
            LanguageAPI.Add(token, text);
        }
    }
}
