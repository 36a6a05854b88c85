/*
 * Converts the explosive grenade's config into runtime values. Damage is divided by 100, so 800
 * becomes 8, while radius and cooldown pass through unchanged.
 */
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Constants.Grenades
{
    static class Explosive
    {
        public static float damageCoefficient => Config.Entry.get<float>(Config.Grenades.Explosive.damageCoefficient)/100;
        public static float radius => Config.Entry.get<float>(Config.Grenades.Explosive.radius);
        public static float cooldown => Config.Entry.get<float>(Config.Grenades.Explosive.cooldown);
    }
}
