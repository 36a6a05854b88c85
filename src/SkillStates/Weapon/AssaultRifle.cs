/*
 * Fires one straight, spread-free rifle shot each time the state is entered, then returns to the
 * main state once an attack-speed-scaled interval has passed. OnEnter computes the timing and
 * starts the animation. FixedUpdate calls Fire once fixedAge reaches the fire time and ends the
 * state at the full duration. Fire shows the muzzle flash wherever the state runs, but only the
 * authority builds the BulletAttack and applies recoil. Damage and damage source depend on whether
 * the body's master belongs to a player.
 */
using M4A1Mod.Survivors.M4A1.Utils;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Networking;

namespace M4A1Mod.Survivors.M4A1.SkillStates.Weapon;

internal class AssaultRifle : EntityStates.BaseSkillState
{
    public static float baseDuration => M4A1Mod.Survivors.M4A1.Constants.AssaultRifle.fireInterval;
    public static float firePercentTime = 0f;
    public static float range => M4A1Mod.Survivors.M4A1.Constants.AssaultRifle.maxRange;
    public static float force = 100f;
    public static float recoil = 1f;

    private float duration;
    private float fireTime;
    private bool hasFired;
    private string muzzleString;

    public override void OnEnter()
    {
        base.OnEnter();
        // Faster attack speed shortens the state: a fireInterval of 0.2 at attack speed 2 gives
        // 0.1 seconds before the next shot can start.
        duration = baseDuration / attackSpeedStat;
        // With firePercentTime at 0, fireTime is 0, so the shot goes off on the very first
        // FixedUpdate.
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

        // This check stays true on every later tick, so Fire depends on hasFired to fire only once
        // per entry.
        if (fixedAge >= fireTime) Fire();

        // Only the authority ends the state, because the state machine's transitions are driven
        // from there.
        if (fixedAge >= duration && isAuthority) outer.SetNextStateToMain();
    }

    /// <summary>
    /// Player-controlled bodies use the damage constant. Any other body uses dummyPercentDamage.
    /// Either value is scaled by the body's damage stat.
    /// </summary>
    private float FinalDamage(bool isPlayer)
    {
        return (isPlayer ? M4A1Mod.Survivors.M4A1.Constants.AssaultRifle.damage : M4A1Mod.Survivors.M4A1.Constants.AssaultRifle.dummyPercentDamage) * damageStat;
    }

    private void Fire()
    {
        if (!hasFired)
        {
            hasFired = true;

            var isPlayer = M4A1.Utils.M4A1.isPlayer(characterBody);

            // Non-player shooters add the Special flag on top of Primary. This lets damage hooks
            // tell their shots apart.
            var damageSource = DamageSource.Primary | (isPlayer ? DamageSource.NoneSpecified : DamageSource.Special);

            EffectManager.SimpleMuzzleFlash(Assets.assaultRifleMuzzleFlashEffect, base.gameObject,
                muzzleString, false);

            if (isAuthority)
            {
                var aimRay = GetAimRay();

                new BulletAttack
                {
                    bulletCount = 1,
                    aimVector = aimRay.direction,
                    origin = aimRay.origin,
                    damage = FinalDamage(isPlayer),
                    damageColorIndex = DamageColorIndex.Default,
                    damageType = new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, damageSource),
                    falloffModel = M4A1Mod.Survivors.M4A1.Constants.AssaultRifle.hasDamageFalloff
                        ? BulletAttack.FalloffModel.DefaultBullet
                        : BulletAttack.FalloffModel.None,
                    maxDistance = range,
                    force = force,
                    hitMask = LayerIndex.CommonMasks.bullet,
                    minSpread = 0f,
                    maxSpread = 0f,
                    isCrit = RollCrit(),
                    owner = base.gameObject,
                    muzzleName = muzzleString,
                    smartCollision = true,
                    procChainMask = default,
                    procCoefficient = M4A1Mod.Survivors.M4A1.Constants.AssaultRifle.procCoefficient,
                    radius = 0.75f,
                    sniper = false,
                    stopperMask = LayerIndex.CommonMasks.bullet,
                    weapon = null,
                    tracerEffectPrefab = Assets.assaultRifleBulletTracerEffect,
                    spreadPitchScale = 0f,
                    spreadYawScale = 0f,
                    queryTriggerInteraction = QueryTriggerInteraction.UseGlobal,
                    hitEffectPrefab = EntityStates.Commando.CommandoWeapon.FirePistol2.hitEffectPrefab
                }.Fire();

                // Recoil is applied only on the authority, where the camera being kicked belongs.
                AddRecoil(-1f * recoil, -2f * recoil, -0.5f * recoil, 0.5f * recoil);
            }
        }
    }

    public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
    {
        return EntityStates.InterruptPriority.PrioritySkill;
    }
}
