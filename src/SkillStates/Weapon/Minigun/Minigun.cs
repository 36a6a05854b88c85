/*
 * Minigun state chain driven by MinigunUpdate with fire and rev inputs; all transitions are
 * decided on the authority. Windup waits windupTime over attack speed, then goes to Fire if fire
 * is held or to Revved if only rev is held, and to Winddown if both are released. Fire shoots a
 * volley each scaled interval while held and pushes the shooter. When the minigun buff ends, it
 * fires a final burst, turns off power-weapon mode and winds down. Winddown plays the spin-down
 * and returns to main at once.
 */
using R2API.Networking.Interfaces;
using RoR2;
using M4A1Mod.Survivors.M4A1.Networking;
using M4A1Mod.Survivors.M4A1.Utils;
using UnityEngine;
using EntityStates;
using M4A1Mod.Survivors.M4A1.Components;
using M4A1Mod.Survivors.M4A1.Constants;

namespace M4A1Mod.Survivors.M4A1.SkillStates.Weapon.Minigun
{
    internal class Fire : Base
    {
        /// <summary>
        /// Static, so the constant is read once when the type initializes.
        /// </summary>
        public static float fireInterval = Constants.Minigun.fireInterval;
        public static float force = 100f;
        public static float recoil = 1f;

        private string muzzleString;

        /// <summary>
        /// Starts at 0, so the first volley fires on the first update with fire held.
        /// </summary>
        private float nextShotTimer = 0f;

        public override void OnEnter()
        {
            soundName = "m4a1_minigun_shoot";
            base.OnEnter();
            muzzleString = "Minigun Muzzle";
        }

        public override void MinigunUpdate(bool fireDown, bool sprintDown)
        {
            if (!isAuthority)
            {
                return;
            }

            PlayAnimation("Gesture, Override", "Minigun Aimed", "RifleFire.playbackRate", 1.8f);

            // Checked every update, so the buff's expiry ends firing even while the trigger is
            // held.
            if (!characterBody.HasBuff(Buffs.minigunBuff))
            {
                Burst();
                Utils.M4A1.TogglePowerWeaponMode(characterBody, SkillDefs.minigun, false);
                outer.SetNextState(new Winddown());
                return;
            }

            characterBody.SetAimTimer(1f);

            nextShotTimer -= Time.deltaTime;
            if (fireDown)
            {
                if (nextShotTimer <= 0f)
                {
                    // Reset rather than accumulated, e.g. a 0.1 s interval at 2 attack speed gives
                    // 0.05 s.
                    nextShotTimer = fireInterval / GetAttackSpeed();
                    Shoot();
                }
            }
            else if (sprintDown)
            {
                outer.SetNextState(new Revved());
            } else outer.SetNextState(new Winddown());
        }

        private void Burst()
        {
            Util.PlaySound("m4a1_minigun_burst", gameObject);
            // The int counter is compared against a float, e.g. 5 × 1.5 = 7.5 gives 8 volleys,
            // since i runs 0 to 7.
            for (int i = 0; i < Constants.Minigun.volleyEndCount * GetAttackSpeed(); ++i)
            {
                Shoot();
            }
        }

        private void Shoot()
        {
            bool isPlayerControlled = Utils.M4A1.isPlayer(characterBody);
            // Non-player shooters also tag the damage as Special.
            DamageSource damageSource = DamageSource.Primary | (isPlayerControlled ? DamageSource.NoneSpecified : DamageSource.Special);

            EffectManager.SimpleMuzzleFlash(Assets.minigunMuzzleFlashEffect, gameObject, muzzleString, false);

            // The muzzle flash plays on every instance, but the bullets, recoil and push happen
            // only on the authority.
            if (!isAuthority)
            {
                return;
            }
            Ray aimRay = GetAimRay();
            BulletAttack bulletAttack = new BulletAttack
            {
                bulletCount = (uint)Constants.Minigun.pelletsPerVolley,
                aimVector = aimRay.direction,
                origin = aimRay.origin,
                damage = damageStat * Constants.Minigun.damage,
                damageColorIndex = DamageColorIndex.Default,
                damageType = new DamageTypeCombo(DamageType.Generic, DamageTypeExtended.Generic, damageSource),
            };
            bulletAttack.falloffModel = Constants.Minigun.hasDamageFalloff ? BulletAttack.FalloffModel.Buckshot : BulletAttack.FalloffModel.None;
            bulletAttack.maxDistance = Constants.Minigun.maxRange;
            bulletAttack.force = force;
            bulletAttack.hitMask = LayerIndex.CommonMasks.bullet;
            bulletAttack.minSpread = Constants.Minigun.minBulletSpread;
            bulletAttack.maxSpread = Constants.Minigun.maxBulletSpread;
            bulletAttack.isCrit = RollCrit();
            bulletAttack.owner = gameObject;
            bulletAttack.muzzleName = muzzleString;
            bulletAttack.smartCollision = true;
            bulletAttack.procChainMask = default(ProcChainMask);
            bulletAttack.procCoefficient = Constants.Minigun.procCoefficient;
            bulletAttack.radius = 0.75f;
            bulletAttack.sniper = false;
            bulletAttack.stopperMask = LayerIndex.CommonMasks.bullet;
            bulletAttack.weapon = null;
            bulletAttack.tracerEffectPrefab = Assets.minigunBulletTracerEffect;
            bulletAttack.spreadPitchScale = 1f;
            bulletAttack.spreadYawScale = 1f;
            bulletAttack.queryTriggerInteraction = QueryTriggerInteraction.UseGlobal;
            bulletAttack.hitEffectPrefab = EntityStates.Commando.CommandoWeapon.FirePistol2.hitEffectPrefab;
            bulletAttack.Fire();

            AddRecoil(-1f * recoil, -2f * recoil, -0.5f * recoil, 0.5f * recoil);

            PropelSelf(aimRay);
        }

        /// <summary>
        /// Pushes the shooter along the aim direction each volley; the sign of the self force decides
        /// whether this is toward or away from the aim.
        /// </summary>
        private void PropelSelf(Ray aimRay)
        {
            // On the ground, the vertical part is dropped so the push stays horizontal; in the
            // air, the whole force is scaled by the air multiplier.
            Vector3 v = aimRay.direction * Constants.Minigun.selfForce;
            if(characterMotor.isGrounded)
            {
                v.y = 0;
            }
            else
            {
                v *= Constants.Minigun.selfForceAirMultiplier;
            }

            characterMotor.ApplyForce(v);
        }
    }

    internal class Revved : Base
    {
        public override void OnEnter()
        {
            soundName = "m4a1_minigun_spin";
            base.OnEnter();
        }

        public override void MinigunUpdate(bool fireDown, bool sprintDown)
        {
            if (!isAuthority)
            {
                return;
            }

            PlayAnimation("Gesture, Override", "Minigun Aimed", "RifleFire.playbackRate", 1.8f);

            if (fireDown)
            {
                outer.SetNextState(new Fire());
            }
            else if (!sprintDown)
            {
                outer.SetNextState(new Winddown());
            }
        }
    }

    internal class Winddown : Base
    {
        public override void OnEnter()
        {
            base.OnEnter();
            Util.PlaySound("m4a1_minigun_wind_down", gameObject);
            PlayAnimation("Gesture, Override", "Minigun Unwind", "MinigunWindup.playbackRate", 1.8f);
            ToggleMinigunBarrelRotation();
            // Leaves in OnEnter, so its empty MinigunUpdate has nothing to handle.
            outer.SetNextStateToMain();
        }

        public override void MinigunUpdate(bool fireDown, bool revDown)
        {
            
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }

    internal class Windup : Base
    {
        public override void OnEnter()
        {
            soundName = "m4a1_minigun_wind_up";
            base.OnEnter();

            PlayAnimation("Gesture, Override", "Minigun Ready", "MinigunWindup.playbackRate", 1.8f);
            // Paired with the toggle in Winddown, which flips the barrel spin back.
            ToggleMinigunBarrelRotation();
        }

        public override void MinigunUpdate(bool fireDown, bool revDown)
        {
            // Runs on every instance, not only the authority, so the aiming pose holds everywhere.
            characterBody.SetAimTimer(1f);

            if (isAuthority)
            {
                if(!fireDown && !revDown)
                {
                    outer.SetNextState(new Winddown());
                    return;
                }
            }

            // The windup scales with attack speed, e.g. 0.5 s at 1.25 gives 0.4 s.
            if (isAuthority && fixedAge >= Constants.Minigun.windupTime / GetAttackSpeed())
            {
                if (fireDown)
                {
                    outer.SetNextState(new Fire());
                }
                else
                {
                    outer.SetNextState(new Revved());
                }
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }
    }
}
