/*
 * Fires one shotgun blast per state entry, with attack-speed-scaled timing like the rifle. One
 * pellet always flies dead center, and the remaining pellets spread up to maxSpread. Both groups
 * share a single crit roll. On the authority, the shot also raises the skill slot's temporary
 * cooldown penalty, which delays the next use, and applies recoil. Damage and damage source depend
 * on whether a player controls the body.
 */
using M4A1Mod.Survivors.M4A1.Utils;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace M4A1Mod.Survivors.M4A1.SkillStates.Weapon;

internal class Shotgun : EntityStates.BaseSkillState
{
    public static float baseDuration => M4A1Mod.Survivors.M4A1.Constants.Shotgun.fireInterval;
    public static float firePercentTime = 0f;
    public static float range => M4A1Mod.Survivors.M4A1.Constants.Shotgun.maxRange;
    public static float force = 100f;
    public static float recoil = 5f;

    private float duration;
    private float fireTime;
    private bool hasFired;
    private string muzzleString;

    public override void OnEnter()
    {
        base.OnEnter();
        // Example: a fireInterval of 0.8 at attack speed 2 gives a 0.4-second state.
        duration = baseDuration / attackSpeedStat;
        fireTime = firePercentTime * duration;
        characterBody.SetAimTimer(1f);
        muzzleString = "RifleMuzzle";
        PlayAnimation("Gesture, Override", "RifleFire", "RifleFire.playbackRate", 1f);
    }

    public override void OnExit()
    {
        base.OnExit();
    }

    public override void FixedUpdate()
    {
        base.FixedUpdate();

        // hasFired inside Fire keeps this from firing again on later ticks.
        if (fixedAge >= fireTime) Fire();

        if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
    }

    /// <summary>
    /// Players use the damage constant, and other bodies use dummyPercentDamage. Either is
    /// multiplied by the damage stat.
    /// </summary>
    private float FinalDamage(bool isPlayer)
    {
        return (isPlayer ? M4A1Mod.Survivors.M4A1.Constants.Shotgun.damage : M4A1Mod.Survivors.M4A1.Constants.Shotgun.dummyPercentDamage) * damageStat;
    }

    /// <summary>
    /// Builds, but does not fire, one bullet volley. bulletCount pellets each roll a direction
    /// within zero to spread degrees on both axes, and each pellet takes the full per-pellet
    /// damage. The player check is repeated for each volley built.
    /// </summary>
    private BulletAttack CreateBulletAttack(Ray aimRay, int bulletCount, float spread, bool crit)
    {
        var isPlayer = M4A1.Utils.M4A1.isPlayer(characterBody);

        var damageSource = DamageSource.Primary | (isPlayer ? DamageSource.NoneSpecified : DamageSource.Special);

        // Buckshot falloff applies only when hasDamageFalloff is set. Otherwise pellets deal the
        // same damage at any distance up to range.
        return new BulletAttack
        {
            bulletCount = (uint) bulletCount,
            aimVector = aimRay.direction,
            origin = aimRay.origin,
            damage = FinalDamage(isPlayer),
            damageColorIndex = DamageColorIndex.Default,
            damageType = new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, damageSource),
            falloffModel = M4A1Mod.Survivors.M4A1.Constants.Shotgun.hasDamageFalloff
                ? BulletAttack.FalloffModel.Buckshot
                : BulletAttack.FalloffModel.None,
            maxDistance = range,
            force = force,
            hitMask = LayerIndex.CommonMasks.bullet,
            minSpread = 0f,
            maxSpread = spread,
            spreadPitchScale = 1f,
            spreadYawScale = 1f,
            isCrit = crit,
            owner = base.gameObject,
            muzzleName = muzzleString,
            smartCollision = true,
            procChainMask = default,
            procCoefficient = M4A1Mod.Survivors.M4A1.Constants.Shotgun.procCoefficient,
            radius = 0.75f,
            sniper = false,
            stopperMask = LayerIndex.CommonMasks.bullet,
            weapon = null,
            tracerEffectPrefab = Assets.shotgunBulletTracerEffect,
            queryTriggerInteraction = QueryTriggerInteraction.UseGlobal,
            hitEffectPrefab = EntityStates.Commando.CommandoWeapon.FirePistol2.hitEffectPrefab
        };
    }

    private void Fire()
    {
        if (!hasFired)
        {
            hasFired = true;

            EffectManager.SimpleMuzzleFlash(Assets.shotgunMuzzleFlashEffect, base.gameObject,
                muzzleString, false);

            if (isAuthority)
            {
                var aimRay = GetAimRay();

                var criticalHit = RollCrit();

                // Firing a separate zero-spread pellet keeps one hit exactly on the crosshair,
                // whatever the random spread does.
                CreateBulletAttack(aimRay, 1, 0f, criticalHit).Fire();

                // The two calls together fire exactly pelletCount pellets. For example, a
                // pelletCount of 8 gives 1 centered and 7 spread.
                CreateBulletAttack(
                    aimRay,
                    M4A1Mod.Survivors.M4A1.Constants.Shotgun.pelletCount - 1,
                    M4A1Mod.Survivors.M4A1.Constants.Shotgun.maxSpread,
                    criticalHit
                ).Fire();

                // The reload delay shrinks with attack speed: 0.6 at attack speed 1.5 gives 0.4
                // seconds.
                float calculatedPenalty =
                    M4A1Mod.Survivors.M4A1.Constants.Shotgun.startReloadTime / attackSpeedStat;
                // The penalty is only raised, never lowered. An existing 0.5 stays 0.5 when this
                // shot computes 0.4.
                if (activatorSkillSlot.temporaryCooldownPenalty < calculatedPenalty)
                    activatorSkillSlot.temporaryCooldownPenalty = calculatedPenalty;

                AddRecoil(-1f * recoil, -2f * recoil, -0.5f * recoil, 0.5f * recoil);
            }
        }
    }

    public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
    {
        return EntityStates.InterruptPriority.PrioritySkill;
    }
}
