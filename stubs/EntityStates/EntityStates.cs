// Stand-in for the game's entity states (EntityStates): the state base classes with the members the
// plug-in's states use (fixedAge, outer, aim ray, stats, crit roll, recoil, animations), the aimed
// throw base, the survivor pod state base, and the game states the plug-in names or hooks.
using System;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.Playables;

namespace EntityStates
{
    public enum InterruptPriority { Any, Skill, PrioritySkill, Death }

    [Serializable]
    public struct SerializableEntityStateType
    {
        public string typeName;
        public SerializableEntityStateType(Type stateType) { typeName = stateType?.AssemblyQualifiedName; }
        public Type stateType => typeName == null ? null : Type.GetType(typeName);
    }

    public class EntityState
    {
        public EntityStateMachine outer;
        public float fixedAge;
        public float age;

        public GameObject gameObject => outer.gameObject;
        public Transform transform => outer.transform;
        public CharacterBody characterBody => outer.GetComponent<CharacterBody>();
        public SkillLocator skillLocator => outer.GetComponent<SkillLocator>();
        public InputBankTest inputBank => outer.GetComponent<InputBankTest>();
        public CharacterMotor characterMotor => outer.GetComponent<CharacterMotor>();
        public ModelLocator modelLocator => outer.GetComponent<ModelLocator>();
        /// <summary>The local player's objects and the server's AI have authority here.</summary>
        public bool isAuthority => true;

        public virtual void OnEnter() { }
        public virtual void OnExit() { }
        public virtual void FixedUpdate() { }
        public virtual void Update() { }
        public virtual InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Any;

        protected Ray GetAimRay() => inputBank ? inputBank.GetAimRay() : new Ray(transform.position, transform.forward);
        protected Animator GetModelAnimator() => modelLocator && modelLocator.modelTransform ? modelLocator.modelTransform.GetComponent<Animator>() : null;
        protected void PlayAnimation(string layerName, string animationStateName, string playbackRateParam, float duration) =>
            PlayAnimationOnAnimator(GetModelAnimator(), layerName, animationStateName, playbackRateParam, duration);
        /// <summary>
        /// duration and transition are ignored, and the rate parameter is always set to 1, so clips
        /// play at their own speed. The game sets that parameter so that the animation state lasts
        /// duration.
        /// </summary>
        protected static void PlayAnimationOnAnimator(Animator animator, string layerName, string animationStateName, string playbackRateParam, float duration, float transition = 0f)
        {
            if (!animator) return;
            if (playbackRateParam != null) animator.SetFloat(playbackRateParam, 1f);
            animator.Play(animationStateName, animator.GetLayerIndex(layerName));
        }
    }

    public class BaseState : EntityState
    {
        public float attackSpeedStat => characterBody ? characterBody.attackSpeed : 1f;
        public float damageStat => characterBody ? characterBody.damage : 0f;
        public float critStat => characterBody ? characterBody.crit : 0f;
        protected bool RollCrit() => characterBody && Util.CheckRoll(critStat, characterBody.master);
        /// <summary>Camera kick; there is no camera here, so it does nothing.</summary>
        protected void AddRecoil(float verticalMin, float verticalMax, float horizontalMin, float horizontalMax) { }
    }

    public class BaseSkillState : BaseState
    {
        public GenericSkill activatorSkillSlot;
        protected bool IsKeyDownAuthority() =>
            activatorSkillSlot && inputBank && (activatorSkillSlot == skillLocator.primary ? inputBank.skill1.down
                : activatorSkillSlot == skillLocator.secondary ? inputBank.skill2.down
                : activatorSkillSlot == skillLocator.utility ? inputBank.skill3.down : inputBank.skill4.down);
    }

    /// <summary>The body's main state: turns the input bank into movement, skill activations, sprint
    /// and jumps; nothing while riding a vehicle.</summary>
    public class GenericCharacterMain : BaseState
    {
        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (!isAuthority || !inputBank || !characterBody || characterBody.currentVehicle) return;
            characterBody.isSprinting = inputBank.sprint.down;
            if (characterMotor) characterMotor.moveDirection = inputBank.moveVector;
            HandleSkill(skillLocator.primary, inputBank.skill1);
            HandleSkill(skillLocator.secondary, inputBank.skill2);
            HandleSkill(skillLocator.utility, inputBank.skill3);
            HandleSkill(skillLocator.special, inputBank.skill4);
            if (inputBank.jump.justPressed && characterMotor) characterMotor.Jump(characterBody);
        }

        static void HandleSkill(GenericSkill skill, InputBankTest.ButtonState button)
        {
            if (skill && skill.skillDef && (skill.skillDef.mustKeyPress ? button.justPressed : button.down)) skill.ExecuteIfReady();
        }
    }
    public class Idle : EntityState { }

    /// <summary>A dead body's state: it stops moving and nothing interrupts it.</summary>
    public class GenericCharacterDeath : BaseState
    {
        public override void OnEnter()
        {
            base.OnEnter();
            if (characterMotor) characterMotor.moveDirection = Vector3.zero;
        }

        public override InterruptPriority GetMinimumInterruptPriority() => InterruptPriority.Death;
    }

    public class SpawnTeleporterState : BaseState
    {
        public static float initialDelay = 0.5f;
        public static string soundString = "Play_UI_teleport_off_map";

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (fixedAge >= initialDelay) outer.SetNextStateToMain();
        }
    }

    /// <summary>Aims while the skill key is held, keeping the point where the aim ray meets the ground
    /// within maxDistance (else the ray's point at maxDistance); on release fires the projectile and ends.</summary>
    public abstract class AimThrowableBase : BaseSkillState
    {
        public struct TrajectoryInfo
        {
            public Vector3 hitPoint;
        }

        public GameObject arcVisualizerPrefab;
        public GameObject endpointVisualizerPrefab;
        public float endpointVisualizerRadiusScale;
        public float maxDistance;
        public float rayRadius;
        public bool setFuse;
        public float damageCoefficient;
        public GameObject projectilePrefab;
        protected TrajectoryInfo currentTrajectoryInfo;
        protected float projectileBaseSpeed;

        public override void OnEnter()
        {
            base.OnEnter();
            var simple = projectilePrefab ? projectilePrefab.GetComponent<ProjectileSimple>() : null;
            projectileBaseSpeed = simple ? simple.desiredForwardSpeed : 0f;
            UpdateTrajectoryInfo();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            UpdateTrajectoryInfo();
            if (isAuthority && !IsKeyDownAuthority())
            {
                FireProjectile();
                outer.SetNextStateToMain();
            }
        }

        void UpdateTrajectoryInfo()
        {
            Ray aim = GetAimRay();
            // The hit point comes from one straight raycast. The game's AimThrowableBase instead
            // works out a ballistic arc from the projectile speed, which this stub never uses for
            // aiming.
            currentTrajectoryInfo.hitPoint = Physics.Raycast(aim.origin, aim.direction, out RaycastHit hit, maxDistance, LayerIndex.world.mask)
                ? hit.point : aim.GetPoint(maxDistance);
        }

        /// <summary>
        /// This method is empty in this stub, so a subclass that does not override it fires
        /// nothing. The game's version launches projectilePrefab toward the aimed point.
        /// </summary>
        public virtual void FireProjectile() { }
    }
}

namespace EntityStates.Toolbot
{
    public class AimStunDrone : AimThrowableBase { }
}

namespace EntityStates.Commando.CommandoWeapon
{
    public class FirePistol2 : BaseSkillState
    {
        public static GameObject hitEffectPrefab;
    }
}

namespace EntityStates.Captain.Weapon
{
    public class CallAirstrikeBase : BaseSkillState
    {
        public static GameObject muzzleFlashEffect;
    }
}

namespace EntityStates.SurvivorPod
{
    public class SurvivorPodBaseState : EntityState
    {
        protected SurvivorPodController survivorPodController => outer.GetComponent<SurvivorPodController>();
        protected VehicleSeat vehicleSeat => outer.GetComponent<VehicleSeat>();
    }
}

namespace EntityStates.Missions.BrotherEncounter
{
    public class PreEncounter : BaseState
    {
        static readonly On.EntityStates.Missions.BrotherEncounter.PreEncounter.orig_OnEnter body = self => { };
        public override void OnEnter() => On.HookEndpoints.Chain<On.EntityStates.Missions.BrotherEncounter.PreEncounter.hook_OnEnter, On.EntityStates.Missions.BrotherEncounter.PreEncounter.orig_OnEnter>(body)(this);
    }
}

namespace EntityStates.Missions.ProvidenceBossEncounter
{
    public class PreEncounter : BaseState
    {
        static readonly On.EntityStates.Missions.ProvidenceBossEncounter.PreEncounter.orig_OnEnter body = self => { };
        public override void OnEnter() => On.HookEndpoints.Chain<On.EntityStates.Missions.ProvidenceBossEncounter.PreEncounter.hook_OnEnter, On.EntityStates.Missions.ProvidenceBossEncounter.PreEncounter.orig_OnEnter>(body)(this);
    }
}

namespace EntityStates.MeridianEvent
{
    public class MeridianEventStart : BaseState
    {
        static readonly On.EntityStates.MeridianEvent.MeridianEventStart.orig_OnEnter body = self => { };
        public override void OnEnter() => On.HookEndpoints.Chain<On.EntityStates.MeridianEvent.MeridianEventStart.hook_OnEnter, On.EntityStates.MeridianEvent.MeridianEventStart.orig_OnEnter>(body)(this);
    }
}

namespace EntityStates.Missions.ChampRush
{
    public class ChampRushMissionBaseState : BaseState { }
}

namespace EntityStates.SolusWing2
{
    public class Mission0ACutscene : BaseState
    {
        static readonly On.EntityStates.SolusWing2.Mission0ACutscene.orig_OnCutsceneFinished body = (self, d) => { };
        public void OnCutsceneFinished(PlayableDirector director) => On.HookEndpoints.Chain<On.EntityStates.SolusWing2.Mission0ACutscene.hook_OnCutsceneFinished, On.EntityStates.SolusWing2.Mission0ACutscene.orig_OnCutsceneFinished>(body)(this, director);
    }
}

namespace EntityStates.SolusHeart.PhasePreFightCutscene
{
    public class MissionPreFightCutscene : BaseState
    {
        static readonly On.EntityStates.SolusHeart.PhasePreFightCutscene.MissionPreFightCutscene.orig_OnCutsceneFinished body = (self, d) => { };
        public void OnCutsceneFinished(PlayableDirector director) => On.HookEndpoints.Chain<On.EntityStates.SolusHeart.PhasePreFightCutscene.MissionPreFightCutscene.hook_OnCutsceneFinished, On.EntityStates.SolusHeart.PhasePreFightCutscene.MissionPreFightCutscene.orig_OnCutsceneFinished>(body)(this, director);
    }
}
