// Stand-in for the game's skills (RoR2, RoR2.Skills): SkillDef with its stock and timing rules
// (HasRequiredStockAndDelay is hookable), SkillFamily, GenericSkill (stock, recharge, overrides by
// priority, cooldown scale, temporary penalty; Start is hookable), SkillLocator, EntityStateMachine
// and NetworkStateMachine.
using System;
using System.Collections.Generic;
using System.Linq;
using EntityStates;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.Skills
{
    public class SkillDef : ScriptableObject
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        public string[] keywordTokens = new string[0];
        public Sprite icon;
        public SerializableEntityStateType activationState;
        public string activationStateMachineName = "Weapon";
        public InterruptPriority interruptPriority = InterruptPriority.Any;
        public float baseRechargeInterval = 1f;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;
        public bool attackSpeedBuffsRestockSpeed;
        public bool resetCooldownTimerOnUse;
        public bool fullRestockOnAssign = true;
        public bool dontAllowPastMaxStocks;
        public bool beginSkillCooldownOnSkillEnd;
        public bool cancelSprintingOnActivation = true;
        public bool forceSprintDuringState;
        public bool canceledFromSprinting;
        public bool isCombatSkill = true;
        public bool mustKeyPress;
        public int skillIndex { get; set; } = -1;

        static readonly On.RoR2.Skills.SkillDef.orig_HasRequiredStockAndDelay hasRequired = (self, slot) => slot.stock >= self.requiredStock;
        public bool HasRequiredStockAndDelay(GenericSkill skillSlot) =>
            On.HookEndpoints.Chain<On.RoR2.Skills.SkillDef.hook_HasRequiredStockAndDelay, On.RoR2.Skills.SkillDef.orig_HasRequiredStockAndDelay>(hasRequired)(this, skillSlot);

        public virtual bool IsReady(GenericSkill skillSlot) => HasRequiredStockAndDelay(skillSlot);
    }

    public class SkillFamily : ScriptableObject
    {
        [Serializable]
        public struct Variant
        {
            public SkillDef skillDef;
            public ViewablesCatalog.Node viewableNode;
        }
        public Variant[] variants = new Variant[0];
        public uint defaultVariantIndex;
        public SkillDef defaultSkillDef => variants.Length > (int)defaultVariantIndex ? variants[defaultVariantIndex].skillDef : null;
        public int catalogIndex { get; set; } = -1;
    }
}

namespace RoR2
{
    public enum SkillSlot { None = -1, Primary, Secondary, Utility, Special }

    public static class ViewablesCatalog
    {
        public class Node
        {
            /// <summary>
            /// The constructor stores nothing in this stub, unlike the game's Node, which keeps its
            /// name and parent.
            /// </summary>
            public Node(string name, bool isFolder, Node parent = null) { }
        }
    }

    public class GenericSkill : MonoBehaviour
    {
        public enum SkillOverridePriority { Default, Upgrade, Replacement }

        public string skillName;
        public SkillFamily _skillFamily;
        public SkillFamily skillFamily => _skillFamily;

        SkillDef baseSkillDef;
        readonly List<(object source, SkillDef def, SkillOverridePriority priority)> overrides = new List<(object, SkillDef, SkillOverridePriority)>();
        public int stock;
        public float rechargeStopwatch;
        public float temporaryCooldownPenalty;
        public float cooldownScale = 1f;

        public SkillDef baseSkill => baseSkillDef ?? skillFamily?.defaultSkillDef;
        /// <summary>The highest-priority override, else the base skill.</summary>
        public SkillDef skillDef => overrides.Count > 0 ? overrides.OrderBy(o => o.priority).Last().def : baseSkill;
        public CharacterBody characterBody => GetComponent<CharacterBody>();
        /// <summary>
        /// Stock cap here is only the def's baseMaxStock, unlike the game's GenericSkill, which
        /// also adds bonus stock granted by the body.
        /// </summary>
        public int maxStock => skillDef ? skillDef.baseMaxStock : 0;
        public float baseRechargeInterval => skillDef ? skillDef.baseRechargeInterval : 0f;
        /// <summary>
        /// This stub gives the plain product of interval and cooldownScale, unlike the game, which
        /// also subtracts a flat reduction and keeps the result no lower than half a second unless
        /// the base interval is already shorter.
        /// </summary>
        public float finalRechargeInterval => baseRechargeInterval * cooldownScale;
        public float cooldownRemaining => stock >= maxStock ? 0f : Math.Max(0f, finalRechargeInterval - rechargeStopwatch);

        /// <summary>The game's Start fills the stock.</summary>
        static readonly On.RoR2.GenericSkill.orig_Start start = self => self.stock = self.maxStock;
        public void Start() => On.HookEndpoints.Chain<On.RoR2.GenericSkill.hook_Start, On.RoR2.GenericSkill.orig_Start>(start)(this);

        EntityStateMachine launchedMachine;
        EntityStates.EntityState launchedState;

        /// <summary>Activates the skill's state in its named state machine when the skill is ready and
        /// that machine's state can be interrupted at the skill's priority; takes the stock.</summary>
        public bool ExecuteIfReady()
        {
            if (!skillDef || !skillDef.IsReady(this)) return false;
            var machine = EntityStateMachine.FindByCustomName(gameObject, skillDef.activationStateMachineName);
            if (!machine || !machine.CanInterruptState(skillDef.interruptPriority)) return false;
            var state = EntityStateCatalog.InstantiateState(skillDef.activationState.stateType);
            if (state is EntityStates.BaseSkillState skillState) skillState.activatorSkillSlot = this;
            machine.SetNextState(state);
            DeductStock(skillDef.stockToConsume);
            if (skillDef.cancelSprintingOnActivation && characterBody) characterBody.isSprinting = false;
            if (skillDef.beginSkillCooldownOnSkillEnd) { launchedMachine = machine; launchedState = state; }
            return true;
        }

        bool WaitingForSkillEnd => launchedState != null && launchedMachine && (launchedMachine.state == launchedState || launchedMachine.nextStatePending == launchedState);

        void AssignSkill()
        {
            if (skillDef && skillDef.fullRestockOnAssign) stock = maxStock;
        }

        public void SetBaseSkill(SkillDef def)
        {
            baseSkillDef = def;
            AssignSkill();
        }

        public void SetSkillOverride(object source, SkillDef def, SkillOverridePriority priority)
        {
            if (overrides.Any(o => o.source == source && o.def == def && o.priority == priority)) return;
            overrides.Add((source, def, priority));
            AssignSkill();
        }

        public void UnsetSkillOverride(object source, SkillDef def, SkillOverridePriority priority)
        {
            overrides.RemoveAll(o => o.source == source && o.def == def && o.priority == priority);
            AssignSkill();
        }

        public bool IsReady() => skillDef && skillDef.IsReady(this);

        /// <summary>Recharges stock: a penalty is waited out first, then every interval restores rechargeStock.</summary>
        void FixedUpdate()
        {
            if (!skillDef || stock >= maxStock) { rechargeStopwatch = 0f; return; }
            if (WaitingForSkillEnd) return;
            launchedState = null;
            float dt = Time.fixedDeltaTime;
            if (temporaryCooldownPenalty > 0f)
            {
                temporaryCooldownPenalty = Math.Max(0f, temporaryCooldownPenalty - dt);
                return;
            }
            rechargeStopwatch += skillDef.attackSpeedBuffsRestockSpeed && characterBody ? dt * Math.Max(1f, characterBody.attackSpeed) : dt;
            if (rechargeStopwatch >= finalRechargeInterval)
            {
                rechargeStopwatch -= finalRechargeInterval;
                stock = Math.Min(maxStock, stock + skillDef.rechargeStock);
            }
        }

        public void DeductStock(int count)
        {
            stock = Math.Max(0, stock - count);
            if (skillDef.resetCooldownTimerOnUse) rechargeStopwatch = 0f;
        }
    }

    public class SkillLocator : MonoBehaviour
    {
        [Serializable]
        public struct PassiveSkill
        {
            public bool enabled;
            public string skillNameToken;
            public string skillDescriptionToken;
            public Sprite icon;
        }

        public GenericSkill primary, secondary, utility, special;
        public PassiveSkill passiveSkill;
        public GenericSkill[] allSkills => GetComponents<GenericSkill>();

        public GenericSkill GetSkill(SkillSlot slot) => slot switch
        {
            SkillSlot.Primary => primary,
            SkillSlot.Secondary => secondary,
            SkillSlot.Utility => utility,
            SkillSlot.Special => special,
            _ => null
        };
    }

    /// <summary>Runs one entity state at a time: FixedUpdate and Update forward to the state, and a
    /// queued next state replaces it at the next FixedUpdate.</summary>
    public class EntityStateMachine : MonoBehaviour
    {
        public string customName = "";
        public SerializableEntityStateType initialStateType = new SerializableEntityStateType(typeof(Idle));
        public SerializableEntityStateType mainStateType = new SerializableEntityStateType(typeof(Idle));
        public EntityState state { get; private set; }
        EntityState nextState;
        internal EntityState nextStatePending => nextState;

        void Start()
        {
            if (state == null && nextState == null && initialStateType.stateType != null) SetState(EntityStateCatalog.InstantiateState(initialStateType.stateType));
        }

        public void SetState(EntityState newState)
        {
            nextState = null;
            newState.outer = this;
            state?.OnExit();
            state = newState;
            state.OnEnter();
        }

        public void SetNextState(EntityState newState)
        {
            newState.outer = this;
            nextState = newState;
        }

        public void SetNextStateToMain() => SetNextState(EntityStateCatalog.InstantiateState(mainStateType.stateType));

        public bool CanInterruptState(InterruptPriority priority) => (nextState ?? state) == null || (nextState ?? state).GetMinimumInterruptPriority() <= priority;

        void FixedUpdate()
        {
            if (nextState != null) SetState(nextState);
            if (state == null) return;
            state.fixedAge += Time.fixedDeltaTime;
            state.FixedUpdate();
        }

        void Update()
        {
            if (state == null) return;
            state.age += Time.deltaTime;
            state.Update();
        }

        void OnDestroy() => state?.OnExit();

        public static EntityStateMachine FindByCustomName(GameObject g, string name) =>
            g.GetComponents<EntityStateMachine>().FirstOrDefault(m => m.customName == name);
    }

    public class NetworkStateMachine : MonoBehaviour
    {
        public EntityStateMachine[] stateMachines = new EntityStateMachine[0];
    }
}
