/*
 * Exposes the mod's tuning values as static read-only properties grouped by weapon or feature.
 * Every getter reads its entry again on each access, and nothing is cached in this code. Several
 * getters reshape the raw entry on the way out. Damage coefficients are divided by 100, so a
 * configured 250 comes out as 2.5. Self-force values are negated, so a configured 10 comes out as
 * -10. Misc turns one boolean entry into asset names, Mod reads its entry's Value directly, and
 * ParticleCannon.force is a fixed number with no entry behind it.
 */
namespace M4A1Mod.Survivors.M4A1.Constants
{
    static class AssaultRifle
    {
        public static float damage
        {
            // Config holds a percentage and callers get a coefficient: a configured 120 returns
            // 1.2.
            get => Config.Entry.get<float>(Config.AssaultRifle.damage) / 100f;
        }
        public static float dummyPercentDamage
        {
            // Scaled by 100 like damage, so a configured 50 yields 0.5.
            get => Config.Entry.get<float>(Config.AssaultRifle.dummyPercentDamage) / 100f;
        }
        public static float procCoefficient
        {
            // Unlike the damage entries, the proc coefficient is passed through unscaled, so 1
            // stays 1.
            get => Config.Entry.get<float>(Config.AssaultRifle.procCoefficient);
        }
        public static float fireInterval
        {
            get => Config.Entry.get<float>(Config.AssaultRifle.fireInterval);
        }
        public static float reloadTime
        {
            get => Config.Entry.get<float>(Config.AssaultRifle.reloadTime);
        }
        public static bool hasDamageFalloff
        {
            get => Config.Entry.get<bool>(Config.AssaultRifle.hasDamageFalloff);
        }
        public static float maxRange
        {
            get => Config.Entry.get<float>(Config.AssaultRifle.maxRange);
        }
        public static int maxAmmo
        {
            // Read as an int entry, unlike the float-valued members around it.
            get => Config.Entry.get<int>(Config.AssaultRifle.maxAmmo);
        }

    }
    class Minigun
    {
        public static float damage
        {
            get => Config.Entry.get<float>(Config.Minigun.damage) / 100f;
        }
        public static float procCoefficient
        {
            get => Config.Entry.get<float>(Config.Minigun.procCoefficient);
        }
        public static float fireInterval
        {
            get => Config.Entry.get<float>(Config.Minigun.fireInterval);
        }
        public static bool hasDamageFalloff
        {
            get => Config.Entry.get<bool>(Config.Minigun.hasDamageFalloff);
        }
        public static float maxRange
        {
            get => Config.Entry.get<float>(Config.Minigun.maxRange);
        }
        public static float minBulletSpread
        {
            get => Config.Entry.get<float>(Config.Minigun.minBulletSpread);
        }
        public static float maxBulletSpread
        {
            get => Config.Entry.get<float>(Config.Minigun.maxBulletSpread);
        }
        public static float windupTime
        {
            get => Config.Entry.get<float>(Config.Minigun.windupTime);
        }
        public static float equipDuration
        {
            get => Config.Entry.get<float>(Config.Minigun.equipDuration);
        }
        public static float equipCooldown
        {
            get => Config.Entry.get<float>(Config.Minigun.equipCooldown);
        }
        public static float selfForce
        {
            // Negated so that a positive configured push comes back as a negative force; a
            // configured 15 returns -15.
            get => -Config.Entry.get<float>(Config.Minigun.selfForce);
        }
        public static float selfForceAirMultiplier
        {
            // Not negated: this is a multiplier on selfForce, not a force itself.
            get => Config.Entry.get<float>(Config.Minigun.selfForceAirMultiplier);
        }
        public static int pelletsPerVolley
        {
            // Integer entry; the count of pellets per volley is not scaled.
            get => Config.Entry.get<int>(Config.Minigun.pelletsPerVolley);
        }
        public static int volleyEndCount
        {
            get => Config.Entry.get<int>(Config.Minigun.volleyEndCount);
        }
        public static float sprintSpeedDecrease
        {
            get => Config.Entry.get<float>(Config.Minigun.sprintSpeedDecrease);
        }
    }
    static class Misc
    {

        /// <summary>
        /// Drives the choice between the old and current asset names in the two string properties
        /// below.
        /// </summary>
        public static bool usePreMod3Icon
        {
            get => Config.Entry.get<bool>(Config.Misc.usePreMod3Icon);
        }
        public static bool useVoicelines
        {
            get => Config.Entry.get<bool>(Config.Misc.useVoicelines);
        }
        public static bool invincibilityDuringSpawn
        {
            get => Config.Entry.get<bool>(Config.Misc.invincibilityDuringSpawn);
        }
        public static string characterPortraitIconName
        {
            // True selects the older portrait asset name and false the current one. The flag is
            // re-read on every call, so the name follows the entry.
            get => (usePreMod3Icon) ? "m4a1IconOld" : "m4a1Icon";
        }

        public static string characterAchievementIconName
        {
            // Same switch as the portrait name, applied to the achievement icon asset.
            get => (usePreMod3Icon) ? "m4a1AchievementOld" : "m4a1Achievement";
        }
    }
    class Mod
    {
        public static int debugLevel
        {
            // Unlike the other getters, this reads the entry object's Value directly instead of
            // going through Config.Entry.get.
            get => Config.Mod.debugLevel.Value;
        }
    }
    static class ParticleCannon
    {
        public static float equipDuration
        {
            get => Config.Entry.get<float>(Config.ParticleCannon.equipDuration);
        }
        public static float equipCooldown
        {
            get => Config.Entry.get<float>(Config.ParticleCannon.equipCooldown);
        }
        public static float fireInterval
        {
            get => Config.Entry.get<float>(Config.ParticleCannon.fireInterval);
        }
        public static float directDamageCoefficient
        {
            // Direct and splash hits use separate percentages, and each is divided by 100. A
            // configured 300 direct and 150 splash give 3.0 and 1.5.
            get => Config.Entry.get<float>(Config.ParticleCannon.directDamageCoefficient) / 100f;
        }
        public static float splashDamageCoefficient
        {
            get => Config.Entry.get<float>(Config.ParticleCannon.splashDamageCoefficient) / 100f;
        }
        public static float procCoefficient
        {
            get => Config.Entry.get<float>(Config.ParticleCannon.procCoefficient);
        }
        public static float range
        {
            get => Config.Entry.get<float>(Config.ParticleCannon.range);
        }
        public static bool hasDamageFalloff
        {
            get => Config.Entry.get<bool>(Config.ParticleCannon.hasDamageFalloff);
        }
        public static float damageRadius
        {
            get => Config.Entry.get<float>(Config.ParticleCannon.damageRadius);
        }
        public static float selfForce
        {
            // Negated like the minigun's selfForce, so a positive entry pushes the opposite way.
            get => -Config.Entry.get<float>(Config.ParticleCannon.selfForce);
        }
        public static float selfForceAirMultiplier
        {
            get => Config.Entry.get<float>(Config.ParticleCannon.selfForceAirMultiplier);
        }
        public static float force
        {
            // Fixed at 350; no configuration entry feeds this value.
            get => 350f;
        }
        public static bool pierces
        {
            // Backed by the entry named piercing; the property name differs from the entry name.
            get => Config.Entry.get<bool>(Config.ParticleCannon.piercing);
        }
    }
}
