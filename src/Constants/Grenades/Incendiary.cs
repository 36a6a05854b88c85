/*
 * Converts the incendiary settings into runtime values, dividing both damage percentages by 100.
 */
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Constants.Grenades
{
    static class Incendiary
    {
        public static float contactDamageCoefficient => Config.Entry.get<float>(Config.Grenades.Incendiary.contactDamageCoefficient)/100;
        public static float damageTotalCoefficient => Config.Entry.get<float>(Config.Grenades.Incendiary.damageTotalCoefficient)/100;
        /// <summary>
        /// Divides the converted total by the duration: 3000% over 10 gives 30 / 10 = 3. A duration
        /// of 0 makes this float division return infinity instead of throwing.
        /// </summary>
        public static float damageCoefficientPerTick => damageTotalCoefficient / duration;
        public static float duration => Config.Entry.get<float>(Config.Grenades.Incendiary.duration);
        public static float radius => Config.Entry.get<float>(Config.Grenades.Incendiary.radius);
        public static float cooldown => Config.Entry.get<float>(Config.Grenades.Incendiary.cooldown);
    }
}
