/*
 * Implements one particle-cannon shot, fired from the muzzle toward whatever the camera is aiming
 * at. A world-only sphere probe finds the aim point. A straight bullet then travels from the
 * muzzle to it, and splash blasts go off where the bullet hits hurt boxes and at the world point
 * the probe found. On the authority, the shot also applies recoil and pushes the body along the
 * aim ray. Once the power-weapon buff is gone, the primary skill reverts from the cannon.
 * Otherwise the fire animation plays again.
 */
using RoR2;
using M4A1Mod.Survivors.M4A1.Utils;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.SkillStates.Weapon
{
    class ParticleCannon : EntityStates.BaseSkillState
    {
        public static float damageDirectCoefficient => M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.directDamageCoefficient;
        public static float damageSplashCoefficient => M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.splashDamageCoefficient;
        public static float procCoefficient => M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.procCoefficient;
        public static float baseDuration => M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.fireInterval;
        public static float force => M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.force;
        public static float range => M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.range;
        public static float firePercentTime = 0f;
        public static float recoil = 10f;

        /// <summary>
        /// Names the ChildLocator child used both as the bullet origin and as the muzzle-flash
        /// attachment point.
        /// </summary>
        string muzzleString = "Particle Cannon Muzzle";

        private float duration;
        private float fireTime;
        private bool hasFired;

        public override void OnEnter()
        {
            base.OnEnter();
            duration = ParticleCannon.baseDuration / attackSpeedStat;
            fireTime = ParticleCannon.firePercentTime * duration;
            // The aim timer lasts the whole state, so the character keeps facing the aim direction
            // until the state ends.
            characterBody.SetAimTimer(duration);
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            if (fixedAge >= fireTime)
            {
                Fire();
            }

            // The return ends this tick right after the transition is requested.
            if (fixedAge >= duration && isAuthority)
            {
                outer.SetNextStateToMain();
                return;
            }
        }

        void Fire()
        {
            if (!hasFired)
            {
                hasFired = true;

                EffectManager.SimpleMuzzleFlash(Assets.particleCannonMuzzleFlashEffect, base.gameObject, muzzleString, false);

                if (isAuthority)
                {
                    Ray aimRay = GetAimRay();
                    bool criticalHit;
                    // The probe tests only world geometry, with a 0.75 radius, up to the cannon's
                    // range. Characters do not stop it, so it finds the terrain point behind them.
                    bool hitSomething = Physics.SphereCast(aimRay.origin, 0.75f, aimRay.direction, out RaycastHit raycastHit, ParticleCannon.range, RoR2.LayerIndex.world.mask, QueryTriggerInteraction.UseGlobal);

                    Vector3 direction;
                    Transform modelTransform = characterBody.modelLocator.modelTransform;
                    // The bullet starts at the muzzle instead of the camera. That is why the
                    // direction is recomputed toward the probed point.
                    Vector3 muzzlePos = modelTransform.gameObject.GetComponent<ChildLocator>().FindChild(muzzleString).transform.position;

                    if (hitSomething)
                    {
                        // Normalizing the muzzle-to-hit vector aims the bullet at the same spot
                        // the camera ray found. Example: a vector of (0, 0, 10) becomes (0, 0, 1).
                        Vector3 vector = raycastHit.point - muzzlePos;
                        direction = vector / vector.magnitude;
                    }
                    else
                    {
                        // With nothing hit inside range, the camera direction is reused unchanged
                        // from the muzzle.
                        direction = aimRay.direction;
                    }

                    // One crit roll is shared by the bullet and every blast from this shot, so
                    // they all crit or none do.
                    criticalHit = RollCrit();

                    new BulletAttack
                    {
                        // When pierces is set, only world geometry stops the bullet, so it passes
                        // through every character in line.
                        bulletCount = 1,
                        aimVector = direction,
                        origin = muzzlePos,
                        damage = ParticleCannon.damageDirectCoefficient * damageStat,
                        damageColorIndex = DamageColorIndex.Default,
                        damageType = new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, DamageSource.Utility),
                        falloffModel = M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.hasDamageFalloff
                            ? BulletAttack.FalloffModel.DefaultBullet
                            : BulletAttack.FalloffModel.None,
                        maxDistance = ParticleCannon.range,
                        force = ParticleCannon.force,
                        hitMask = RoR2.LayerIndex.CommonMasks.bullet,
                        stopperMask = M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.pierces
                            ? RoR2.LayerIndex.world.mask
                            : RoR2.LayerIndex.CommonMasks.bullet,
                        minSpread = 0f,
                        maxSpread = 0f,
                        isCrit = criticalHit,
                        owner = base.gameObject,
                        muzzleName = muzzleString,
                        smartCollision = true,
                        procChainMask = default,
                        procCoefficient = ParticleCannon.procCoefficient,
                        radius = 1f,
                        sniper = false,
                        weapon = null,
                        tracerEffectPrefab = Assets.particleCannonTracerEffect,
                        spreadPitchScale = 0f,
                        spreadYawScale = 0f,
                        queryTriggerInteraction = QueryTriggerInteraction.UseGlobal,
                        hitEffectPrefab = EntityStates.Commando.CommandoWeapon.FirePistol2.hitEffectPrefab,
                        hitCallback = delegate (BulletAttack attack, ref BulletAttack.BulletHit hitInfo)
                        {
                            // Default processing applies the bullet's own damage first. The splash
                            // is added only when the hit has a hurt box, so each character struck
                            // also gets a blast.
                            bool result = RoR2.BulletAttack.DefaultHitCallbackImplementation(attack, ref hitInfo);
                            if (hitInfo.hitHurtBox) MakeBlastAttack(hitInfo.point, criticalHit);
                            return result;
                        }
                    }.Fire();

                    // The blast at the world hit point comes from the probe alone; the hit
                    // callback blasts only where the bullet meets a hurt box.
                    if (hitSomething)
                    {
                        MakeBlastAttack(raycastHit.point, criticalHit);
                    }

                    AddRecoil(-1f * recoil, -2f * recoil, -0.5f * recoil, 0.5f * recoil);
                    // Recoil pushes the body against the aim direction, since selfForce is the
                    // negated setting, so aiming down lifts the player.
                    PropelSelf(aimRay);

                    // The shot that finds the buff gone switches the primary back via
                    // TogglePowerWeaponMode. While the buff lasts, the fire animation plays
                    // instead.
                    if (!characterBody.HasBuff(Buffs.particleCannonBuff))
                    {
                        M4A1.Utils.M4A1.TogglePowerWeaponMode(characterBody, SkillDefs.particleCannon, false);
                    }
                    else
                    {
                        PlayAnimation("Gesture, Override2", "ParticleCannonFire", "ParticleCannonFire.playbackRate", 1.8f);
                    }
                }
            }
        }

        /// <summary>
        /// Pushes the body along the aim ray by selfForce. The push is scaled by the air multiplier
        /// when not grounded, so a multiplier of 2 doubles it mid-air. The direction of the push
        /// comes from the sign of selfForce. alwaysApply makes the motor take the force regardless
        /// of its usual checks.
        /// </summary>
        void PropelSelf(Ray aimRay)
        {
            float selfForce = M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.selfForce;

            if (!characterMotor.isGrounded)
            {
                selfForce *= M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.selfForceAirMultiplier;
            }

            characterMotor.ApplyForce(aimRay.direction * selfForce, alwaysApply: true);
        }

        void MakeBlastAttack(Vector3 location, bool isCrit)
        {
            // The impact effect is sized to the blast radius and transmitted to clients, so every
            // player sees it matching the damage area.
            EffectManager.SpawnEffect(Assets.particleCannonImpactEffect, new EffectData
            {
                origin = location,
                scale = M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.damageRadius
            }, true);

            new BlastAttack
            {
                // The blast never hits the shooter and deals flat damage across its radius with no
                // falloff. It applies the shock damage type and takes the shooter's team, which
                // keeps allies out of it.
                attacker = base.gameObject,
                attackerFiltering = AttackerFiltering.NeverHitSelf,
                baseDamage = ParticleCannon.damageSplashCoefficient * damageStat,
                baseForce = ParticleCannon.force,
                crit = isCrit,
                damageType = new DamageTypeCombo(DamageType.Shock5s, DamageTypeExtended.Generic, DamageSource.Utility),
                position = location,
                falloffModel = BlastAttack.FalloffModel.None,
                radius = M4A1Mod.Survivors.M4A1.Constants.ParticleCannon.damageRadius,
                teamIndex = TeamComponent.GetObjectTeam(base.gameObject),
                procCoefficient = ParticleCannon.procCoefficient
            }.Fire();
        }

        public override EntityStates.InterruptPriority GetMinimumInterruptPriority()
        {
            return EntityStates.InterruptPriority.PrioritySkill;
        }
    }
}
