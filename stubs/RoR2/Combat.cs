// Stand-in for the game's combat (RoR2): damage types, HealthComponent taking damage with armor,
// BulletAttack (bullets along rays against hurt-box spheres, spread, falloff, hit callback, stopper
// mask), BlastAttack (every hurt box in radius by team), effects and sounds kept in lists, and Util.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Audio;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    [Flags]
    public enum DamageType : uint { Generic = 0, AOE = 1, Stun1s = 2, IgniteOnHit = 4, SlowOnHit = 8, Shock5s = 16 }
    [Flags]
    public enum DamageTypeExtended : ulong { Generic = 0 }
    [Flags]
    public enum DamageSource : byte { NoneSpecified = 0, Primary = 1, Secondary = 2, Utility = 4, Special = 8 }
    public enum DamageColorIndex : byte { Default }
    public enum AttackerFiltering { Default, AlwaysHit, NeverHitSelf, AlwaysHitSelf }
    public struct ProcChainMask { }

    public struct DamageTypeCombo
    {
        public DamageType damageType;
        public DamageTypeExtended damageTypeExtended;
        public DamageSource damageSource;
        public DamageTypeCombo(DamageType damageType, DamageTypeExtended damageTypeExtended, DamageSource damageSource)
        {
            this.damageType = damageType; this.damageTypeExtended = damageTypeExtended; this.damageSource = damageSource;
        }
        public static implicit operator DamageTypeCombo(DamageType t) => new DamageTypeCombo(t, DamageTypeExtended.Generic, DamageSource.NoneSpecified);
    }

    public class DamageInfo
    {
        public float damage;
        public bool crit;
        public GameObject attacker;
        public GameObject inflictor;
        public Vector3 position;
        public Vector3 force;
        public float procCoefficient = 1f;
        public DamageTypeCombo damageType;
        public DamageColorIndex damageColorIndex;
        public ProcChainMask procChainMask;
    }

    /// <summary>Layer masks of the flat world: the ground is on Physics.worldLayer, bodies on their own.</summary>
    public struct LayerIndex
    {
        public int intVal;
        public LayerMask mask => 1 << intVal;
        public static readonly LayerIndex world = new LayerIndex { intVal = Physics.worldLayer };
        public static readonly LayerIndex entityPrecise = new LayerIndex { intVal = 13 };
        public static class CommonMasks
        {
            public static readonly LayerMask bullet = (1 << Physics.worldLayer) | (1 << 13);
        }
    }

    /// <summary>Takes damage reduced by armor (armor a gives 100 / (100 + a) of the damage) and dies at 0.</summary>
    public class HealthComponent : MonoBehaviour
    {
        public float health = -1f;
        public bool godMode;
        public CharacterBody body => GetComponent<CharacterBody>();
        public bool alive => health > 0f || health == -1f;
        public float fullHealth => body ? body.maxHealth : 0f;
        public float combinedHealthFraction => health == -1f ? 1f : health / fullHealth;
        public readonly List<DamageInfo> damageTaken = new List<DamageInfo>();

        void Start() { if (health == -1f) health = fullHealth; }

        /// <summary>
        /// Damage goes straight to health in this stub. The game's HealthComponent takes it from
        /// barrier and shield first, and this stub has neither.
        /// </summary>
        public void TakeDamage(DamageInfo info)
        {
            if (!alive || godMode) return;
            if (health == -1f) health = fullHealth;
            if (body && (body.HasBuff(RoR2Content.Buffs.Immune) || body.HasBuff(RoR2Content.Buffs.HiddenInvincibility))) return;
            float armor = body ? body.armor : 0f;
            float damage = info.damage * (armor >= 0f ? 100f / (100f + armor) : 2f - 100f / (100f - armor));
            damageTaken.Add(new DamageInfo
            {
                damage = damage, crit = info.crit, attacker = info.attacker, inflictor = info.inflictor, position = info.position, force = info.force,
                procCoefficient = info.procCoefficient, damageType = info.damageType, damageColorIndex = info.damageColorIndex
            });
            health -= damage;
            if (health <= 0f)
            {
                health = 0f;
                GetComponent<CharacterDeathBehavior>()?.OnDeath();
            }
        }
    }

    public class BulletAttack
    {
        public enum FalloffModel { None, DefaultBullet, Buckshot }

        public struct BulletHit
        {
            public Vector3 direction;
            public Vector3 point;
            public float distance;
            public Collider collider;
            public HurtBox hitHurtBox;
            public GameObject entityObject;
        }

        public delegate bool HitCallback(BulletAttack bulletAttack, ref BulletHit hitInfo);

        public GameObject owner;
        public GameObject weapon;
        public Vector3 origin;
        public Vector3 aimVector;
        public uint bulletCount = 1;
        public float damage = 1f;
        public DamageColorIndex damageColorIndex;
        public DamageTypeCombo damageType;
        public FalloffModel falloffModel = FalloffModel.DefaultBullet;
        public float maxDistance = 200f;
        public float force;
        public LayerMask hitMask = LayerIndex.CommonMasks.bullet;
        public LayerMask stopperMask = LayerIndex.CommonMasks.bullet;
        public float minSpread, maxSpread;
        public float spreadPitchScale = 1f, spreadYawScale = 1f;
        public bool isCrit;
        public string muzzleName;
        public bool smartCollision;
        public ProcChainMask procChainMask;
        public float procCoefficient = 1f;
        public float radius;
        public bool sniper;
        public GameObject tracerEffectPrefab;
        public GameObject hitEffectPrefab;
        public QueryTriggerInteraction queryTriggerInteraction;
        public HitCallback hitCallback = DefaultHitCallbackImplementation;

        /// <summary>Every attack fired, so a host or test can read what was shot.</summary>
        public static readonly List<BulletAttack> fired = new List<BulletAttack>();

        public static bool DefaultHitCallbackImplementation(BulletAttack attack, ref BulletHit hit)
        {
            var health = hit.hitHurtBox ? hit.hitHurtBox.healthComponent : null;
            if (health == null) return false;
            float damage = attack.damage * attack.FalloffFactor(hit.distance) * (attack.isCrit ? 2f : 1f);
            health.TakeDamage(new DamageInfo
            {
                damage = damage, crit = attack.isCrit, attacker = attack.owner, inflictor = attack.weapon ?? attack.owner, position = hit.point,
                force = hit.direction * attack.force, procCoefficient = attack.procCoefficient, damageType = attack.damageType,
                damageColorIndex = attack.damageColorIndex, procChainMask = attack.procChainMask
            });
            return true;
        }

        public float FalloffFactor(float distance) => falloffModel switch
        {
            FalloffModel.DefaultBullet => 0.5f + 0.5f * (1f - Mathf.Clamp01((distance - 25f) / 35f)),
            FalloffModel.Buckshot => 0.25f + 0.75f * (1f - Mathf.Clamp01((distance - 10f) / 15f)),
            _ => 1f
        };

        /// <summary>Each bullet flies along its own direction within the spread cone; hurt boxes it
        /// meets are hit in order until one is on the stopper mask; the ground stops it too and is
        /// reported as a hit with no hurt box.</summary>
        public void Fire()
        {
            fired.Add(this);
            TeamIndex ownerTeam = TeamComponent.GetObjectTeam(owner);
            for (uint i = 0; i < bulletCount; i++)
            {
                Vector3 direction = Spread(aimVector.normalized);
                float range = maxDistance;
                if (Physics.Raycast(origin, direction, out RaycastHit ground, maxDistance, stopperMask)) range = ground.distance;
                // This stub finds hurt boxes by searching the scene and treats each one as a
                // sphere of its radius around worldCenter. The game hits them by casting against
                // their physics colliders instead.
                var hits = UnityEngine.Object.FindObjectsOfType<HurtBox>()
                    .Where(h => h.enabled && h.healthComponent && h.healthComponent.gameObject != owner && (hitMask & (1 << h.gameObject.layer)) != 0)
                    .Select(h => (box: h, distance: RayDistance(origin, direction, h.worldCenter, h.radius + radius)))
                    .Where(h => h.distance >= 0f && h.distance <= range)
                    .OrderBy(h => h.distance).ToList();
                bool stopped = false;
                foreach (var (box, distance) in hits)
                {
                    if (TeamComponent.GetObjectTeam(box.healthComponent.gameObject) == ownerTeam && ownerTeam != TeamIndex.None) continue;
                    var hit = new BulletHit { direction = direction, point = origin + direction * distance, distance = distance, collider = box, hitHurtBox = box, entityObject = box.healthComponent.gameObject };
                    hitCallback(this, ref hit);
                    if (stopped = (stopperMask & (1 << box.gameObject.layer)) != 0) break;
                }
                if (!stopped && range < maxDistance)
                {
                    var worldHit = new BulletHit { direction = direction, point = ground.point, distance = ground.distance };
                    hitCallback(this, ref worldHit);
                }
                if (tracerEffectPrefab) EffectManager.SpawnEffect(tracerEffectPrefab, new EffectData { origin = origin + direction * range, start = origin }, true);
            }
        }

        Vector3 Spread(Vector3 aim)
        {
            if (maxSpread <= 0f) return aim;
            float angle = minSpread + (maxSpread - minSpread) * (float)Math.Sqrt(UnityEngine.Random.value);
            float roll = UnityEngine.Random.Range(0f, 360f) * Mathf.Deg2Rad;
            float pitch = angle * (float)Math.Sin(roll) * spreadPitchScale, yaw = angle * (float)Math.Cos(roll) * spreadYawScale;
            return Quaternion.LookRotation(aim) * (Quaternion.Euler(pitch, yaw, 0f) * Vector3.forward);
        }

        static float RayDistance(Vector3 origin, Vector3 direction, Vector3 center, float radius)
        {
            float along = Vector3.Dot(center - origin, direction);
            if (along < 0f) return -1f;
            float miss = (origin + direction * along - center).magnitude;
            return miss <= radius ? along : -1f;
        }
    }

    public class BlastAttack
    {
        public enum FalloffModel { None }

        public GameObject attacker;
        public GameObject inflictor;
        public AttackerFiltering attackerFiltering;
        public float baseDamage;
        public float baseForce;
        public bool crit;
        public DamageTypeCombo damageType;
        public Vector3 position;
        public FalloffModel falloffModel;
        public float radius;
        public TeamIndex teamIndex;
        public float procCoefficient = 1f;
        public DamageColorIndex damageColorIndex;

        public static readonly List<BlastAttack> fired = new List<BlastAttack>();

        public struct Result { public int hitCount; }

        /// <summary>Damages every body with a hurt box in radius that is not on the attacker's team.</summary>
        public Result Fire()
        {
            fired.Add(this);
            var result = new Result();
            foreach (var health in UnityEngine.Object.FindObjectsOfType<HurtBox>().Where(h => h.enabled && h.healthComponent && (h.worldCenter - position).magnitude <= radius + h.radius)
                .Select(h => h.healthComponent).Distinct().ToList())
            {
                if (health.gameObject == attacker && attackerFiltering != AttackerFiltering.AlwaysHitSelf && attackerFiltering != AttackerFiltering.AlwaysHit) continue;
                if (health.gameObject != attacker && TeamComponent.GetObjectTeam(health.gameObject) == teamIndex && teamIndex != TeamIndex.None) continue;
                // This stub never applies baseForce or a falloff model, so every body in radius
                // takes full damage and no push. The game's BlastAttack builds a force from
                // baseForce and can scale damage by distance.
                health.TakeDamage(new DamageInfo
                {
                    damage = baseDamage * (crit ? 2f : 1f), crit = crit, attacker = attacker, inflictor = inflictor, position = position,
                    procCoefficient = procCoefficient, damageType = damageType, damageColorIndex = damageColorIndex
                });
                result.hitCount++;
            }
            return result;
        }
    }

    public class EffectData
    {
        public Vector3 origin;
        public Vector3 start;
        public Quaternion rotation = Quaternion.identity;
        public float scale = 1f;
        public HurtBox hurtBoxReference;
        public void SetHurtBoxReference(HurtBox hurtBox) => hurtBoxReference = hurtBox;
    }

    public class EffectComponent : MonoBehaviour
    {
        public string soundName;
        public bool applyScale;
        public bool parentToReferencedTransform;
        public bool positionAtReferencedTransform;
        public bool noEffectData;
        public EffectData effectData;
    }

    public class VFXAttributes : MonoBehaviour
    {
        public enum VFXPriority { Low, Always }
        public enum VFXIntensity { Low }
        public VFXPriority vfxPriority;
        public VFXIntensity vfxIntensity;
        public bool DoNotCullPool;
    }

    public class Tracer : MonoBehaviour
    {
        public GameObject beamObject;
        public float speed = 1f;
        public float length = 1f;
        public float distanceTraveled;
        public float totalDistance;
    }

    public class DestroyOnTimer : MonoBehaviour
    {
        public float duration = 1f;
        void Start() => Destroy(gameObject, duration);
    }

    public class ShakeEmitter : MonoBehaviour
    {
        public struct Wave { public float amplitude; public float frequency; }
        public Wave wave = new Wave { amplitude = 1f, frequency = 1f };
    }

    /// <summary>Spawns effect prefabs into the scene and keeps a list of what was spawned.</summary>
    public static class EffectManager
    {
        public static readonly List<(GameObject prefab, EffectData data)> spawned = new List<(GameObject, EffectData)>();

        public static void SpawnEffect(GameObject effectPrefab, EffectData effectData, bool transmit)
        {
            if (!effectPrefab) return;
            spawned.Add((effectPrefab, effectData));
            var effect = UnityEngine.Object.Instantiate(effectPrefab, effectData.origin, effectData.rotation);
            var component = effect.GetComponent<EffectComponent>();
            if (component && !string.IsNullOrEmpty(component.soundName)) Util.PlaySound(component.soundName, effect);
            if (component && component.parentToReferencedTransform && effectData.hurtBoxReference) effect.transform.SetParent(effectData.hurtBoxReference.transform, false);
            if (!effect.GetComponent<DestroyOnTimer>()) UnityEngine.Object.Destroy(effect, 2f);
        }

        public static void SimpleEffect(GameObject effectPrefab, Vector3 position, Quaternion rotation, bool transmit) =>
            SpawnEffect(effectPrefab, new EffectData { origin = position, rotation = rotation }, transmit);

        public static void SimpleMuzzleFlash(GameObject effectPrefab, GameObject obj, string muzzleName, bool transmit)
        {
            var model = obj ? obj.GetComponent<ModelLocator>()?.modelTransform : null;
            var muzzle = model ? model.GetComponent<ChildLocator>()?.FindChild(muzzleName) : null;
            SimpleEffect(effectPrefab, muzzle ? muzzle.position : obj ? obj.transform.position : Vector3.zero, Quaternion.identity, transmit);
        }
    }

    public static class Util
    {
        public static uint PlaySound(string soundString, GameObject gameObject) => AkSoundEngine.PostEvent(soundString, gameObject);
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward) => QuaternionSafeLookRotation(forward, Vector3.up);
        public static Quaternion QuaternionSafeLookRotation(Vector3 forward, Vector3 upwards) =>
            forward.sqrMagnitude > 1e-10f ? Quaternion.LookRotation(forward, upwards) : Quaternion.identity;
        /// <summary>True with the given percent chance.</summary>
        public static bool CheckRoll(float percentChance, CharacterMaster master = null) => percentChance > 0f && UnityEngine.Random.value * 100f < percentChance;
        public static GameObject FindNetworkObject(NetworkInstanceId id) => NetworkIdentity.Find(id);
        public static bool IsDontDestroyOnLoad(GameObject g) => Engine.IsDontDestroyOnLoad(g);
    }

    public static class Trajectory
    {
        /// <summary>The upward speed that covers the height difference in the given time under gravity.</summary>
        public static float CalculateInitialYSpeed(float timeToTarget, float destinationYOffset) =>
            (destinationYOffset - 0.5f * Physics.gravity.y * timeToTarget * timeToTarget) / timeToTarget;
    }
}

namespace RoR2.Audio
{
    /// <summary>Plays a network sound event at a point; kept in a list.</summary>
    public static class PointSoundManager
    {
        public static readonly List<(string eventName, Vector3 position)> emitted = new List<(string, Vector3)>();
        public static void EmitSoundServer(NetworkSoundEventIndex index, Vector3 position)
        {
            string name = NetworkSoundEventCatalog.GetEventNameFromNetworkIndex(index);
            emitted.Add((name, position));
            AkSoundEngine.PostEvent(name, null);
        }
    }
}
