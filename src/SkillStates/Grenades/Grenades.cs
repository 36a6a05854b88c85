/*
 * Grenade aiming and throwing states. The shared base extends the game's throwable aim state and
 * borrows the arc and endpoint visualizers from a stun-drone aim state. Each subclass only picks a
 * projectile prefab and damage coefficient before the base's OnEnter runs. When the aim state
 * fires, the player's body throws toward the aimed hit point, and each helper from
 * GetAllDummyLinks throws its own grenade after a random delay, aimed at the nearest living enemy
 * hurtbox. Every throw solves a ballistic arc at the projectile's base speed and spawns through
 * ProjectileManager with the thrower's damage and crit roll.
 */
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.Projectile;
using M4A1Mod.Survivors.M4A1.Networking;
using M4A1Mod.Survivors.M4A1.Utils;
using UnityEngine;
using EntityStates;
using M4A1Mod.Survivors.M4A1.Constants;
using AimStunDrone = EntityStates.Toolbot.AimStunDrone;
using Object = UnityEngine.Object;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using M4A1Mod.Survivors.M4A1.Components;
using EntityStates.Captain.Weapon;

namespace M4A1Mod.Survivors.M4A1.SkillStates.Grenades
{
    public class Base : AimThrowableBase
    {
        /// <summary>
        /// Created once and shared by every instance; only its two visualizer prefab fields are
        /// read.
        /// </summary>
        private static AimStunDrone visualizerSource;

        public float baseDuration = 0.65f;

        public float baseDelayBeforeFiringProjectile = 0f;

        public float force = 80f;

        public float recoilAmplitude = 0.1f;

        public float bloom = 10f;

        /// <summary>
        /// Copied into the inherited damageCoefficient on entry, so subclasses must set it before
        /// calling base.OnEnter.
        /// </summary>
        public float DamageCoefficient = 0f;

        protected float duration;

        public override void OnEnter()
        {
            // SetupAimVisualiser reads projectilePrefab's ProjectileExplosion, so the prefab must
            // already be assigned, as both subclasses do before calling this OnEnter.
            SetupAimVisualiser();

            damageCoefficient = DamageCoefficient;
            // Duration shrinks with attack speed, e.g. 0.65 s at 1.3 attack speed gives 0.5 s; it
            // later sets the throw animation's playback length.
            duration = baseDuration / attackSpeedStat;
            base.OnEnter();
            // Non-player bodies leave at once, and FireProjectile refuses them as well.
            if (!Utils.M4A1.isPlayer(characterBody))
            {
                outer.SetNextStateToMain();
            }
        }

        private void SetupAimVisualiser()
        {

            if (visualizerSource == null) visualizerSource = new AimStunDrone();
            arcVisualizerPrefab = visualizerSource.arcVisualizerPrefab;
            endpointVisualizerPrefab = visualizerSource.endpointVisualizerPrefab;
            maxDistance = Constants.Grenades.General.maxThrowingDistance;
            rayRadius = 1f;
            // The endpoint marker is scaled to the prefab's blast radius, so the prefab must carry
            // a ProjectileExplosion.
            endpointVisualizerRadiusScale = projectilePrefab.GetComponent<RoR2.Projectile.ProjectileExplosion>().blastRadius;
            setFuse = false;
        }

        public override void FixedUpdate()
        {
            if (characterBody)
            {
                // Renewed every tick so the body keeps its aiming pose for the whole state.
                characterBody.SetAimTimer(0.25f);
            }
            base.FixedUpdate();
        }

        protected virtual void DoFireEffects()
        {
            base.AddRecoil(-2f * recoilAmplitude, -3f * recoilAmplitude, -1f * recoilAmplitude, 1f * recoilAmplitude);
            characterBody.AddSpreadBloom(bloom);
        }

        public override void FireProjectile()
        {
            if (!Utils.M4A1.isPlayer(characterBody)) return;
            
            Log.DebugConditional("Damage coefficient of thrown grenade: " + damageCoefficient, Log.DebugLevel.Detailed);
            ThrowProjectile(characterBody, characterBody.transform.position, currentTrajectoryInfo.hitPoint);

            // Each helper rolls its own delay, so their throws spread out between the minimum and
            // maximum stagger times.
            List<CharacterMaster> dummyLinks = Utils.M4A1.GetAllDummyLinks(characterBody);
            foreach(var minion in dummyLinks)
            {
                float staggerDelay = Random.Range(Constants.Grenades.General.minDummyGrenadeStaggerTime, Constants.Grenades.General.maxDummyGrenadeStaggerTime);
                if (minion != null)
                {
                    // A new stagger component is added to the helper's object for each throw and
                    // handed the local coroutine and its delay.
                    M4A1StaggerFunction staggerFunction = minion.gameObject.AddComponent<M4A1StaggerFunction>();
                    staggerFunction.DelayFunction(ThrowAfterStagger, staggerDelay);
                }

                // staggerDelay and minion are declared per iteration, so each coroutine keeps its
                // own helper and delay.
                IEnumerator ThrowAfterStagger()
                {
                    yield return new WaitForSeconds(staggerDelay);

                    // The helper or its body may have died during the delay; then it skips its
                    // throw.
                    if (minion == null || minion.GetBody() == null)
                    {
                        yield break;
                    }

                    CharacterBody deployableMasterBody = minion.GetBody();

                    // Without any enemy, the helper throws at a point 5 units along world forward
                    // from itself.
                    CalculateNearestTarget(deployableMasterBody, out Vector3 destination);
                    ThrowProjectile(deployableMasterBody, deployableMasterBody.transform.position, destination);

                    // After its throw, a helper whose inventory holds IncreasePrimaryDamage gains
                    // one stack of that effect.
                    if (minion.inventory.GetItemCountEffective(DLC2Content.Items.IncreasePrimaryDamage) > 0)
                    {
                        deployableMasterBody.AddIncreasePrimaryDamageStack();
                    }
                }
            }
        }

        /// <summary>
        /// origin only shapes the arc; the projectile spawns at the body's position. Damage is the
        /// body's damage times the coefficient, e.g. 12 × 2.5 = 30, and crit is rolled from that
        /// body's crit chance.
        /// </summary>
        private void ThrowProjectile(CharacterBody body, Vector3 origin, Vector3 destination)
        {

            CalculateTrajectory(origin, destination, out float speedOverride, out Ray finalRay);
            FireProjectileInfo fireProjectileInfo = new FireProjectileInfo
            {
                projectilePrefab = projectilePrefab,
                position = body.transform.position,
                rotation = Util.QuaternionSafeLookRotation(finalRay.direction, Vector3.up),
                owner = body.gameObject,
                damage = body.damage * damageCoefficient,
                force = force,
                speedOverride = speedOverride,
                crit = Util.CheckRoll(body.crit, body.master)
            };

            PlayEffects(body);
            RoR2.Projectile.ProjectileManager.instance.FireProjectile(fireProjectileInfo);
        }

        private void CalculateNearestTarget(CharacterBody body, out Vector3 destination)
        {
            destination = body.transform.position + Vector3.forward * 5;
            TeamIndex team = body.GetComponent<TeamComponent>().teamIndex;
            // Scans every HurtBox in the scene, keeping those with a living health component on
            // another team; a body with several hurtboxes adds each of them.
            List<HurtBox> targets = Object.FindObjectsOfType<HurtBox>().Where(target => target.healthComponent && target.healthComponent.alive && target.healthComponent.GetComponent<TeamComponent>() && target.healthComponent.GetComponent<TeamComponent>().teamIndex != team).ToList<HurtBox>();
            if (targets.Count == 0)
            {
                return;
            }

            Vector3 position = body.transform.position;
            float nearestSqrDistance = Mathf.Infinity;
            foreach (HurtBox hurtBox in targets)
            {
                Vector3 targetPosition = hurtBox.transform.position;
                // Compares squared distances, so no square roots are needed; the strict test keeps
                // the first of equally near targets.
                if (nearestSqrDistance > (targetPosition - position).sqrMagnitude)
                {
                    nearestSqrDistance = (targetPosition - position).sqrMagnitude;
                    destination = targetPosition;
                }
            }
        }

        /// <summary>
        /// Horizontal speed is fixed at projectileBaseSpeed, so flight time is horizontal distance
        /// over speed, e.g. 30 units at 60 gives 0.5 s. The game's trajectory helper then supplies
        /// the vertical speed needed to cover the height difference in that time.
        /// </summary>
        private void CalculateTrajectory(Vector3 origin, Vector3 destination, out float speedOverride, out Ray finalRay)
        {
            Vector3 deltaTargetPosition = destination - origin;
            float speed = projectileBaseSpeed;

            Vector2 horizontalDisplacementVector = new Vector2(deltaTargetPosition.x, deltaTargetPosition.z);
            float horizontalDistance = horizontalDisplacementVector.magnitude;
            float initialYSpeed = RoR2.Trajectory.CalculateInitialYSpeed(horizontalDistance / speed, deltaTargetPosition.y);
            Vector3 launchVelocity = new Vector3(horizontalDisplacementVector.x / horizontalDistance * speed, initialYSpeed, horizontalDisplacementVector.y / horizontalDistance * speed);
            // The override is the full launch speed, and the ray carries the unit direction, so
            // together they rebuild launchVelocity.
            speedOverride = launchVelocity.magnitude;
            finalRay = new Ray(origin, launchVelocity / speedOverride);
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }

        public void PlayEffects(CharacterBody body)
        {
            // The sound goes to all clients keyed by the thrower's netId, and the animation plays
            // on the thrower's model with this state's duration, even for helpers.
            new PlaySoundNetworkRequest(body.netId, "m4a1_grenade_throw").Send(R2API.Networking.NetworkDestination.Clients);
            Transform modelTransform = body.gameObject.GetComponent<ModelLocator>().modelTransform;
            PlayAnimationOnAnimator(modelTransform.GetComponent<Animator>(), "Gesture, Override", "GrenadeThrow", "GrenadeThrow.playbackRate", duration, 0f);
        }
    }



    public class ThrowExplosive : Base
    {
        public override void OnEnter()
        {
            // Both values must be set before base.OnEnter, which reads them.
            projectilePrefab = Assets.explosiveGrenadeProjectilePrefab;
            DamageCoefficient = Constants.Grenades.Explosive.damageCoefficient;
            base.OnEnter();
        }
    }

    public class ThrowIncendiary : Base
    {
        public override void OnEnter()
        {
            projectilePrefab = Assets.incendiaryGrenadeProjectilePrefab;
            // Only the contact hit uses the contact coefficient (the prefab's blast applies it), so
            // the fire zone ticks on her own damage.
            DamageCoefficient = 1f;
            base.OnEnter();
        }
    }
}
