using M4A1Mod.Modules;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Skills;
using R2API;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1
{
    /// <summary>
    /// Builds one master prefab for the deployable ally. The order in which drivers are added to it
    /// sets their priority: the first driver whose conditions pass is the one used.
    /// </summary>
    public static class AI
    {
        public static GameObject dummyLinkMaster;
        public static DeployableSlot dummylinkSlot;
        public static CharacterBody characterBody;

        /// <summary>
        /// Must run before any driver helper, because they all add components to dummyLinkMaster. A
        /// second call makes a new master, registers another slot and overwrites these fields.
        /// </summary>
        public static void Init(GameObject bodyPrefab, string masterName)
        {
            dummyLinkMaster = Prefabs.CreateBlankMasterPrefab(bodyPrefab, masterName);
            // The limit is the same fixed constant whatever deployableCountMultiplier is passed
            // in.
            dummylinkSlot = DeployableAPI.RegisterDeployableSlot((self, deployableCountMultiplier) => Constants.DummyLink.Skill.maximumDeployed);

            dummyLinkMaster.gameObject.AddComponent<SetDontDestroyOnLoad>(); // Master transform gets moved to DDOL, But i still want the master to be deleted on scene change
            // This holds the body prefab's component, not a spawned instance.
            characterBody = bodyPrefab.GetComponent<CharacterBody>();

            // Set up AI stuff
            var baseAI = dummyLinkMaster.GetComponent<BaseAI>();

            // With almost no damping and no speed cap, the aim snaps to the target on the same
            // frame.
            baseAI.aimVectorDampTime = 0.001f;
            baseAI.aimVectorMaxSpeed = 9999f;
            baseAI.fullVision = true;
            baseAI.enemyAttentionDuration = 5f;

            #region Skill Drivers

            //ranges
            float closeRange = 0f;
            // Assault Rifle range is 0 to this value. closeRange and midRange both being 0 means
            // every weapon driver starts at point blank.
            float assaultRifleRange = Constants.AssaultRifle.maxRange;
            float midRange = 0f;
            float particleCannonRange = Constants.ParticleCannon.range;
            float farRange = 99999f;

            // Override/Generic skill entries - Put these at the top
            Secondary(new SkillDriverProps
            {
                name = "Generic Secondary",
                requireSkillReady = true,
                noRepeat = true
            });

            // These generic entries come before every primary, so a ready secondary, utility or
            // special is always tried before any weapon.
            Utility(new SkillDriverProps
            {
                name = "Generic Utility",
                requireSkillReady = true,
                noRepeat = true,
            });

            Special(new SkillDriverProps
            {
                name = "Generic Special",
                requireSkillReady = true,
                noRepeat = true
            });

            // Primary skill list - This might not be the most efficient way to do this, but this is the easiest way to make this is if someone else wants to decide when to use primary
            
            //ParticleCannon
            Primary(new SkillDriverProps
            {
                name = "Fire Particle Cannon",
                requiredSkill = SkillDefs.particleCannon,
                minDistance = midRange,
                maxDistance = particleCannonRange
            });
            //Minigun
            Primary(new SkillDriverProps
            {
                name = "Fire Minigun",
                requiredSkill = SkillDefs.minigun,
                minDistance = 0,
                maxDistance = Constants.Minigun.maxRange
            });
            //Shotgun
            Primary(new SkillDriverProps
            {
                name = "Fire Shotgun",
                requiredSkill = SkillDefs.shotgun,
                minDistance = 0,
                maxDistance = Constants.Shotgun.maxRange

            });
            //Assault Rifle
            Primary(new SkillDriverProps
            {
                name = "Fire Assault Rifle",
                requiredSkill = SkillDefs.assaultRifle,
                minDistance = closeRange,
                maxDistance = assaultRifleRange
            });
            // Has no required skill and keeps the default maxDistance. It catches any primary
            // whose specific driver did not match, but only inside the shortest weapon range.
            Primary(new SkillDriverProps
            {
                name = "Generic Primary",
            });

            // Chase
            var chase = dummyLinkMaster.AddComponent<AISkillDriver>();
            chase.customName = "Chase";
            // No skill slot, so this driver only moves the ally and never presses a skill.
            chase.skillSlot = SkillSlot.None;
            chase.requireSkillReady = false;
            chase.minDistance = 0;
            // Targets farther than this fall through to Protect Leader.
            chase.maxDistance = farRange;
            chase.moveTargetType = AISkillDriver.TargetType.CurrentEnemy;
            chase.activationRequiresTargetLoS = false;
            chase.activationRequiresAimTargetLoS = false;
            chase.activationRequiresAimConfirmation = false;
            chase.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            chase.moveInputScale = 1;
            chase.aimType = AISkillDriver.AimType.MoveDirection;
            chase.buttonPressType = AISkillDriver.ButtonPressType.Hold;
            chase.shouldSprint = true;
            chase.nextHighPriorityOverride = null;
            chase.driverUpdateTimerOverride = 0.1f; // Update skills and stuff more frequently
            // After chasing, the next selection picks the enemy again instead of keeping the old
            // one.
            chase.resetCurrentEnemyOnNextDriverSelection = true;
            chase.noRepeat = false;
            chase.nextHighPriorityOverride = null;

            // Protect Leader
            var protectLeader = dummyLinkMaster.AddComponent<AISkillDriver>();
            protectLeader.customName = "Protect Leader";
            protectLeader.skillSlot = SkillSlot.None;
            protectLeader.requireSkillReady = false;
            protectLeader.minDistance = 0f;
            // Infinite range and no skill make this the fallback when nothing above matches. It
            // must stay last.
            protectLeader.maxDistance = float.PositiveInfinity;
            protectLeader.moveTargetType = AISkillDriver.TargetType.CurrentLeader;
            protectLeader.activationRequiresTargetLoS = false;
            protectLeader.activationRequiresAimTargetLoS = false;
            protectLeader.activationRequiresAimConfirmation = false;
            protectLeader.movementType = AISkillDriver.MovementType.ChaseMoveTarget;
            protectLeader.moveInputScale = 1;
            protectLeader.aimType = AISkillDriver.AimType.MoveDirection;
            protectLeader.buttonPressType = AISkillDriver.ButtonPressType.Hold;
            protectLeader.shouldSprint = true;
            protectLeader.driverUpdateTimerOverride = 0.1f;
            // Makes Chase the driver tried first on the next selection, so the ally returns to
            // fighting once it is back with its leader.
            protectLeader.nextHighPriorityOverride = chase;

            #endregion
        }

        /// <summary>
        /// Holds the per-driver settings. Anything left unset falls back to the values below.
        /// </summary>
        private class SkillDriverProps
        {
            public string name;
            public SkillDef requiredSkill = null;
            public bool requireSkillReady = false;
            public bool noRepeat = false;
            public float minDistance = 0f;
            /// <summary>
            /// By default a driver only fires within reach of every weapon. Ranges of 40, 20, 60
            /// and 30 give a default of 20.
            /// </summary>
            public float maxDistance = Mathf.Min(Constants.AssaultRifle.maxRange, Constants.Shotgun.maxRange, Constants.ParticleCannon.range, Constants.Minigun.maxRange);
            public AISkillDriver nextHighPriorityOverride = null;
        }

        // should allow custom entries to be set instead of having to have an ai hack for each survivor
        private static AISkillDriver CreateSkillDriver(SkillSlot slot, SkillDriverProps props)
        {
            var newDriver = dummyLinkMaster.AddComponent<AISkillDriver>();

            newDriver.customName = props.name;
            newDriver.skillSlot = slot;
            newDriver.requiredSkill = props.requiredSkill;
            newDriver.requireSkillReady = props.requireSkillReady; // Should only attempt to use the skill if it's ready
            newDriver.requireEquipmentReady = false;
            newDriver.minUserHealthFraction = float.NegativeInfinity; //  If the AI uses the skill on a target, it ignores the user's health 
            newDriver.maxUserHealthFraction = float.PositiveInfinity; //  If the AI uses the skill on a target, it ignores the user's health 
            // A target at exactly zero health fraction fails this minimum.
            newDriver.minTargetHealthFraction = float.Epsilon; // Prevent AI from using skill if the target is dead
            newDriver.maxTargetHealthFraction = Mathf.Infinity; // If the AI uses the skill on a target, it ignores the target's health
            newDriver.minDistance = props.minDistance; // Range cutoff where the skill becomes a valid to use
            newDriver.maxDistance = props.maxDistance; // Similar, but max range the skill becomes invalid to use
            // Without line of sight no weapon driver is selected, so Chase or Protect Leader takes
            // over.
            newDriver.selectionRequiresTargetLoS = true; // Requires a target that is in line of sight for the skill to be selected for use
            newDriver.selectionRequiresOnGround = false; // Requires the AI to be standing on the ground for the skill to be selected for use
            newDriver.selectionRequiresAimTarget = true; // Requires a target is in the aim confirmation cone for the skill to be selected for use
            newDriver.maxTimesSelected = -1; // "unlimited"
            newDriver.moveTargetType = AISkillDriver.TargetType.CurrentEnemy; // Set the target that my AI will path towards to be the current target
            newDriver.activationRequiresTargetLoS = false; // Don't require the target to be in line of sight to cause the dummy to move to it. LoS still required if dummy wants to attack the target, though
            newDriver.activationRequiresAimTargetLoS = false; // Don't require the target to be in line of sight to cause the dummy to turn and  aim at it. LoS still required if the dummy wants to attack the target, though
            newDriver.activationRequiresAimConfirmation = false; // Dummy doesn't need to be aiming precisely torwards the target to cause the dummy to turn and aim at it
            newDriver.movementType = AISkillDriver.MovementType.StrafeMovetarget; // Move around the target
            newDriver.moveInputScale = 1f; // Make the dummy prefer to walk at full speed instead of walking with 70% speed when it uses a skill
            newDriver.aimType = AISkillDriver.AimType.AtMoveTarget; // Makes my AI look at my current move target
            newDriver.ignoreNodeGraph = false; // AI Is allowed to use nodegraph
            newDriver.shouldSprint = true;
            newDriver.shouldFireEquipment = Constants.DummyLink.Dummy.autoEquipmentUsage; // Equipment usage on/off
            newDriver.buttonPressType = AISkillDriver.ButtonPressType.Hold; // AI will hold down the skill key instead of tapping, good for repeatedly firing projectiles like he should.
            newDriver.driverUpdateTimerOverride = -1f; // Enable the AI to spam out its skills as quick as possible, I think
            newDriver.resetCurrentEnemyOnNextDriverSelection = false; // This does the opposite of weird retaliation behavior
            newDriver.noRepeat = props.noRepeat; // Prevent the AI from using the same skill twice in a row
            newDriver.nextHighPriorityOverride = props.nextHighPriorityOverride;

            return newDriver;
        }

        #region CommonDrivers

        /// <summary>
        /// These helpers only fix the slot. Each call appends a driver, so the order of calls in
        /// Init is the priority order.
        /// </summary>
        private static AISkillDriver Primary(SkillDriverProps props)
        {
            return CreateSkillDriver(SkillSlot.Primary, props);
        }
        private static AISkillDriver Secondary(SkillDriverProps props)
        {
            return CreateSkillDriver(SkillSlot.Secondary, props);
        }
        private static AISkillDriver Utility(SkillDriverProps props)
        {
            return CreateSkillDriver(SkillSlot.Utility, props);
        }
        private static AISkillDriver Special(SkillDriverProps props)
        {
            return CreateSkillDriver(SkillSlot.Special, props);
        }

        #endregion
    }
}
