/*
 * Builds every skill definition for the survivor from SkillDefInfo records, keeps them in static
 * fields, and attaches them to the body prefab. Init fills each record and turns it into a
 * SkillDef through Skills.CreateSkillDef. It then writes the passive text and icon onto the
 * prefab's SkillLocator and hands the finished defs to the primary, secondary, utility and special
 * slot helpers. The two alternative weapon skills and the scepter variant are built but not placed
 * in any slot here. The scepter registration at the end needs both dummy link defs to exist
 * already, so it has to stay after them.
 */
using M4A1Mod.Modules;
using EntityStates;
using HarmonyLib;
using M4A1Mod.Survivors.M4A1.Constants;
using M4A1Mod.Survivors.M4A1.SkillStates.Grenades;
using M4A1Mod.Survivors.M4A1.SkillStates.Helicopter;
using M4A1Mod.Survivors.M4A1.SkillStates.Weapon;
using M4A1Mod.Survivors.M4A1.SkillStates.SpawnDummyLink;
using M4A1Mod.Survivors.M4A1.SkillStates.Weapon.Minigun;
using M4A1Mod.Survivors.M4A1.SkillStates.Equip;
using M4A1Mod.Survivors.M4A1.Utils;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1
{
    public static class SkillDefs
    {
        /// <summary>
        /// Every name, description and keyword token below is this prefix plus a suffix. For
        /// example, "TORVIFEN_M4A1_" + "SHOTGUN_NAME" gives "TORVIFEN_M4A1_SHOTGUN_NAME", and the
        /// language entries have to use that combined string.
        /// </summary>
        private const string TORVIFEN_M4A1_PREFIX = "TORVIFEN_M4A1_";

        // Primary Skills
        public static SkillDef assaultRifle;
        /// <summary>
        /// These fields stay null until Init assigns them. The slot and scepter calls at the end of
        /// Init read them back, so they have to be assigned before those calls run.
        /// </summary>
        public static SkillDef shotgun;

        // Secondary Skills
        public static SkillDef particleCannon;
        public static SkillDef minigun;
        public static SkillDef stunGrenade;
        public static SkillDef explosiveGrenade;
        public static SkillDef incendiaryGrenade;
        public static SkillDef smokeGrenade;

        // Utility Skills
        public static SkillDef equipParticleCannon;
        public static SkillDef equipMinigun;

        // Special Skills
        public static SkillDef dummyLinkSpawn;

        // Scepter Skills
        public static SkillDef dummyLinkSpawnScepter;

        /// <summary>
        /// The body prefab supplies the SkillLocator that receives the passive and skill slots, the
        /// bundle supplies the icons, and the body name is only passed on to the scepter
        /// registration. Each icon is looked up by asset name, and a name missing from the bundle
        /// gives a null sprite from LoadAsset rather than an exception. Calling Init a second time
        /// builds a new set of defs and overwrites every static field.
        /// </summary>
        public static void Init(GameObject bodyPrefab, AssetBundle assetBundle, string bodyName)
        {
            #region Primary
            // M4A1 Assult Rifle
            SkillDefInfo assaultRifleInfo = new SkillDefInfo();
            assaultRifleInfo.skillName = "M4A1AssaultRifle";
            assaultRifleInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "ASSAULT_RIFLE_NAME";
            assaultRifleInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "ASSAULT_RIFLE_DESCRIPTION";
            assaultRifleInfo.skillIcon = assetBundle.LoadAsset<Sprite>("assaultRifle");

            // KEYWORD_AGILE is a base-game token, so it has no mod prefix. It matches the sprint
            // flags further down, which let the weapon fire while sprinting.
            assaultRifleInfo.keywordTokens = new string[] { "KEYWORD_AGILE" };

            // The state type is the state the skill enters when activated. The "Weapon" name has
            // to match an EntityStateMachine customName on the body, because that is how the skill
            // finds the machine to run on.
            assaultRifleInfo.activationState = new SerializableEntityStateType(typeof(SkillStates.Weapon.AssaultRifle));
            assaultRifleInfo.activationStateMachineName = "Weapon";

            // The magazine is modelled as skill stock, with one stock per round.
            assaultRifleInfo.baseMaxStock = Constants.AssaultRifle.maxAmmo;

            // Setting rechargeStock equal to the max makes one recharge refill the whole magazine
            // at once. For example, with a maxAmmo of 30 and 5 rounds left, one completed interval
            // clamps the stock to 30 instead of raising it to 6.
            assaultRifleInfo.rechargeStock = assaultRifleInfo.baseMaxStock;
            assaultRifleInfo.baseRechargeInterval = Constants.AssaultRifle.reloadTime;

            assaultRifleInfo.stockToConsume = 1;
            assaultRifleInfo.requiredStock = 1;
            // Attack speed shortens the recharge interval, so reloads get faster as attack speed
            // rises.
            assaultRifleInfo.attackSpeedBuffsRestockSpeed = true;
            // The recharge timer restarts on every shot, so the reload only completes after
            // reloadTime passes without firing. Continuous fire keeps pushing the reload back.
            assaultRifleInfo.resetCooldownTimerOnUse = true;
            // Holding the button keeps firing; a fresh press is not needed for each shot.
            assaultRifleInfo.mustKeyPress = false;
            // Assigning the skill fills the stock, so the weapon starts with a full magazine.
            assaultRifleInfo.fullRestockOnAssign = true;
            assaultRifleInfo.isCombatSkill = true;

            // None of these three sprint flags touches sprinting, so firing and sprinting can
            // overlap.
            assaultRifleInfo.canceledFromSprinting = false;
            assaultRifleInfo.cancelSprintingOnActivation = false;
            assaultRifleInfo.forceSprintDuringState = false;

            assaultRifle = Skills.CreateSkillDef<SkillDef>(assaultRifleInfo);

            // Shotgun
            SkillDefInfo shotgunInfo = new SkillDefInfo();
            shotgunInfo.skillName = "M4A1Shotgun";
            shotgunInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "SHOTGUN_NAME";
            shotgunInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "SHOTGUN_DESCRIPTION";
            shotgunInfo.skillIcon = assetBundle.LoadAsset<Sprite>("shotgun");

            shotgunInfo.keywordTokens = new string[] { "KEYWORD_AGILE" };

            shotgunInfo.activationState = new SerializableEntityStateType(typeof(SkillStates.Weapon.Shotgun));
            shotgunInfo.activationStateMachineName = "Weapon";

            shotgunInfo.baseMaxStock = Constants.Shotgun.maxAmmo;

            // Unlike the rifle, each completed interval restores a single shell, so refilling is
            // gradual. For example, with a maxAmmo of 6 and no shells left, it takes 6 intervals
            // of shellReloadTime to refill completely.
            shotgunInfo.rechargeStock = 1;
            shotgunInfo.baseRechargeInterval = Constants.Shotgun.shellReloadTime;

            shotgunInfo.stockToConsume = 1;
            shotgunInfo.requiredStock = 1;
            shotgunInfo.attackSpeedBuffsRestockSpeed = true;
            // Every shot restarts the shell timer, so shells only come back while the shotgun is
            // not firing.
            shotgunInfo.resetCooldownTimerOnUse = true;
            shotgunInfo.mustKeyPress = false;
            shotgunInfo.fullRestockOnAssign = true;
            shotgunInfo.isCombatSkill = true;

            shotgunInfo.canceledFromSprinting = false;
            shotgunInfo.cancelSprintingOnActivation = false;
            shotgunInfo.forceSprintDuringState = false;

            shotgun = Skills.CreateSkillDef<SkillDef>(shotgunInfo);
            #endregion

            #region Secondary
            // Stun Grenade
            string[] grenadeKeywordTokens = new string[]
            {
                TORVIFEN_M4A1_PREFIX + "KEYWORD_DUMMIES_USES_TOGETHER",
                "KEYWORD_AGILE"
            };
            // The constant is read once and applied to all four grenades, so this one value
            // decides when every grenade's cooldown starts.
            bool startCooldownOnThrow = Constants.Grenades.General.onlyStartCooldownOnThrow;

            SkillDefInfo stunGrenadeInfo = new SkillDefInfo();
            stunGrenadeInfo.skillName = "M4A1StunGrenade";
            stunGrenadeInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "STUN_GRENADE_NAME";
            stunGrenadeInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "STUN_GRENADE_DESCRIPTION";
            // Stun builds its own array so it can add the stunning keyword. The other grenades
            // share the grenadeKeywordTokens instance itself, so any change to that array shows up
            // on all three.
            stunGrenadeInfo.keywordTokens = new string[] { grenadeKeywordTokens[0], grenadeKeywordTokens[1], "KEYWORD_STUNNING" };
            stunGrenadeInfo.skillIcon = assetBundle.LoadAsset<Sprite>("grenadeStun");

            stunGrenadeInfo.activationState = new SerializableEntityStateType(typeof(ThrowStun));
            // Grenades run on the "Weapon2" machine, which is separate from the primary's "Weapon"
            // machine, so a throw does not replace the gun's running state.
            stunGrenadeInfo.activationStateMachineName = "Weapon2";
            // Skill priority decides which states running on Weapon2 a throw is allowed to
            // interrupt.
            stunGrenadeInfo.interruptPriority = InterruptPriority.Skill;

            stunGrenadeInfo.baseRechargeInterval = Constants.Grenades.Stun.cooldown;

            // A grenade holds a single charge, so one throw empties the skill until the cooldown
            // gives the charge back.
            stunGrenadeInfo.baseMaxStock = 1;
            stunGrenadeInfo.rechargeStock = 1;
            stunGrenadeInfo.requiredStock = 1;
            stunGrenadeInfo.stockToConsume = 1;
            // Using the skill does not restart the recharge timer.
            stunGrenadeInfo.resetCooldownTimerOnUse = false;

            stunGrenadeInfo.fullRestockOnAssign = true;
            stunGrenadeInfo.dontAllowPastMaxStocks = false;
            // Holding the button throws only once; each throw needs a new press.
            stunGrenadeInfo.mustKeyPress = true;
            // When the constant is true, the cooldown waits until the throw state ends instead of
            // starting on activation. When it is false, the cooldown starts as soon as the skill
            // is used.
            stunGrenadeInfo.beginSkillCooldownOnSkillEnd = startCooldownOnThrow;
            stunGrenadeInfo.isCombatSkill = true;

            stunGrenadeInfo.canceledFromSprinting = false;
            stunGrenadeInfo.cancelSprintingOnActivation = false;
            stunGrenadeInfo.forceSprintDuringState = false;

            stunGrenade = Skills.CreateSkillDef(stunGrenadeInfo);

            // Explosive Grenade
            SkillDefInfo explosiveGrenadeInfo = new SkillDefInfo();
            explosiveGrenadeInfo.skillName = "M4A1ExplosiveGrenade";
            explosiveGrenadeInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "EXPLOSIVE_GRENADE_NAME";
            explosiveGrenadeInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "EXPLOSIVE_GRENADE_DESCRIPTION";
            explosiveGrenadeInfo.keywordTokens = grenadeKeywordTokens;
            explosiveGrenadeInfo.skillIcon = assetBundle.LoadAsset<Sprite>("grenadeExplosive");

            // Apart from this state type, the cooldown constant, the icon and the tokens, the
            // explosive grenade is set up exactly like the stun grenade.
            explosiveGrenadeInfo.activationState = new SerializableEntityStateType(typeof(ThrowExplosive));
            explosiveGrenadeInfo.activationStateMachineName = "Weapon2";
            explosiveGrenadeInfo.interruptPriority = InterruptPriority.Skill;

            explosiveGrenadeInfo.baseRechargeInterval = Constants.Grenades.Explosive.cooldown;

            explosiveGrenadeInfo.baseMaxStock = 1;
            explosiveGrenadeInfo.rechargeStock = 1;
            explosiveGrenadeInfo.requiredStock = 1;
            explosiveGrenadeInfo.stockToConsume = 1;
            explosiveGrenadeInfo.resetCooldownTimerOnUse = false;

            explosiveGrenadeInfo.fullRestockOnAssign = true;
            explosiveGrenadeInfo.dontAllowPastMaxStocks = false;
            explosiveGrenadeInfo.mustKeyPress = true;
            explosiveGrenadeInfo.beginSkillCooldownOnSkillEnd = startCooldownOnThrow;
            explosiveGrenadeInfo.isCombatSkill = true;

            explosiveGrenadeInfo.canceledFromSprinting = false;
            explosiveGrenadeInfo.cancelSprintingOnActivation = false;
            explosiveGrenadeInfo.forceSprintDuringState = false;

            explosiveGrenade = Skills.CreateSkillDef(explosiveGrenadeInfo);

            // Incendiary Grenade
            SkillDefInfo incendiaryGrenadeInfo = new SkillDefInfo();
            incendiaryGrenadeInfo.skillName = "M4A1IncendiaryGrenade";
            incendiaryGrenadeInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "INCENDIARY_GRENADE_NAME";
            incendiaryGrenadeInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "INCENDIARY_GRENADE_DESCRIPTION";
            incendiaryGrenadeInfo.keywordTokens = grenadeKeywordTokens;
            incendiaryGrenadeInfo.skillIcon = assetBundle.LoadAsset<Sprite>("grenadeIncendiary");

            // The incendiary grenade follows the same pattern and differs only in state, cooldown
            // constant, icon and tokens.
            incendiaryGrenadeInfo.activationState = new SerializableEntityStateType(typeof(ThrowIncendiary));
            incendiaryGrenadeInfo.activationStateMachineName = "Weapon2";
            incendiaryGrenadeInfo.interruptPriority = InterruptPriority.Skill;

            incendiaryGrenadeInfo.baseRechargeInterval = Constants.Grenades.Incendiary.cooldown;

            incendiaryGrenadeInfo.baseMaxStock = 1;
            incendiaryGrenadeInfo.rechargeStock = 1;
            incendiaryGrenadeInfo.requiredStock = 1;
            incendiaryGrenadeInfo.stockToConsume = 1;
            incendiaryGrenadeInfo.resetCooldownTimerOnUse = false;

            incendiaryGrenadeInfo.fullRestockOnAssign = true;
            incendiaryGrenadeInfo.dontAllowPastMaxStocks = false;
            incendiaryGrenadeInfo.mustKeyPress = true;
            incendiaryGrenadeInfo.beginSkillCooldownOnSkillEnd = startCooldownOnThrow;
            incendiaryGrenadeInfo.isCombatSkill = true;

            incendiaryGrenadeInfo.canceledFromSprinting = false;
            incendiaryGrenadeInfo.cancelSprintingOnActivation = false;
            incendiaryGrenadeInfo.forceSprintDuringState = false;

            incendiaryGrenade = Skills.CreateSkillDef(incendiaryGrenadeInfo);

            // Smoke Grenade
            SkillDefInfo smokeGrenadeInfo = new SkillDefInfo();
            smokeGrenadeInfo.skillName = "M4A1SmokeGrenade";
            smokeGrenadeInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "SMOKE_GRENADE_NAME";
            smokeGrenadeInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "SMOKE_GRENADE_DESCRIPTION";
            smokeGrenadeInfo.keywordTokens = grenadeKeywordTokens;
            smokeGrenadeInfo.skillIcon = assetBundle.LoadAsset<Sprite>("grenadeSmoke");

            // The smoke grenade uses the same settings again, with its own state, cooldown
            // constant and icon.
            smokeGrenadeInfo.activationState = new SerializableEntityStateType(typeof(ThrowSmoke));
            smokeGrenadeInfo.activationStateMachineName = "Weapon2";
            smokeGrenadeInfo.interruptPriority = InterruptPriority.Skill;

            smokeGrenadeInfo.baseRechargeInterval = Constants.Grenades.Smoke.cooldown;

            smokeGrenadeInfo.baseMaxStock = 1;
            smokeGrenadeInfo.rechargeStock = 1;
            smokeGrenadeInfo.requiredStock = 1;
            smokeGrenadeInfo.stockToConsume = 1;
            smokeGrenadeInfo.resetCooldownTimerOnUse = false;

            smokeGrenadeInfo.fullRestockOnAssign = true;
            smokeGrenadeInfo.dontAllowPastMaxStocks = false;
            smokeGrenadeInfo.mustKeyPress = true;
            smokeGrenadeInfo.beginSkillCooldownOnSkillEnd = startCooldownOnThrow;
            smokeGrenadeInfo.isCombatSkill = true;

            smokeGrenadeInfo.canceledFromSprinting = false;
            smokeGrenadeInfo.cancelSprintingOnActivation = false;
            smokeGrenadeInfo.forceSprintDuringState = false;

            smokeGrenade = Skills.CreateSkillDef(smokeGrenadeInfo);
            #endregion

            #region Utility
            // Equip Particle Cannon
            string[] equipKeywordTokens = new string[]
            {
                TORVIFEN_M4A1_PREFIX + "KEYWORD_DISABLED_BY_RESPAWN_SICKNESS"
            };
            // HarmonyLib's AddToArray returns a new array with the token appended rather than
            // changing the original, which is why the result is assigned back. When
            // copyPowerWeaponUsage is false, the list holds only the respawn sickness token.
            if (Constants.DummyLink.Dummy.copyPowerWeaponUsage) equipKeywordTokens = equipKeywordTokens.AddToArray(TORVIFEN_M4A1_PREFIX + "KEYWORD_DUMMIES_USES_TOGETHER");

            SkillDefInfo equipParticleCannonInfo = new SkillDefInfo();
            equipParticleCannonInfo.skillName = "M4A1EquipParticleCannon";
            equipParticleCannonInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "EQUIP_PARTICLE_CANNON_NAME";
            equipParticleCannonInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "EQUIP_PARTICLE_CANNON_DESCRIPTION";
            equipParticleCannonInfo.skillIcon = assetBundle.LoadAsset<Sprite>("equipParticleCannon");
            // Both equip skills are given this same array instance.
            equipParticleCannonInfo.keywordTokens = equipKeywordTokens;

            equipParticleCannonInfo.activationState = new SerializableEntityStateType(typeof(SkillStates.Equip.ParticleCannon));
            // The equip states run on the "Body" machine rather than a weapon machine, so
            // activating one can replace the body's current state if that state's interrupt rules
            // allow it.
            equipParticleCannonInfo.activationStateMachineName = "Body";
            // PrioritySkill ranks above Skill, so an equip can interrupt states that only block
            // interruptions up to Skill level.
            equipParticleCannonInfo.interruptPriority = InterruptPriority.PrioritySkill;

            equipParticleCannonInfo.baseRechargeInterval = Constants.ParticleCannon.equipCooldown;

            equipParticleCannonInfo.baseMaxStock = 1;
            equipParticleCannonInfo.rechargeStock = 1;
            equipParticleCannonInfo.requiredStock = 1;
            equipParticleCannonInfo.stockToConsume = 1;
            equipParticleCannonInfo.resetCooldownTimerOnUse = false;

            equipParticleCannonInfo.fullRestockOnAssign = true;
            equipParticleCannonInfo.dontAllowPastMaxStocks = false;
            equipParticleCannonInfo.mustKeyPress = true;
            // The cooldown starts on activation, with no option to wait for the state to end,
            // unlike the grenades.
            equipParticleCannonInfo.beginSkillCooldownOnSkillEnd = false;
            // This is not a combat skill, so using it does not count as combat for effects that
            // check for that.
            equipParticleCannonInfo.isCombatSkill = false;

            equipParticleCannonInfo.canceledFromSprinting = false;
            // Activation stops sprinting, unlike the weapons and grenades above.
            equipParticleCannonInfo.cancelSprintingOnActivation = true;
            equipParticleCannonInfo.forceSprintDuringState = false;

            equipParticleCannon = Skills.CreateSkillDef(equipParticleCannonInfo);

            // Equip Minigun
            SkillDefInfo equipMinigunInfo = new SkillDefInfo();
            equipMinigunInfo.skillName = "M4A1EquipMinigun";
            equipMinigunInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "EQUIP_MINIGUN_NAME";
            equipMinigunInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "EQUIP_MINIGUN_DESCRIPTION";
            equipMinigunInfo.skillIcon = assetBundle.LoadAsset<Sprite>("equipMinigun");
            equipMinigunInfo.keywordTokens = equipKeywordTokens;

            // The minigun equip mirrors the particle cannon equip except for its state type,
            // cooldown constant, icon and tokens.
            equipMinigunInfo.activationState = new SerializableEntityStateType(typeof(SkillStates.Equip.Minigun));
            equipMinigunInfo.activationStateMachineName = "Body";
            equipMinigunInfo.interruptPriority = InterruptPriority.PrioritySkill;

            equipMinigunInfo.baseRechargeInterval = Constants.Minigun.equipCooldown;

            equipMinigunInfo.baseMaxStock = 1;
            equipMinigunInfo.rechargeStock = 1;
            equipMinigunInfo.requiredStock = 1;
            equipMinigunInfo.stockToConsume = 1;
            equipMinigunInfo.resetCooldownTimerOnUse = false;

            equipMinigunInfo.fullRestockOnAssign = true;
            equipMinigunInfo.dontAllowPastMaxStocks = false;
            equipMinigunInfo.mustKeyPress = true;
            equipMinigunInfo.beginSkillCooldownOnSkillEnd = false;
            equipMinigunInfo.isCombatSkill = false;

            equipMinigunInfo.canceledFromSprinting = false;
            equipMinigunInfo.cancelSprintingOnActivation = true;
            equipMinigunInfo.forceSprintDuringState = false;

            equipMinigun = Skills.CreateSkillDef(equipMinigunInfo);
            #endregion

            #region Special
            // Dummy Link
            SkillDefInfo dummyLinkInfo = new SkillDefInfo();
            dummyLinkInfo.skillName = "M4A1SpawnDummyLink";
            dummyLinkInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "DUMMY_LINK_NAME";
            dummyLinkInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "DUMMY_LINK_DESCRIPTION";
            dummyLinkInfo.skillIcon = assetBundle.LoadAsset<Sprite>("dummyLink");
            // This skill gets its own fresh array, so it never picks up the dummy-usage keyword
            // that may be appended to the equip list.
            dummyLinkInfo.keywordTokens = new string[] { TORVIFEN_M4A1_PREFIX + "KEYWORD_DISABLED_BY_RESPAWN_SICKNESS" };

            dummyLinkInfo.activationState = new SerializableEntityStateType(typeof(SkillStates.SpawnDummyLink.Default));
            // The spawn shares Weapon2 with the grenades, so a spawn and a throw compete for the
            // same machine under its interrupt rules.
            dummyLinkInfo.activationStateMachineName = "Weapon2";
            dummyLinkInfo.interruptPriority = InterruptPriority.Skill;

            // Several stocks can be held at once, with each one restocked after restockTime.
            dummyLinkInfo.baseMaxStock = Constants.DummyLink.Skill.maxStocks;
            dummyLinkInfo.baseRechargeInterval = Constants.DummyLink.Skill.restockTime;

            // Assigning the skill does not fill every stock, unlike every other skill in Init,
            // which sets this to true.
            dummyLinkInfo.fullRestockOnAssign = false;
            dummyLinkInfo.isCombatSkill = false;
            dummyLinkInfo.mustKeyPress = true;

            dummyLinkSpawn = Skills.CreateSkillDef(dummyLinkInfo);

            // Dummy Link Scepter
            SkillDefInfo dummyLinkScepterInfo = new SkillDefInfo();
            // The scepter version reuses the normal spawn's stock count and restock time, so
            // upgrading changes only the state it enters, its tokens and its icon.
            dummyLinkScepterInfo.skillName = "M4A1SpawnDummyLinkScepter";
            dummyLinkScepterInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "DUMMY_LINK_SCEPTER_NAME";
            dummyLinkScepterInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "DUMMY_LINK_SCEPTER_DESCRIPTION";
            dummyLinkScepterInfo.skillIcon = assetBundle.LoadAsset<Sprite>("dummyLinkScepter");
            dummyLinkScepterInfo.keywordTokens = new string[] { TORVIFEN_M4A1_PREFIX + "KEYWORD_DISABLED_BY_RESPAWN_SICKNESS" };

            dummyLinkScepterInfo.activationState = new SerializableEntityStateType(typeof(SkillStates.SpawnDummyLink.Scepter));
            dummyLinkScepterInfo.activationStateMachineName = "Weapon2";
            dummyLinkScepterInfo.interruptPriority = InterruptPriority.Skill;

            dummyLinkScepterInfo.baseMaxStock = Constants.DummyLink.Skill.maxStocks;
            dummyLinkScepterInfo.baseRechargeInterval = Constants.DummyLink.Skill.restockTime;

            dummyLinkScepterInfo.fullRestockOnAssign = false;
            dummyLinkScepterInfo.isCombatSkill = false;
            dummyLinkScepterInfo.mustKeyPress = true;

            // This def is built even when the scepter plugin is absent; it only reaches a body
            // through RegisterScepterSkills.
            dummyLinkSpawnScepter = Skills.CreateSkillDef(dummyLinkScepterInfo);
            #endregion

            #region Alternatives
            // Particle Cannon
            SkillDefInfo particleCannonInfo = new SkillDefInfo();
            // Neither alternative weapon is added to a slot in Init; each is only reachable
            // through the particleCannon and minigun fields.
            particleCannonInfo.skillName = "M4A1ParticleCannon";
            particleCannonInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "PARTICLE_CANNON_NAME";
            particleCannonInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "PARTICLE_CANNON_DESCRIPTION";
            particleCannonInfo.skillIcon = assetBundle.LoadAsset<Sprite>("particleCannon");
            particleCannonInfo.isCombatSkill = true;

            particleCannonInfo.activationState = new SerializableEntityStateType(typeof(SkillStates.Weapon.ParticleCannon));
            // Both alternatives run on the "Particle Cannon" machine, which is distinct from
            // Weapon and Weapon2 and needs a matching customName on the body.
            particleCannonInfo.activationStateMachineName = "Particle Cannon";
            particleCannonInfo.interruptPriority = InterruptPriority.Skill;

            particleCannon = Skills.CreateSkillDef(particleCannonInfo);

            // Minigun
            SkillDefInfo minigunInfo = new SkillDefInfo();
            minigunInfo.skillName = "M4A1Minigun";
            minigunInfo.skillNameToken = TORVIFEN_M4A1_PREFIX + "MINIGUN_NAME";
            minigunInfo.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "MINIGUN_DESCRIPTION";
            minigunInfo.skillIcon = assetBundle.LoadAsset<Sprite>("minigun");
            // These fields are the only flags set on the alternative weapons.
            // All stock, cooldown and sprint behaviour comes from the SkillDefInfo defaults.
            minigunInfo.isCombatSkill = true;

            // The skill enters Windup first; Fire, Revved and Winddown are registered next to
            // Windup in States.Init.
            minigunInfo.activationState = new SerializableEntityStateType(typeof(Windup));
            minigunInfo.activationStateMachineName = "Particle Cannon";
            minigunInfo.interruptPriority = InterruptPriority.Skill;

            minigun = Skills.CreateSkillDef(minigunInfo);
            #endregion

            // Passive
            bodyPrefab.GetComponent<SkillLocator>().passiveSkill.enabled = true;
            bodyPrefab.GetComponent<SkillLocator>().passiveSkill.skillNameToken = TORVIFEN_M4A1_PREFIX + "PASSIVE_NAME";
            bodyPrefab.GetComponent<SkillLocator>().passiveSkill.skillDescriptionToken = TORVIFEN_M4A1_PREFIX + "PASSIVE_DESCRIPTION";
            bodyPrefab.GetComponent<SkillLocator>().passiveSkill.icon = assetBundle.LoadAsset<Sprite>("passive");

            // Loadout
            Skills.AddPrimarySkills(bodyPrefab, assaultRifle, shotgun);

            Skills.AddSecondarySkills(bodyPrefab, stunGrenade, explosiveGrenade, incendiaryGrenade, smokeGrenade);

            Skills.AddUtilitySkills(bodyPrefab, equipParticleCannon, equipMinigun);

            // Only the normal spawn goes into the special slot.
            Skills.AddSpecialSkills(bodyPrefab, dummyLinkSpawn);

            // This check keeps the optional plugin's code from running when the plugin is not
            // loaded.
            if (PluginAvailability.AncientScepter)
            {
                // dummyLinkSpawn is passed as the skill to replace, so the scepter swap targets
                // this special for the given bodyName only.
                RegisterScepterSkills(assetBundle, bodyName);
            }
        }
        /// <summary>
        /// Because the plugin call sits in its own method, the AncientScepter types are only
        /// resolved when this method is compiled, which happens after the availability check in
        /// Init has passed.
        /// </summary>
        private static void RegisterScepterSkills(AssetBundle assetBundle, string bodyName)
        {
            // Dummy Link
            AncientScepter.ItemBase<AncientScepter.AncientScepterItem>.instance.RegisterScepterSkill(dummyLinkSpawnScepter, bodyName, dummyLinkSpawn);
        }
    }
}
