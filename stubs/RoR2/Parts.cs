// Stand-in for the game's HUD skill icons (RoR2.UI), main menu (RoR2.UI.MainMenu) and AI
// (RoR2.CharacterAI); projectiles are in Projectiles.cs.
using System;
using System.Collections.Generic;
using System.Linq;
using System.Runtime.CompilerServices;
using System.Text;
using RoR2.Navigation;
using RoR2.Skills;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace RoR2.UI
{
    /// <summary>One HUD icon per skill slot; LateUpdate (hookable) shows the skill's sprite, stock and cooldown.</summary>
    public class SkillIcon : MonoBehaviour
    {
        public static readonly StringBuilder sharedStringBuilder = new StringBuilder();
        public GenericSkill targetSkill;
        public Image iconImage;
        public TextMeshProUGUI stockText;
        public TextMeshProUGUI cooldownText;

        static readonly On.RoR2.UI.SkillIcon.orig_LateUpdate lateUpdate = self => self.Refresh();
        public void LateUpdate() => On.HookEndpoints.Chain<On.RoR2.UI.SkillIcon.hook_LateUpdate, On.RoR2.UI.SkillIcon.orig_LateUpdate>(lateUpdate)(this);

        void Refresh()
        {
            if (!targetSkill || !targetSkill.skillDef) return;
            iconImage.sprite = targetSkill.skillDef.icon;
            iconImage.color = targetSkill.IsReady() ? Color.white : Color.gray;
            stockText.gameObject.SetActive(targetSkill.maxStock > 1);
            stockText.SetText(targetSkill.stock.ToString());
            bool cooling = targetSkill.stock < targetSkill.maxStock && targetSkill.stock == 0;
            cooldownText.gameObject.SetActive(cooling);
            if (cooling)
            {
                sharedStringBuilder.Clear();
                sharedStringBuilder.Append(Math.Ceiling(targetSkill.cooldownRemaining));
                cooldownText.SetText(sharedStringBuilder);
            }
        }
    }
}

namespace RoR2.UI.MainMenu
{
    public class MainMenuController : MonoBehaviour
    {
        public static event Action OnMainMenuInitialised;
        void Start() => OnMainMenuInitialised?.Invoke();
    }
}

namespace RoR2.CharacterAI
{
    public class AISkillDriver : MonoBehaviour
    {
        public enum TargetType { CurrentEnemy, NearestFriendlyInSkillRange, CurrentLeader, Custom }
        public enum MovementType { Stop, ChaseMoveTarget, StrafeMovetarget, FleeMoveTarget }
        public enum AimType { None, AtMoveTarget, AtCurrentEnemy, AtCurrentLeader, MoveDirection }
        public enum ButtonPressType { Hold, Abstain, TapContinuous }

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
        public class Target
        {
            public GameObject gameObject;
            public CharacterBody characterBody;
            public HealthComponent healthComponent;
        }

        public struct SkillDriverEvaluation
        {
            public AISkillDriver dominantSkillDriver;
            public Target target;
            public Target aimTarget;
        }

        public float aimVectorDampTime;
        public float aimVectorMaxSpeed;
        public bool fullVision;
        public float enemyAttentionDuration;
        public readonly Target leader = new Target();
        public readonly Target currentEnemy = new Target();
        public SkillDriverEvaluation skillDriverEvaluation;

        public CharacterMaster master => GetComponent<CharacterMaster>();
        public CharacterBody body => master ? master.GetBody() : null;
        public InputBankTest bodyInputBank => body ? body.inputBank : null;
        public AISkillDriver[] skillDrivers => GetComponents<AISkillDriver>();

        public NodeGraph GetDesiredSpawnNodeGraph() => SceneInfo.instance ? SceneInfo.instance.GetNodeGraph(MapNodeGroup.GraphType.Ground) : null;

        /// <summary>Presses the dominant driver's skill, sprint and jump into the body's input bank.</summary>
        [MethodImpl(MethodImplOptions.NoInlining)]
        public virtual void UpdateBodyInputs() { }
    }
}
