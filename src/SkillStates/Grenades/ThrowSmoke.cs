/*
 * Sets the smoke grenade projectile prefab and damage coefficient, then defers to Base.OnEnter for
 * the rest.
 */
using RoR2;
using RoR2.Projectile;

namespace M4A1Mod.Survivors.M4A1.SkillStates.Grenades
{
    public class ThrowSmoke : Base
    {
        public override void OnEnter()
        {
            projectilePrefab = Assets.smokeGrenadeProjectilePrefab;
            DamageCoefficient = Constants.Grenades.Smoke.damageCoefficient;
            base.OnEnter();
        }
    }
}
