using BepInEx.Logging;

namespace M4A1Mod
{
    /// <summary>
    /// Writes to the mod's BepInEx log source.
    /// </summary>
    internal static class Log
    {
        /// <summary>
        /// Higher levels are noisier. Normal is 1, so a "Debug Level" of 0 shows none of them.
        /// </summary>
        public enum DebugLevel
        {
            Normal = 1,
            Detailed,
            Spammy,
            ReallySpammy
        }

        private static readonly ManualLogSource logSource = BepInEx.Logging.Logger.CreateLogSource(M4A1Plugin.MODNAME);

        public static void Debug(object message)
        {
            logSource.LogDebug(message);
        }

        public static void Error(object message)
        {
            logSource.LogError(message);
        }

        /// <summary>
        /// Logged (as info, so it shows without raising BepInEx's log levels) only when the
        /// "Debug Level" config entry is at least <paramref name="level"/>.
        /// </summary>
        public static void DebugConditional(object message, DebugLevel level)
        {
            if (Survivors.M4A1.Constants.Mod.debugLevel >= (int)level)
            {
                logSource.LogInfo(message);
            }
        }

        /// <summary>
        /// A numbered checkpoint, logged at Normal level.
        /// </summary>
        public static void DebugConditional(int checkpoint)
        {
            DebugConditional("checkpoint " + checkpoint, DebugLevel.Normal);
        }
    }
}
