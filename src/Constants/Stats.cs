/*
 * Reads the survivor's base stats and per-level growth from config, returning each float
 * unchanged. Every property calls Entry.get<float> on each access, so the values reflect the
 * current setting rather than a copy taken at startup.
 */
namespace M4A1Mod.Survivors.M4A1.Constants
{
    static class Stats
    {
        public static float healthBase => Config.Entry.get<float>(Config.Stats.healthBase);
		public static float healthGrowth => Config.Entry.get<float>(Config.Stats.healthGrowth);
		
		public static float damageBase => Config.Entry.get<float>(Config.Stats.damageBase);
		public static float damageGrowth => Config.Entry.get<float>(Config.Stats.damageGrowth);
		
		public static float healthRegenBase => Config.Entry.get<float>(Config.Stats.healthRegenBase);
		public static float healthRegenGrowth => Config.Entry.get<float>(Config.Stats.healthRegenGrowth);
		
		public static float armorBase => Config.Entry.get<float>(Config.Stats.armorBase);

		public static float moveSpeedBase => Config.Entry.get<float>(Config.Stats.moveSpeedBase);
    }
}
