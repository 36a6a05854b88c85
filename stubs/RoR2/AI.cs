// Stand-in for the game's AI (RoR2.CharacterAI): BaseAI on a master picks its nearest enemy, evaluates
// its AISkillDrivers in order and drives its body through the input bank each fixed step; the world
// is flat and open, so line of sight always holds.
using System.Linq;
using System.Runtime.CompilerServices;
using RoR2.Navigation;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.CharacterAI
{
    public class AISkillDriver : MonoBehaviour
    {
        public enum TargetType { CurrentEnemy, CurrentLeader }
        public enum MovementType { Stop, ChaseMoveTarget, StrafeMovetarget, FleeMoveTarget }
        public enum AimType { None, AtMoveTarget, AtCurrentEnemy, AtCurrentLeader, MoveDirection }
        public enum ButtonPressType { Hold, TapContinuous }

        public string customName;
        public SkillSlot skillSlot;
        public SkillDef requiredSkill;
        public bool requireSkillReady;
        public bool requireEquipmentReady;
        public float minUserHealthFraction = float.NegativeInfinity, maxUserHealthFraction = float.PositiveInfinity;
        public float minTargetHealthFraction = float.NegativeInfinity, maxTargetHealthFraction = float.PositiveInfinity;
        public float minDistance, maxDistance = float.PositiveInfinity;
        public bool selectionRequiresTargetLoS;
        public bool selectionRequiresOnGround;
        public bool selectionRequiresAimTarget;
        public int maxTimesSelected = -1;
        public TargetType moveTargetType;
        public bool activationRequiresTargetLoS;
        public bool activationRequiresAimTargetLoS;
        public bool activationRequiresAimConfirmation;
        public MovementType movementType;
        public float moveInputScale = 1f;
        public AimType aimType;
        public bool ignoreNodeGraph;
        public bool shouldSprint;
        public bool shouldFireEquipment;
        public ButtonPressType buttonPressType;
        public float driverUpdateTimerOverride = -1f;
        public bool resetCurrentEnemyOnNextDriverSelection;
        public bool noRepeat;
        public AISkillDriver nextHighPriorityOverride;
    }

    public class BaseAI : MonoBehaviour
    {
        /// <summary>A body the AI follows, fights or aims at; setting the object finds its body and health.</summary>
        public class Target
        {
            GameObject target;
            public CharacterBody characterBody;
            public HealthComponent healthComponent;
            public GameObject gameObject
            {
                get => target;
                set
                {
                    target = value;
                    characterBody = value ? value.GetComponent<CharacterBody>() : null;
                    healthComponent = characterBody ? characterBody.healthComponent : null;
                }
            }
        }

        public struct SkillDriverEvaluation
        {
            public AISkillDriver dominantSkillDriver;
            public Target target;
            public Target aimTarget;
        }

        public struct BodyInputs
        {
            public Vector3 desiredAimDirection;
            public Vector3 moveVector;
            public bool pressSprint, pressJump, pressActivateEquipment;
            public bool pressSkill1, pressSkill2, pressSkill3, pressSkill4;
        }

        public float aimVectorDampTime;
        public float aimVectorMaxSpeed;
        public bool fullVision;
        public float enemyAttentionDuration;
        public readonly Target leader = new Target();
        public readonly Target currentEnemy = new Target();
        public SkillDriverEvaluation skillDriverEvaluation;
        public BodyInputs bodyInputs;
        float driverTimer;
        AISkillDriver lastDriver;
        bool tapped;

        public CharacterMaster master => GetComponent<CharacterMaster>();
        public CharacterBody body => master ? master.GetBody() : null;
        public InputBankTest bodyInputBank => body ? body.inputBank : null;
        public AISkillDriver[] skillDrivers => GetComponents<AISkillDriver>();

        public NodeGraph GetDesiredSpawnNodeGraph() => SceneInfo.instance ? SceneInfo.instance.GetNodeGraph(MapNodeGroup.GraphType.Ground) : null;

        /// <summary>Drivers are evaluated again when the dominant one's update time (0.2 s unless it
        /// overrides it) has passed; the body's inputs are set every step.</summary>
        void FixedUpdate()
        {
            if (!bodyInputBank) return;
            driverTimer -= Time.fixedDeltaTime;
            if (driverTimer <= 0f)
            {
                currentEnemy.gameObject = FindEnemy();
                skillDriverEvaluation = EvaluateSkillDrivers();
                var driver = skillDriverEvaluation.dominantSkillDriver;
                driverTimer = driver && driver.driverUpdateTimerOverride >= 0f ? driver.driverUpdateTimerOverride : 0.2f;
            }
            SetBodyInputs();
            UpdateBodyInputs();
        }

        /// <summary>The nearest living body of another team.</summary>
        GameObject FindEnemy()
        {
            // Every evaluation takes the nearest enemy at any range, and enemyAttentionDuration
            // and fullVision are not read. The game's BaseAI keeps its current enemy for the
            // attention duration and limits its search to the body's vision unless fullVision is
            // set.
            var team = TeamComponent.GetObjectTeam(body.gameObject);
            return FindObjectsOfType<CharacterBody>()
                .Where(b => TeamComponent.GetObjectTeam(b.gameObject) is var t && t != team && t > TeamIndex.Neutral && b.healthComponent && b.healthComponent.alive)
                .OrderBy(b => (b.transform.position - body.transform.position).sqrMagnitude).FirstOrDefault()?.gameObject;
        }

        Target TargetOf(AISkillDriver.TargetType type) => type switch
        {
            AISkillDriver.TargetType.CurrentEnemy => currentEnemy,
            AISkillDriver.TargetType.CurrentLeader => leader,
            _ => null
        };

        /// <summary>The first driver (after the last one's high-priority override) whose skill, target
        /// distance and target health fit; a noRepeat driver is not picked twice in a row.</summary>
        SkillDriverEvaluation EvaluateSkillDrivers()
        {
            // Unlike the game's BaseAI, this evaluation does not check the user's health bounds,
            // maxTimesSelected, selectionRequiresOnGround or requireEquipmentReady, so a driver
            // that depends on any of them can be picked when the game would skip it.
            var drivers = skillDrivers.AsEnumerable();
            if (lastDriver && lastDriver.nextHighPriorityOverride) drivers = drivers.Prepend(lastDriver.nextHighPriorityOverride);
            foreach (var driver in drivers)
            {
                var target = TargetOf(driver.moveTargetType);
                if (target == null || !target.characterBody || (driver.noRepeat && driver == lastDriver) || !SkillFits(driver)) continue;
                float distance = (target.characterBody.transform.position - body.transform.position).magnitude;
                float health = target.healthComponent ? target.healthComponent.combinedHealthFraction : 0f;
                if (distance < driver.minDistance || distance > driver.maxDistance || health < driver.minTargetHealthFraction || health > driver.maxTargetHealthFraction) continue;
                var aimTarget = driver.aimType == AISkillDriver.AimType.AtMoveTarget ? target : driver.aimType == AISkillDriver.AimType.AtCurrentEnemy ? currentEnemy
                    : driver.aimType == AISkillDriver.AimType.AtCurrentLeader ? leader : null;
                if (driver.selectionRequiresAimTarget && !(aimTarget?.characterBody)) continue;
                lastDriver = driver;
                return new SkillDriverEvaluation { dominantSkillDriver = driver, target = target, aimTarget = aimTarget };
            }
            lastDriver = null;
            return default;
        }

        bool SkillFits(AISkillDriver driver)
        {
            if (driver.skillSlot == SkillSlot.None) return true;
            var skill = body.skillLocator ? body.skillLocator.GetSkill(driver.skillSlot) : null;
            return skill && (!driver.requiredSkill || skill.skillDef == driver.requiredSkill) && (!driver.requireSkillReady || skill.IsReady());
        }

        /// <summary>Moves toward (or around, or away from) the dominant driver's target, aims as it
        /// says and presses its skill, sprint and equipment.</summary>
        void SetBodyInputs()
        {
            var inputs = new BodyInputs { desiredAimDirection = bodyInputBank.aimDirection };
            var driver = skillDriverEvaluation.dominantSkillDriver;
            var target = skillDriverEvaluation.target?.characterBody;
            if (driver && target)
            {
                var toTarget = target.transform.position - body.transform.position;
                toTarget.y = 0f;
                toTarget = toTarget.normalized;
                inputs.moveVector = driver.moveInputScale * (driver.movementType switch
                {
                    AISkillDriver.MovementType.ChaseMoveTarget => toTarget,
                    AISkillDriver.MovementType.FleeMoveTarget => -toTarget,
                    AISkillDriver.MovementType.StrafeMovetarget => Vector3.Cross(Vector3.up, toTarget),
                    _ => Vector3.zero
                });
                var aimAt = skillDriverEvaluation.aimTarget?.characterBody;
                // The aim direction is set at once here. The game's BaseAI eases the aim toward
                // its goal using aimVectorDampTime and aimVectorMaxSpeed, which this stub never
                // reads.
                if (driver.aimType == AISkillDriver.AimType.MoveDirection && inputs.moveVector != Vector3.zero) inputs.desiredAimDirection = inputs.moveVector.normalized;
                else if (aimAt) inputs.desiredAimDirection = (aimAt.corePosition - bodyInputBank.aimOrigin).normalized;
                tapped = driver.buttonPressType == AISkillDriver.ButtonPressType.TapContinuous && !tapped;
                bool press = driver.buttonPressType == AISkillDriver.ButtonPressType.Hold || tapped;
                inputs.pressSkill1 = press && driver.skillSlot == SkillSlot.Primary;
                inputs.pressSkill2 = press && driver.skillSlot == SkillSlot.Secondary;
                inputs.pressSkill3 = press && driver.skillSlot == SkillSlot.Utility;
                inputs.pressSkill4 = press && driver.skillSlot == SkillSlot.Special;
                inputs.pressSprint = driver.shouldSprint;
                inputs.pressActivateEquipment = driver.shouldFireEquipment;
            }
            bodyInputs = inputs;
        }

        /// <summary>Pushes the body inputs into the body's input bank.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UpdateBodyInputs()
        {
            var bank = bodyInputBank;
            if (!bank) return;
            bank.skill1.PushState(bodyInputs.pressSkill1);
            bank.skill2.PushState(bodyInputs.pressSkill2);
            bank.skill3.PushState(bodyInputs.pressSkill3);
            bank.skill4.PushState(bodyInputs.pressSkill4);
            bank.sprint.PushState(bodyInputs.pressSprint);
            bank.jump.PushState(bodyInputs.pressJump);
            bank.activateEquipment.PushState(bodyInputs.pressActivateEquipment);
            bank.moveVector = bodyInputs.moveVector;
            bank.aimDirection = bodyInputs.desiredAimDirection;
        }
    }
}
