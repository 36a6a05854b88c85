/*
 * Converts the smoke grenade settings into runtime values. The damage and both move-speed
 * multipliers are entered as percentages and divided by 100, so 50 becomes 0.5. Armor, durations,
 * radius and cooldown are returned as stored. Each property re-reads its entry through
 * Entry.get<float>, so every underlying entry has to be a float.
 */
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Constants.Grenades
{
    class Smoke
    {
        public static float damageCoefficient => Config.Entry.get<float>(Config.Grenades.Smoke.damageCoefficient)/100;
        public static float duration => Config.Entry.get<float>(Config.Grenades.Smoke.duration);
        public static float buffDuration => Config.Entry.get<float>(Config.Grenades.Smoke.buffDuration);
        public static float movespeedMultiplier => Config.Entry.get<float>(Config.Grenades.Smoke.movespeedMultiplier)/100;
        public static float movespeedMultiplierDebuff => Config.Entry.get<float>(Config.Grenades.Smoke.movespeedMultiplierDebuff)/100;
        public static float armor => Config.Entry.get<float>(Config.Grenades.Smoke.armor);
        public static float armorDebuff => Config.Entry.get<float>(Config.Grenades.Smoke.armorDebuff);
        public static float radius => Config.Entry.get<float>(Config.Grenades.Smoke.radius);
        public static float cooldown => Config.Entry.get<float>(Config.Grenades.Smoke.cooldown);
    }
}
