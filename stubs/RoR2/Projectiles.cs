// Stand-in for the game's projectiles (RoR2.Projectile) and buff wards (RoR2): ProjectileManager
// firing a prefab with owner, team, damage and speed; flight with gravity until the ground or an enemy
// hurt box; impact explosions (blast, effects, children); damage-over-time zones; BuffWard.
using System.Collections.Generic;
using System.Linq;
using UnityEngine;

namespace RoR2.Projectile
{
    public class ProjectileController : MonoBehaviour
    {
        public GameObject ghostPrefab;
        public string startSound;
        public GameObject owner;
        public float procCoefficient = 1f;
    }

    public class ProjectileDamage : MonoBehaviour
    {
        public float damage;
        public bool crit;
        public float force;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
    }

    /// <summary>Flies along its forward at desiredForwardSpeed, falling by gravity when its Rigidbody
    /// uses it, and stops where it meets the ground or an enemy's hurt box, telling its impact
    /// explosion.</summary>
    public class ProjectileSimple : MonoBehaviour
    {
        public float desiredForwardSpeed = 60f;
        Vector3 velocity;
        bool stopped;

        void Start() => velocity = transform.forward * desiredForwardSpeed;

        void FixedUpdate()
        {
            if (stopped) return;
            float dt = Time.fixedDeltaTime;
            var rigidbody = GetComponent<Rigidbody>();
            Vector3 gravity = rigidbody && rigidbody.useGravity ? Physics.gravity : Vector3.zero;
            Vector3 from = transform.position, to = from + velocity * dt + gravity * (0.5f * dt * dt);
            velocity += gravity * dt;
            if (rigidbody) rigidbody.velocity = velocity;
            // Ground here is only the plane y = 0, not world geometry reported by the physics
            // engine as in the game. A step from y 2 to y -2 is cut back by the factor 2 / (2 -
            // -2) = 0.5, to where it crosses zero.
            bool ground = to.y <= 0f && velocity.y < 0f;
            if (ground) to = Vector3.Lerp(from, to, from.y / (from.y - to.y));
            transform.position = to;
            var controller = GetComponent<ProjectileController>();
            GameObject owner = controller ? controller.owner : null;
            var filter = GetComponent<TeamFilter>();
            HurtBox enemy = Physics.OverlapSphere(to, 0f).OfType<HurtBox>().FirstOrDefault(h => h.healthComponent && h.healthComponent.gameObject != owner
                && TeamComponent.GetObjectTeam(h.healthComponent.gameObject) != (filter ? filter.teamIndex : TeamIndex.None));
            if (!ground && !enemy) return;
            stopped = true;
            var explosion = GetComponent<ProjectileImpactExplosion>();
            if (explosion) explosion.OnImpact(enemy);
        }
    }

    public class ProjectileGhostController : MonoBehaviour { }

    public class ProjectileExplosion : MonoBehaviour
    {
        public float blastRadius;
        public float blastDamageCoefficient = 1f;
        public float blastProcCoefficient = 1f;
        public BlastAttack.FalloffModel falloffModel;
        public GameObject explosionEffect;
        public bool fireChildren;
        public GameObject childrenProjectilePrefab;
        public int childrenCount;
        public float childrenDamageCoefficient;
        public bool childrenInheritDamageType;
        bool detonated;

        /// <summary>Once: the effects, a blast of blastRadius with blastDamageCoefficient of the
        /// projectile's damage, the children with childrenDamageCoefficient of it; then it is gone.</summary>
        protected void Detonate(GameObject impactEffect)
        {
            if (detonated) return;
            detonated = true;
            var controller = GetComponent<ProjectileController>();
            var damage = GetComponent<ProjectileDamage>();
            var filter = GetComponent<TeamFilter>();
            GameObject owner = controller ? controller.owner : null;
            Vector3 position = transform.position;
            foreach (var effect in new[] { explosionEffect, impactEffect })
                if (effect) EffectManager.SpawnEffect(effect, new EffectData { origin = position, scale = blastRadius }, true);
            new BlastAttack
            {
                attacker = owner, inflictor = gameObject, teamIndex = filter ? filter.teamIndex : TeamIndex.None, position = position, radius = blastRadius,
                baseDamage = damage.damage * blastDamageCoefficient, baseForce = damage.force, crit = damage.crit, damageType = damage.damageType,
                damageColorIndex = damage.damageColorIndex, falloffModel = falloffModel, procCoefficient = (controller ? controller.procCoefficient : 1f) * blastProcCoefficient
            }.Fire();
            // Every child leaves from the blast point with the projectile's own rotation. The game
            // spreads its children by random angle offsets.
            if (fireChildren && childrenProjectilePrefab)
                for (int i = 0; i < childrenCount; i++)
                    ProjectileManager.instance.FireProjectile(new FireProjectileInfo
                    {
                        projectilePrefab = childrenProjectilePrefab, position = position, rotation = transform.rotation, owner = owner,
                        damage = damage.damage * childrenDamageCoefficient, force = damage.force, crit = damage.crit,
                        damageTypeOverride = childrenInheritDamageType ? damage.damageType : (DamageTypeCombo?)null
                    });
            Destroy(gameObject);
        }
    }

    /// <summary>Goes off when its lifetime ends, or on hitting the world or an enemy (as destroyOnWorld /
    /// destroyOnEnemy allow): at once, or lifetimeAfterImpact later with timerAfterImpact.</summary>
    public class ProjectileImpactExplosion : ProjectileExplosion
    {
        public GameObject impactEffect;
        public bool destroyOnEnemy;
        public bool destroyOnWorld;
        public float lifetime;
        public float lifetimeAfterImpact;
        public bool timerAfterImpact;
        float age, impactAge;
        bool impacted;

        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (impacted) impactAge += Time.fixedDeltaTime;
            if (age >= lifetime || impacted && impactAge >= lifetimeAfterImpact) Detonate(impactEffect);
        }

        internal void OnImpact(HurtBox enemy)
        {
            if (impacted || !(enemy ? destroyOnEnemy : destroyOnWorld)) return;
            impacted = true;
            if (!timerAfterImpact) Detonate(impactEffect);
        }
    }

    /// <summary>Every 1 / fireFrequency s damages the enemies its collider reaches (each at most once
    /// per 1 / resetFrequency s) by damageCoefficient of the projectile's damage, for its lifetime.</summary>
    public class ProjectileDotZone : MonoBehaviour
    {
        public float lifetime;
        public float damageCoefficient;
        public float fireFrequency = 1f;
        public float resetFrequency = 1f;
        float age, fireTimer, resetTimer;
        readonly List<HealthComponent> hit = new List<HealthComponent>();

        void FixedUpdate()
        {
            float dt = Time.fixedDeltaTime;
            age += dt;
            if (age >= lifetime - 1e-4f) { Destroy(gameObject); return; }
            if ((resetTimer -= dt) <= 1e-4f) { resetTimer += 1f / resetFrequency; hit.Clear(); }
            if ((fireTimer -= dt) > 1e-4f) return;
            fireTimer += 1f / fireFrequency;
            var controller = GetComponent<ProjectileController>();
            var damage = GetComponent<ProjectileDamage>();
            var filter = GetComponent<TeamFilter>();
            var zone = GetComponentInChildren<Collider>();
            float reach = zone ? zone.radius * transform.lossyScale.x : 0f;
            foreach (var health in Physics.OverlapSphere(transform.position, reach).OfType<HurtBox>().Select(h => h.healthComponent).Where(h => h).Distinct().ToList())
            {
                if (TeamComponent.GetObjectTeam(health.gameObject) == (filter ? filter.teamIndex : TeamIndex.None) || hit.Contains(health)) continue;
                hit.Add(health);
                health.TakeDamage(new DamageInfo
                {
                    damage = damage.damage * damageCoefficient * (damage.crit ? 2f : 1f), crit = damage.crit, attacker = controller ? controller.owner : null,
                    inflictor = gameObject, position = health.transform.position, procCoefficient = controller ? controller.procCoefficient : 1f,
                    damageType = damage.damageType, damageColorIndex = damage.damageColorIndex
                });
            }
        }
    }

    public struct FireProjectileInfo
    {
        public GameObject projectilePrefab;
        public Vector3 position;
        public Quaternion rotation;
        public GameObject owner;
        public float damage;
        public float force;
        public float speedOverride;
        public bool crit;
        public DamageTypeCombo? damageTypeOverride;
    }

    public class ProjectileManager
    {
        public static readonly ProjectileManager instance = new ProjectileManager();
        /// <summary>
        /// Each call to FireProjectile adds one entry here, and nothing shown clears the list. The
        /// game's ProjectileManager keeps no such record.
        /// </summary>
        public readonly List<FireProjectileInfo> fired = new List<FireProjectileInfo>();

        /// <summary>Instantiates the prefab with owner, team, damage, crit, damage type and speed.</summary>
        public void FireProjectile(FireProjectileInfo info)
        {
            fired.Add(info);
            // The projectile is instantiated at once with no networking. The game passes a request
            // made off the server to the server, which spawns the projectile over the network.
            var projectile = Object.Instantiate(info.projectilePrefab, info.position, info.rotation);
            var controller = projectile.GetComponent<ProjectileController>();
            if (controller) controller.owner = info.owner;
            var filter = projectile.GetComponent<TeamFilter>();
            if (filter) filter.teamIndex = TeamComponent.GetObjectTeam(info.owner);
            var damage = projectile.GetComponent<ProjectileDamage>();
            if (damage) { damage.damage = info.damage; damage.crit = info.crit; damage.force = info.force; }
            if (damage && info.damageTypeOverride.HasValue) damage.damageType = info.damageTypeOverride.Value;
            var simple = projectile.GetComponent<ProjectileSimple>();
            if (simple && info.speedOverride > 0f) simple.desiredForwardSpeed = info.speedOverride;
        }
    }
}

namespace RoR2
{
    /// <summary>Applies its buff for buffDuration to its team (or to the others when inverted) within
    /// radius every interval, until it expires.</summary>
    public class BuffWard : MonoBehaviour
    {
        public float radius;
        public float interval = 1f;
        public Transform rangeIndicator;
        public BuffDef buffDef;
        public float buffDuration;
        public bool invertTeamFilter;
        public bool floorWard;
        public bool expires;
        public float expireDuration;
        public bool animateRadius;
        float age, buffTimer;

        void FixedUpdate()
        {
            age += Time.fixedDeltaTime;
            if (expires && age >= expireDuration - 1e-4f) { Destroy(gameObject); return; }
            if ((buffTimer -= Time.fixedDeltaTime) > 0f) return;
            buffTimer = interval;
            var filter = GetComponent<TeamFilter>();
            // floorWard, animateRadius and rangeIndicator are not read here. The game uses them to
            // set the ward on the floor and to scale and animate its range indicator.
            foreach (var member in FindObjectsOfType<TeamComponent>())
            {
                var body = member.GetComponent<CharacterBody>();
                if (body && (member.teamIndex == (filter ? filter.teamIndex : TeamIndex.None)) != invertTeamFilter
                    && (member.transform.position - transform.position).magnitude <= radius)
                    body.AddTimedBuff(buffDef, buffDuration);
            }
        }
    }
}
