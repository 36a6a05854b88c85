/*
 * Reads the shotgun settings back from config on every access, so a value changed while the game
 * runs is picked up on the next read.
 */
namespace M4A1Mod.Survivors.M4A1.Constants
{
    static class Shotgun
    {
        /// <summary>
        /// Both damage values are stored as percentages, so dividing by 100 turns 60 into 0.6.
        /// </summary>
        public static float damage => Config.Entry.get<float>(Config.Shotgun.damage)/100;
        public static float dummyPercentDamage => Config.Entry.get<float>(Config.Shotgun.dummyPercentDamage)/100;
        public static float procCoefficient => Config.Entry.get<float>(Config.Shotgun.procCoefficient);
        public static float fireInterval => Config.Entry.get<float>(Config.Shotgun.fireInterval);
        public static float startReloadTime => Config.Entry.get<float>(Config.Shotgun.startReloadTime);
		public static float shellReloadTime => Config.Entry.get<float>(Config.Shotgun.shellReloadTime);
        public static bool hasDamageFalloff => Config.Entry.get<bool>(Config.Shotgun.hasDamageFalloff);
        public static float maxRange => Config.Entry.get<float>(Config.Shotgun.maxRange);
        public static float maxSpread => Config.Entry.get<float>(Config.Shotgun.maxSpread);
        /// <summary>
        /// These two use Entry.get&lt;int&gt; because their entries were created from int literals.
        /// Reading them as float would throw InvalidCastException.
        /// </summary>
        public static int maxAmmo => Config.Entry.get<int>(Config.Shotgun.maxAmmo);
        public static int pelletCount => Config.Entry.get<int>(Config.Shotgun.pelletCount);
    }
}
