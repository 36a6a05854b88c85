/*
 * Converts the stun grenade settings into runtime values, dividing the damage percentage by 100
 * and passing radius and cooldown through unchanged.
 */
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Constants.Grenades
{
    static class Stun
    {
        public static float damageCoefficient => Config.Entry.get<float>(Config.Grenades.Stun.damageCoefficient)/100;
        public static float radius => Config.Entry.get<float>(Config.Grenades.Stun.radius);
        public static float cooldown => Config.Entry.get<float>(Config.Grenades.Stun.cooldown);
    }
}
