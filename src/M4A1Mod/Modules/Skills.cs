/*
 * Sets up a survivor body's skills: ClearGenericSkills removes the GenericSkill components already
 * on the prefab and its children, CreateSkillFamilies adds one GenericSkill per slot with a new,
 * empty SkillFamily and points the SkillLocator at them, CreateSkillDef turns a SkillDefInfo into
 * a SkillDef, and the Add*Skills helpers append SkillDefs as variants to a slot's family. Every
 * family and SkillDef made here is handed to Content as soon as it is created. The Add*Skills
 * helpers reach the families through the SkillLocator, so CreateSkillFamilies must have run on the
 * same prefab first.
 */
using EntityStates;
using RoR2;
using RoR2.Skills;
using System;
using UnityEngine;

namespace M4A1Mod.Modules
{
    /// <summary>
    /// Everything a SkillDef is made from. Unset fields keep the usual defaults: one stock that
    /// recharges, needs and uses one, no cooldown, interruptible by anything, on "Weapon".
    /// </summary>
    public class SkillDefInfo
    {
        public string skillName;
        public string skillNameToken;
        public string skillDescriptionToken;
        /// <summary>
        /// The array is passed to the SkillDef by reference, not copied, so editing it later also
        /// changes that SkillDef's keywords.
        /// </summary>
        public string[] keywordTokens = Array.Empty<string>();
        public Sprite skillIcon;

        public SerializableEntityStateType activationState;
        public string activationStateMachineName = "Weapon";
        public InterruptPriority interruptPriority = InterruptPriority.Any;

        public float baseRechargeInterval = 0f;
        public int baseMaxStock = 1;
        public int rechargeStock = 1;
        public int requiredStock = 1;
        public int stockToConsume = 1;

        public bool attackSpeedBuffsRestockSpeed = false;
        public bool resetCooldownTimerOnUse = false;
        public bool fullRestockOnAssign = true;
        public bool dontAllowPastMaxStocks = false;
        public bool beginSkillCooldownOnSkillEnd = false;
        public bool mustKeyPress = false;
        public bool isCombatSkill = true;

        public bool canceledFromSprinting = false;
        public bool cancelSprintingOnActivation = true;
        public bool forceSprintDuringState = false;
    }

    internal static class Skills
    {
        /// <summary>
        /// DestroyImmediate removes the components at once, not at the end of the frame as Destroy
        /// would, so the old ones are gone before CreateSkillFamilies adds new ones. The
        /// SkillLocator's slot fields keep pointing at the destroyed components until
        /// CreateSkillFamilies overwrites them.
        /// </summary>
        public static void ClearGenericSkills(GameObject bodyPrefab)
        {
            foreach (GenericSkill genericSkill in bodyPrefab.GetComponentsInChildren<GenericSkill>())
            {
                UnityEngine.Object.DestroyImmediate(genericSkill);
            }
        }

        /// <summary>
        /// Gives the body one GenericSkill with an empty SkillFamily per slot (primary, secondary,
        /// utility, special) and sets them on its SkillLocator.
        /// </summary>
        public static void CreateSkillFamilies(GameObject bodyPrefab)
        {
            // The prefab must already carry a SkillLocator; otherwise GetComponent returns null
            // and the first assignment throws.
            SkillLocator skillLocator = bodyPrefab.GetComponent<SkillLocator>();

            skillLocator.primary = CreateGenericSkillWithSkillFamily(bodyPrefab, "Primary");
            skillLocator.secondary = CreateGenericSkillWithSkillFamily(bodyPrefab, "Secondary");
            skillLocator.utility = CreateGenericSkillWithSkillFamily(bodyPrefab, "Utility");
            skillLocator.special = CreateGenericSkillWithSkillFamily(bodyPrefab, "Special");
        }

        private static GenericSkill CreateGenericSkillWithSkillFamily(GameObject bodyPrefab, string slotName)
        {
            SkillFamily skillFamily = ScriptableObject.CreateInstance<SkillFamily>();
            // For a prefab named ExampleBody and the slot "Primary", this gives
            // "ExampleBodyPrimaryFamily", so each slot of each body gets its own name.
            skillFamily.name = bodyPrefab.name + slotName + "Family";
            // Starting from an empty array rather than null lets AddSkillsToFamily read
            // variants.Length before growing it.
            skillFamily.variants = Array.Empty<SkillFamily.Variant>();
            Content.AddSkillFamily(skillFamily);

            GenericSkill genericSkill = bodyPrefab.AddComponent<GenericSkill>();
            genericSkill.skillName = slotName;
            genericSkill._skillFamily = skillFamily;

            return genericSkill;
        }

        public static SkillDef CreateSkillDef(SkillDefInfo skillDefInfo)
        {
            return CreateSkillDef<SkillDef>(skillDefInfo);
        }

        /// <summary>
        /// Builds the SkillDef from the info and adds it to Content.
        /// </summary>
        public static T CreateSkillDef<T>(SkillDefInfo skillDefInfo) where T : SkillDef
        {
            // Only the SkillDef fields below are copied from the info. Any fields a subclass T
            // adds stay at their defaults, for the caller to set on the returned object.
            T skillDef = ScriptableObject.CreateInstance<T>();

            skillDef.name = skillDefInfo.skillName;
            skillDef.skillName = skillDefInfo.skillName;
            skillDef.skillNameToken = skillDefInfo.skillNameToken;
            skillDef.skillDescriptionToken = skillDefInfo.skillDescriptionToken;
            skillDef.keywordTokens = skillDefInfo.keywordTokens;
            skillDef.icon = skillDefInfo.skillIcon;

            skillDef.activationState = skillDefInfo.activationState;
            skillDef.activationStateMachineName = skillDefInfo.activationStateMachineName;
            skillDef.interruptPriority = skillDefInfo.interruptPriority;

            skillDef.baseRechargeInterval = skillDefInfo.baseRechargeInterval;
            skillDef.baseMaxStock = skillDefInfo.baseMaxStock;
            skillDef.rechargeStock = skillDefInfo.rechargeStock;
            skillDef.requiredStock = skillDefInfo.requiredStock;
            skillDef.stockToConsume = skillDefInfo.stockToConsume;

            skillDef.attackSpeedBuffsRestockSpeed = skillDefInfo.attackSpeedBuffsRestockSpeed;
            skillDef.resetCooldownTimerOnUse = skillDefInfo.resetCooldownTimerOnUse;
            skillDef.fullRestockOnAssign = skillDefInfo.fullRestockOnAssign;
            skillDef.dontAllowPastMaxStocks = skillDefInfo.dontAllowPastMaxStocks;
            skillDef.beginSkillCooldownOnSkillEnd = skillDefInfo.beginSkillCooldownOnSkillEnd;
            skillDef.mustKeyPress = skillDefInfo.mustKeyPress;
            skillDef.isCombatSkill = skillDefInfo.isCombatSkill;

            skillDef.canceledFromSprinting = skillDefInfo.canceledFromSprinting;
            skillDef.cancelSprintingOnActivation = skillDefInfo.cancelSprintingOnActivation;
            skillDef.forceSprintDuringState = skillDefInfo.forceSprintDuringState;

            // The SkillDef is handed to Content only after every field is set. It is returned so
            // it can be passed to the Add*Skills helpers.
            Content.AddSkillDef(skillDef);
            return skillDef;
        }

        public static void AddPrimarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().primary.skillFamily, skillDefs);
        }

        public static void AddSecondarySkills(GameObject bodyPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().secondary.skillFamily, skillDefs);
        }

        public static void AddUtilitySkills(GameObject bodyPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().utility.skillFamily, skillDefs);
        }

        public static void AddSpecialSkills(GameObject bodyPrefab, params SkillDef[] skillDefs)
        {
            AddSkillsToFamily(bodyPrefab.GetComponent<SkillLocator>().special.skillFamily, skillDefs);
        }

        /// <summary>
        /// Appends the skills as variants in the given order; the family's first variant is the
        /// default.
        /// </summary>
        private static void AddSkillsToFamily(SkillFamily skillFamily, SkillDef[] skillDefs)
        {
            foreach (SkillDef skillDef in skillDefs)
            {
                // Array.Resize builds a new array one element longer and stores it back in the
                // family through ref, so earlier variants keep their places. For example, a family
                // of one variant given two skills goes to length 2 and then 3, with the new skills
                // at indexes 1 and 2. An empty skillDefs leaves the family unchanged.
                Array.Resize(ref skillFamily.variants, skillFamily.variants.Length + 1);
                skillFamily.variants[skillFamily.variants.Length - 1] = new SkillFamily.Variant
                {
                    skillDef = skillDef,
                    viewableNode = new ViewablesCatalog.Node(skillDef.skillNameToken, false, null)
                };
            }
        }
    }
}
