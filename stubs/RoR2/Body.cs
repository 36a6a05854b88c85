// Stand-in for the game's character bodies (RoR2): CharacterBody with base stats, level growth,
// RecalculateStatsAPI arguments, buffs and timed buffs (first-gained / final-lost are hookable),
// and the components a body carries (model locator, child locator, motor, input bank, team,
// health, hurt boxes, death behaviour, state machines).
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using R2API;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public enum BodyIndex { None = -1 }
    public enum HullClassification { Human }
    public enum TeamIndex : sbyte { None = -1, Neutral = 0, Player = 1, Monster = 2 }

    public class CharacterBody : NetworkBehaviour
    {
        [Flags]
        public enum BodyFlags { None = 0, ImmuneToExecutes = 16, SprintAnyDirection = 32 }

        public struct TimedBuff
        {
            public BuffIndex buffIndex;
            public float timer;
        }

        public string baseNameToken;
        public string subtitleNameToken;
        public Color bodyColor = Color.white;
        public Texture portraitIcon;
        public BodyFlags bodyFlags;
        public GameObject _defaultCrosshairPrefab;
        public bool hideCrosshair;
        public VehicleSeat currentVehicle;
        public GameObject preferredPodPrefab;
        public HullClassification hullClassification;
        public bool autoCalculateLevelStats;
        public float baseMaxHealth = 100f, levelMaxHealth = 30f;
        public float baseRegen = 1f, levelRegen = 0.2f;
        public float baseMoveSpeed = 7f, levelMoveSpeed;
        public float baseAcceleration = 80f;
        public float baseJumpPower = 15f, levelJumpPower;
        public float baseDamage = 12f, levelDamage = 2.4f;
        public float baseAttackSpeed = 1f, levelAttackSpeed;
        public float baseCrit = 1f, levelCrit;
        public float baseArmor, levelArmor;
        public int baseJumpCount = 1;
        public float sprintingSpeedMultiplier = 1.45f;

        public BodyIndex bodyIndex = BodyIndex.None;
        public CharacterMaster master;
        public float level = 1f;
        public bool isSprinting;
        public readonly List<TimedBuff> timedBuffs = new List<TimedBuff>();
        int[] buffs = new int[0];
        public float spreadBloom;
        public float aimTimer;
        public int increasePrimaryDamageStacks;

        public float maxHealth { get; private set; }
        public float regen { get; private set; }
        public float moveSpeed { get; private set; }
        public float acceleration { get; private set; }
        public float jumpPower { get; private set; }
        public int maxJumpCount { get; private set; }
        public float damage { get; private set; }
        public float attackSpeed { get; private set; }
        public float crit { get; private set; }
        public float armor { get; private set; }

        public GameObject masterObject => master ? master.gameObject : null;
        public Inventory inventory => master ? master.inventory : null;
        public HealthComponent healthComponent => GetComponent<HealthComponent>();
        public ModelLocator modelLocator => GetComponent<ModelLocator>();
        public SkillLocator skillLocator => GetComponent<SkillLocator>();
        public CharacterMotor characterMotor => GetComponent<CharacterMotor>();
        public InputBankTest inputBank => GetComponent<InputBankTest>();
        /// <summary>
        /// Fixed at one unit above the transform in this stub; the game's corePosition follows the
        /// body's core transform.
        /// </summary>
        public Vector3 corePosition => transform.position + Vector3.up;

        public static event Action<CharacterBody> onBodyStartGlobal;

        void Awake() => RecalculateStats();
        void Start() => onBodyStartGlobal?.Invoke(this);

        void FixedUpdate()
        {
            for (int i = timedBuffs.Count - 1; i >= 0; i--)
            {
                var t = timedBuffs[i];
                t.timer -= Time.fixedDeltaTime;
                if (t.timer > 0f) { timedBuffs[i] = t; continue; }
                timedBuffs.RemoveAt(i);
                RemoveBuff(t.buffIndex);
            }
            aimTimer = Math.Max(0f, aimTimer - Time.fixedDeltaTime);
        }

        /// <summary>Base plus level growth, then the RecalculateStatsAPI arguments.</summary>
        public void RecalculateStats()
        {
            float levels = level - 1f;
            // Inventory items take no part in these stats, unlike the game's RecalculateStats, and
            // only three of the API's arguments are read.
            var args = RecalculateStatsAPI.Collect(this);
            maxHealth = baseMaxHealth + levelMaxHealth * levels;
            regen = baseRegen + levelRegen * levels;
            moveSpeed = (baseMoveSpeed + levelMoveSpeed * levels) * (1f + args.moveSpeedMultAdd);
            acceleration = baseAcceleration;
            jumpPower = baseJumpPower + levelJumpPower * levels;
            maxJumpCount = baseJumpCount;
            damage = baseDamage + levelDamage * levels;
            attackSpeed = baseAttackSpeed + levelAttackSpeed * levels;
            crit = baseCrit + levelCrit * levels;
            armor = baseArmor + levelArmor * levels + args.armorAdd;
            sprintSpeedAdd = args.sprintSpeedAdd;
            var health = GetComponent<HealthComponent>();
            if (health != null && health.health <= 0f && health.alive) health.health = maxHealth;
        }

        internal float sprintSpeedAdd;
        /// <summary>Speed while sprinting: move speed times the sprint multiplier plus the API's sprint speed.</summary>
        public float sprintSpeed => moveSpeed * (sprintingSpeedMultiplier + sprintSpeedAdd);

        int BuffCount(BuffIndex index) => index >= 0 && (int)index < buffs.Length ? buffs[(int)index] : 0;
        public int GetBuffCount(BuffDef def) => def ? BuffCount(def.buffIndex) : 0;
        public bool HasBuff(BuffDef def) => GetBuffCount(def) > 0;
        public bool HasBuff(BuffIndex index) => BuffCount(index) > 0;

        public void AddBuff(BuffDef def) { if (def) AddBuff(def.buffIndex); }
        public void AddBuff(BuffIndex index)
        {
            // There is no server check here or in RemoveBuff; the game's AddBuff and RemoveBuff
            // only act on an active server and log a warning when called on a client.
            if (index < 0) return;
            if (buffs.Length <= (int)index) Array.Resize(ref buffs, Math.Max(BuffCatalog.buffCount, (int)index + 1));
            var def = BuffCatalog.GetBuffDef(index);
            if (buffs[(int)index] > 0 && def && !def.canStack) return;
            if (++buffs[(int)index] == 1) OnBuffFirstStackGained(def);
            RecalculateStats();
        }

        public void RemoveBuff(BuffDef def) { if (def) RemoveBuff(def.buffIndex); }
        public void RemoveBuff(BuffIndex index)
        {
            if (BuffCount(index) <= 0) return;
            if (--buffs[(int)index] == 0) OnBuffFinalStackLost(BuffCatalog.GetBuffDef(index));
            RecalculateStats();
        }

        /// <summary>A stacking buff gets a new timed stack; a non-stacking one has its timer refreshed.</summary>
        public void AddTimedBuff(BuffDef def, float duration)
        {
            if (!def) return;
            int existing = timedBuffs.FindIndex(t => t.buffIndex == def.buffIndex);
            if (!def.canStack && existing >= 0)
            {
                timedBuffs[existing] = new TimedBuff { buffIndex = def.buffIndex, timer = Math.Max(timedBuffs[existing].timer, duration) };
                return;
            }
            if (!def.canStack && HasBuff(def)) return;
            timedBuffs.Add(new TimedBuff { buffIndex = def.buffIndex, timer = duration });
            AddBuff(def);
        }

        static readonly On.RoR2.CharacterBody.orig_OnBuffFirstStackGained firstGained = (self, def) => { };
        static readonly On.RoR2.CharacterBody.orig_OnBuffFinalStackLost finalLost = (self, def) => { };
        void OnBuffFirstStackGained(BuffDef def) => On.HookEndpoints.Chain<On.RoR2.CharacterBody.hook_OnBuffFirstStackGained, On.RoR2.CharacterBody.orig_OnBuffFirstStackGained>(firstGained)(this, def);
        void OnBuffFinalStackLost(BuffDef def) => On.HookEndpoints.Chain<On.RoR2.CharacterBody.hook_OnBuffFinalStackLost, On.RoR2.CharacterBody.orig_OnBuffFinalStackLost>(finalLost)(this, def);

        public void SetAimTimer(float duration) => aimTimer = duration;
        public void AddSpreadBloom(float value) => spreadBloom += value;
        public void AddIncreasePrimaryDamageStack() => increasePrimaryDamageStacks++;

        /// <summary>The server summons the master as a minion of the builder's master at the point.</summary>
        public void SendConstructTurret(CharacterBody builder, Vector3 position, Quaternion rotation, MasterCatalog.MasterIndex masterIndex)
            => CharacterMaster.ConstructTurret(builder, position, rotation, masterIndex);
    }

    public class ModelLocator : MonoBehaviour
    {
        public Transform modelTransform;
        public Transform modelBaseTransform;
        public float desiredModelScale = 1f;
        public bool compensateForInitialScale;
        public bool autoUpdateModelTransform = true;
        public bool dontDetatchFromParent;
        public bool noCorpse;
        public bool dontReleaseModelOnDeath;
        public bool preserveModel;
        public bool forceCulled;
        public bool normalizeToFloor;
    }

    internal static class TransformExtensions
    {
        public static IEnumerable<Transform> SelfAndDescendantsPublic(this Transform t)
        {
            yield return t;
            for (int i = 0; i < t.childCount; i++)
                foreach (var d in t.GetChild(i).SelfAndDescendantsPublic()) yield return d;
        }
    }

    public class CharacterModel : MonoBehaviour
    {
        [Serializable]
        public struct RendererInfo
        {
            public Renderer renderer;
            public Material defaultMaterial;
            public UnityEngine.Rendering.ShadowCastingMode defaultShadowCastingMode;
            public bool ignoreOverlays;
        }

        public CharacterBody body;
        public RendererInfo[] baseRendererInfos = new RendererInfo[0];
        public ItemDisplayRuleSet itemDisplayRuleSet;

        static readonly On.RoR2.CharacterModel.orig_Start startBody = self => { };
        public void Start() => On.HookEndpoints.Chain<On.RoR2.CharacterModel.hook_Start, On.RoR2.CharacterModel.orig_Start>(startBody)(this);
    }

    public class ModelSkinController : MonoBehaviour
    {
        public SkinDef[] skins = new SkinDef[0];
    }

    public class SkinDef : ScriptableObject
    {
        public string nameToken;
        public Sprite icon;
        public GameObject rootObject;
        public UnlockableDef unlockableDef;
        public CharacterModel.RendererInfo[] rendererInfos = new CharacterModel.RendererInfo[0];
    }

    public class ItemDisplayRuleSet : ScriptableObject
    {
        [Serializable]
        public struct KeyAssetRuleGroup { }
        public KeyAssetRuleGroup[] keyAssetRuleGroups = new KeyAssetRuleGroup[0];
    }

    public class CharacterDirection : MonoBehaviour
    {
        public Animator modelAnimator;
    }

    public class SetStateOnHurt : MonoBehaviour
    {
        public EntityStateMachine targetStateMachine;
        public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];
    }
    public class Interactor : MonoBehaviour { }
    public class EntityLocator : MonoBehaviour { public GameObject entity; }
    public class SetDontDestroyOnLoad : MonoBehaviour
    {
        void Awake() => DontDestroyOnLoad(gameObject);
    }

    public class TeamComponent : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
        static readonly List<TeamComponent> members = new List<TeamComponent>();
        void OnEnable() => members.Add(this);
        void OnDisable() => members.Remove(this);
        public static IReadOnlyList<TeamComponent> GetTeamMembers(TeamIndex team) => members.Where(m => m && m.teamIndex == team).ToList();
        public static TeamIndex GetObjectTeam(GameObject g) => g ? g.GetComponent<TeamComponent>()?.teamIndex ?? TeamIndex.None : TeamIndex.None;
    }

    public class TeamFilter : MonoBehaviour
    {
        public TeamIndex teamIndex = TeamIndex.None;
    }

    public class HurtBox : Collider
    {
        public enum DamageModifier { Normal }
        public DamageModifier damageModifier;
        public short indexInGroup;
        public HealthComponent healthComponent;
        public bool isBullseye;
        public HurtBoxGroup hurtBoxGroup;
    }

    public class HurtBoxGroup : MonoBehaviour
    {
        public HurtBox[] hurtBoxes = new HurtBox[0];
        public HurtBox mainHurtBox;
        public int bullseyeCount;
    }

    public class InputBankTest : MonoBehaviour
    {
        public struct ButtonState
        {
            public bool down;
            public bool wasDown;
            public bool justPressed => down && !wasDown;
            public void PushState(bool newState) { wasDown = down; down = newState; }
        }
        public ButtonState skill1, skill2, skill3, skill4, jump, sprint, activateEquipment;
        public Vector3 aimDirection = Vector3.forward;
        public Vector3 moveVector;
        /// <summary>
        /// Fixed at one unit above the object in this stub; in the game the aim origin follows the
        /// body's aim origin transform.
        /// </summary>
        public Vector3 aimOrigin => transform.position + Vector3.up;
        public Ray GetAimRay() => new Ray(aimOrigin, aimDirection);
    }

    /// <summary>Moves its body by velocity each step: the horizontal velocity turns toward moveDirection
    /// times the body's speed at its acceleration; above the ground (y = 0) gravity pulls it down;
    /// landing resets the jump count. Still while its body rides a vehicle.</summary>
    public class CharacterMotor : MonoBehaviour
    {
        public Vector3 velocity;
        public Vector3 moveDirection;
        public float mass = 100f;
        public int jumpCount;
        public bool isGrounded => transform.position.y <= 0f && velocity.y <= 0f;

        public void Jump(CharacterBody body)
        {
            if (jumpCount >= body.maxJumpCount) return;
            jumpCount++;
            velocity.y = body.jumpPower;
        }

        void FixedUpdate()
        {
            var body = GetComponent<CharacterBody>();
            if (!body || body.currentVehicle) return;
            float dt = Time.fixedDeltaTime, step = body.acceleration * dt;
            Vector3 flat = new Vector3(velocity.x, 0f, velocity.z);
            Vector3 change = moveDirection * (body.isSprinting ? body.sprintSpeed : body.moveSpeed) - flat;
            flat += change.magnitude <= step ? change : change.normalized * step;
            velocity = new Vector3(flat.x, isGrounded ? 0f : velocity.y + Physics.gravity.y * dt, flat.z);
            Vector3 position = transform.position + velocity * dt;
            if (position.y <= 0f)
            {
                position.y = 0f;
                velocity.y = Math.Max(0f, velocity.y);
                jumpCount = 0;
            }
            transform.position = position;
        }

        public void ApplyForce(Vector3 force, bool alwaysApply = false, bool disableAirControlUntilCollision = false)
        {
            // disableAirControlUntilCollision is ignored here, whereas the game's motor keeps the
            // flag and reduces air control until the body touches something.
            if (isGrounded && !alwaysApply && force.y < mass * 0.1f) force.y = 0f;
            velocity += force / mass;
        }
    }

    public class CharacterDeathBehavior : MonoBehaviour
    {
        public EntityStateMachine deathStateMachine;
        public SerializableEntityStateType deathState = new SerializableEntityStateType(typeof(GenericCharacterDeath));
        public EntityStateMachine[] idleStateMachine = new EntityStateMachine[0];
        public bool dead;

        /// <summary>Puts the death machine in the death state and the others in idle, tells the master
        /// its body died; the corpse, its hurt boxes off, stays 4 s.</summary>
        public void OnDeath()
        {
            if (dead) return;
            dead = true;
            if (deathStateMachine) deathStateMachine.SetNextState(EntityStateCatalog.InstantiateState(deathState.stateType));
            foreach (var machine in idleStateMachine) if (machine) machine.SetNextState(new Idle());
            foreach (var hurtBox in GetComponentsInChildren<HurtBox>(true)) hurtBox.enabled = false;
            var body = GetComponent<CharacterBody>();
            if (body && body.master)
            {
                body.master.lostBodyToDeath = true;
                body.master.OnBodyDeath(body);
            }
            Destroy(gameObject, 4f);
        }
    }
}

namespace UnityEngine.Rendering
{
    public enum ShadowCastingMode { Off, On }
}

/// <summary>Finds children of this object by name, at any depth.</summary>
public class ChildLocator : MonoBehaviour
{
    /// <summary>
    /// Matches a child by its GameObject name anywhere in the hierarchy. The game's ChildLocator
    /// looks names up in its own list of name and transform pairs, and those names need not match
    /// the objects' names.
    /// </summary>
    public Transform FindChild(string childName) =>
        RoR2.TransformExtensions.SelfAndDescendantsPublic(transform).FirstOrDefault(t => t.gameObject.name == childName);
    public GameObject FindChildGameObject(string childName) => FindChild(childName)?.gameObject;
}
