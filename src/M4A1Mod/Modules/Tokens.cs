namespace M4A1Mod.Modules
{
    internal static class Tokens
    {
        /// <summary>
        /// The token the game reads an achievement's name from: "ACHIEVEMENT_&lt;ID&gt;_NAME", with the
        /// identifier in upper case.
        /// </summary>
        public static string GetAchievementNameToken(string identifier)
        {
            return $"ACHIEVEMENT_{identifier.ToUpperInvariant()}_NAME";
        }

        public static string GetAchievementDescriptionToken(string identifier)
        {
            return $"ACHIEVEMENT_{identifier.ToUpperInvariant()}_DESCRIPTION";
        }
    }
}
