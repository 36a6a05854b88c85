/*
 * Wires the survivor's skill behaviour into the game through On hooks and a global inventory
 * event. Init records a body, loads the respawn-sickness sprite and runs each group's Init in a
 * fixed order. Most groups pass lambdas to Hooks.Init.HookOnRunStart that subscribe their handlers
 * when invoked, and the skill indices those handlers compare against are read inside the lambdas
 * rather than at Init. Icon handlers wrapped by SkillIcon_LateUpdate_Base run after the base icon
 * update for one skill only. The respawn-sickness debuff both greys those icons and gates skills
 * through HasRequiredStockAndDelay hooks, while Passive mirrors the owner's permanent items onto
 * her dummy links.
 */
using System.Linq;
using R2API;
using RoR2;
using RoR2.Skills;
using RoR2.UI;
using TMPro;
using UnityEngine;
using UnityEngine.UI;

namespace M4A1Mod.Survivors.M4A1.Hooks
{
    internal static class Skills
    {
        #region variables

        /// <summary>
        /// Set once by Init; Passive compares inventory owners against this body's bodyIndex to
        /// recognise the survivor.
        /// </summary>
        public static CharacterBody characterBody;
        public static Sprite respawnSicknessSprite;

        /// <summary>
        /// Digits kept when the sickness timer is shown; zero means whole seconds, so 4.6 displays
        /// as 5.
        /// </summary>
        const int respawnSicknessCooldownTimePrecision = 0;

        #endregion
        public static void Init(CharacterBody _characterBody)
        {
            // Stored before the group Inits run, so any handler they register already sees the
            // body.
            characterBody = _characterBody;

            respawnSicknessSprite = Assets.assetBundle.LoadAsset<Sprite>("respawnSickness");

            General.Init();
            AssaultRifle.Init();
            Grenades.Init();
            ParticleCannon.Init();
            Minigun.Init();
            SpawnDummyLink.Init();
            Passive.Init();

        }

        private delegate void SkillIcon_Function(SkillIcon icon);
        /// <summary>
        /// Builds a LateUpdate hook that first lets the original update draw the icon and then
        /// applies func on top. Because orig runs first, func's sprite and text changes win for
        /// that frame. The null-conditional chain makes a missing skill or skillDef compare as not
        /// equal, so such icons are left untouched.
        /// </summary>
        private static On.RoR2.UI.SkillIcon.hook_LateUpdate SkillIcon_LateUpdate_Base(int skillIndex, SkillIcon_Function func)
        {
            return (orig, self) =>
            {
                orig(self);
                if(self?.targetSkill?.skillDef?.skillIndex == skillIndex)
                {
                    func(self);
                }
            };
        }

        /// <summary>
        /// Returns true only when the debuff is present and the icon has been taken over: sickness
        /// sprite, gray tint, stock hidden and the remaining time shown. Callers use the result to
        /// skip their own drawing. It returns false for a null icon, a null body or no debuff.
        /// </summary>
        private static bool ApplyRespawnSicknessIcon(SkillIcon skillIcon)
        {
            var sCharacterBody = skillIcon?.targetSkill?.characterBody;
            if (sCharacterBody != null && sCharacterBody.HasBuff(M4A1.Buffs.respawnSicknessDebuff))
            {
                var icon = skillIcon.iconImage;
                icon.sprite = respawnSicknessSprite;
                icon.color = Color.gray;

                skillIcon.stockText.gameObject.SetActive(false);
                
                // Fallback used when the debuff is not found among timed buffs, so the text shows
                // the full sickness time instead of nothing.
                var timeLeft = Constants.DummyLink.Passive.respawnSicknessTime;

                // Takes the first timed buff with the sickness index and uses its remaining timer.
                for (int i = 0; i < sCharacterBody.timedBuffs.Count; i++)
                {
                    if (sCharacterBody.timedBuffs[i].buffIndex == M4A1.Buffs.respawnSicknessDebuff.buffIndex)
                    {
                        timeLeft = sCharacterBody.timedBuffs[i].timer;
                        break;
                    }
                }
                skillIcon.cooldownText.gameObject.SetActive(true);
                SkillIcon.sharedStringBuilder.Clear();
                // Math.Round with zero digits rounds half to even, so 2.5 shows as 2 and 3.5 as 4.
                double nearest = System.Math.Round(timeLeft, respawnSicknessCooldownTimePrecision);
                SkillIcon.sharedStringBuilder.Append(nearest);
                skillIcon.cooldownText.SetText(SkillIcon.sharedStringBuilder);

                return true;
            }
            return false;
        }

        internal static class General
        {
            public static void Init()
            {
            }
        }
        internal static class AssaultRifle
        {
            public static Sprite reloadIcon;
            public static void Init()
            {
                reloadIcon = Assets.assetBundle.LoadAsset<Sprite>("assaultRifleReload");
                // The skill index is read when the lambda runs, not when Init runs.
                Hooks.Init.HookOnRunStart(() => On.RoR2.UI.SkillIcon.LateUpdate += SkillIcon_LateUpdate_Base(SkillDefs.assaultRifle.skillIndex, SkillIcon_Update));
            }


             
            private static void SkillIcon_Update(SkillIcon icon)
            {
                var targetSkill = icon.targetSkill;
                if (targetSkill == null || targetSkill.skillDef == null)
                {
                    return;
                }
                // When the skill lacks stock or delay, for example with an empty magazine, the
                // reload sprite replaces the normal icon for that frame.
                if (!icon.targetSkill.skillDef.HasRequiredStockAndDelay(icon.targetSkill))
                {
                    icon.iconImage.sprite = reloadIcon;
                }
            }
            
        }
        internal static class Grenades
        {
            public static void Init()
            {
                
            }
            
            static bool IsGrenade(int skillIndex)
            {
                return (skillIndex == SkillDefs.stunGrenade.skillIndex 
                    || skillIndex == SkillDefs.explosiveGrenade.skillIndex
                    || skillIndex == SkillDefs.incendiaryGrenade.skillIndex
                    || skillIndex == SkillDefs.smokeGrenade.skillIndex);
            }
        }
        internal static class ParticleCannon
        {
            public static void Init()
            {
                // When the particle cannon buff gains its first stack, the weapon mode is switched
                // on before the original handler runs. Other buffs pass straight through.
                On.RoR2.CharacterBody.OnBuffFirstStackGained += (orig, self, buffDef) =>
                {
                    if(buffDef.buffIndex == M4A1.Buffs.particleCannonBuff.buffIndex)
                    {
                        Survivors.M4A1.Utils.M4A1.TogglePowerWeaponMode(self, SkillDefs.particleCannon, true);
                    }
                    orig(self, buffDef);
                };

                Hooks.Init.HookOnRunStart(() => On.RoR2.UI.SkillIcon.LateUpdate += SkillIcon_LateUpdate_Base(SkillDefs.equipParticleCannon.skillIndex, SkillIcon_Update));
                // The same method is also hooked by Minigun and SpawnDummyLink; each hook returns
                // orig's result unchanged for other skills, so the three hooks can stack.
                Hooks.Init.HookOnRunStart(() => On.RoR2.Skills.SkillDef.HasRequiredStockAndDelay += SkillDef_HasRequiredStockAndDelay);
            }

            private static bool SkillDef_HasRequiredStockAndDelay(On.RoR2.Skills.SkillDef.orig_HasRequiredStockAndDelay orig, RoR2.Skills.SkillDef self, GenericSkill skillSlot)
            {
                bool ret = orig(self, skillSlot);

                if(self.skillIndex == SkillDefs.equipParticleCannon.skillIndex)
                {
                    // Equipping is allowed only if the base check passes and the body does not
                    // carry respawn sickness.
                    return ret && skillSlot.characterBody.HasBuff(M4A1.Buffs.respawnSicknessDebuff) == false;
                }
                return ret;
            }

            private static void SkillIcon_Update(SkillIcon self)
            {
                var body = self.targetSkill?.characterBody;
                if (body != null)
                {
                    // The result is ignored: without sickness the icon keeps whatever the base
                    // update drew.
                    ApplyRespawnSicknessIcon(self);
                }
            }
        }
        internal static class Minigun
        {
            public static void Init()
            {
                // Mirrors the particle cannon hook for the minigun buff, again toggling before
                // orig.
                On.RoR2.CharacterBody.OnBuffFirstStackGained += (orig, self, buffDef) =>
                {
                    if (buffDef.buffIndex == M4A1.Buffs.minigunBuff.buffIndex)
                    {
                        Survivors.M4A1.Utils.M4A1.TogglePowerWeaponMode(self, SkillDefs.minigun, true);
                    }
                    orig(self, buffDef);
                };

                Hooks.Init.HookOnRunStart(() => On.RoR2.UI.SkillIcon.LateUpdate += SkillIcon_LateUpdate_Base(SkillDefs.equipMinigun.skillIndex, SkillIcon_Update));
                Hooks.Init.HookOnRunStart(() => On.RoR2.Skills.SkillDef.HasRequiredStockAndDelay += SkillDef_HasRequiredStockAndDelay);
            }

            private static bool SkillDef_HasRequiredStockAndDelay(On.RoR2.Skills.SkillDef.orig_HasRequiredStockAndDelay orig, RoR2.Skills.SkillDef self, GenericSkill skillSlot)
            {
                bool ret = orig(self, skillSlot);

                if (self.skillIndex == SkillDefs.equipMinigun.skillIndex)
                {
                    // Same sickness gate as the particle cannon, applied to the equip-minigun
                    // skill.
                    return ret && skillSlot.characterBody.HasBuff(M4A1.Buffs.respawnSicknessDebuff) == false;
                }
                return ret;
            }

            private static void SkillIcon_Update(SkillIcon self)
            {
                var body = self.targetSkill?.characterBody;
                if (body != null)
                {
                    ApplyRespawnSicknessIcon(self);
                }
            }
        }
        internal static class SpawnDummyLink
        {
            public static void Init()
            {
                Hooks.Init.HookOnRunStart(() => On.RoR2.GenericSkill.Start += GenericSkill_Start);

                // The normal and scepter variants each get their own icon hook, because the
                // wrapper matches a single skill index.
                Hooks.Init.HookOnRunStart(() => On.RoR2.UI.SkillIcon.LateUpdate += SkillIcon_LateUpdate_Base(SkillDefs.dummyLinkSpawn.skillIndex, SkillIcon_Update));

                Hooks.Init.HookOnRunStart(() => On.RoR2.UI.SkillIcon.LateUpdate += SkillIcon_LateUpdate_Base(SkillDefs.dummyLinkSpawnScepter.skillIndex, SkillIcon_Update));

                Hooks.Init.HookOnRunStart(() => On.RoR2.Skills.SkillDef.HasRequiredStockAndDelay += SkillDef_HasRequiredStockAndDelay);
            }

            private static bool SkillDef_HasRequiredStockAndDelay(On.RoR2.Skills.SkillDef.orig_HasRequiredStockAndDelay orig, RoR2.Skills.SkillDef self, GenericSkill skillSlot)
            {
                bool ret = orig(self, skillSlot);
                if (self.skillIndex == SkillDefs.dummyLinkSpawn.skillIndex || self.skillIndex == SkillDefs.dummyLinkSpawnScepter.skillIndex)
                {
                    // Both variants need the base check to pass and must have neither respawn
                    // sickness nor the spawn cooldown buff.
                    return ret && (skillSlot.characterBody.HasBuff(M4A1.Buffs.respawnSicknessDebuff) == false) 
                        && (skillSlot.characterBody.HasBuff(M4A1.Buffs.dummyLinkSpawnCooldown) == false);
                }
                return ret;
            }

            private static void GenericSkill_Start(On.RoR2.GenericSkill.orig_Start orig, GenericSkill self)
            {
                // For both dummy-link skills the original Start is not called at all; every other
                // skill runs it normally.
                if (self.skillDef.skillIndex == SkillDefs.dummyLinkSpawn.skillIndex || self.skillDef.skillIndex == SkillDefs.dummyLinkSpawnScepter.skillIndex)
                {

                }
                else
                {
                    orig(self);
                }
            }

            private static void SkillIcon_Update(SkillIcon self)
            {
                // The body is looked up on the skill's game object, not through
                // targetSkill.characterBody as in the other handlers.
                var sCharacterBody = self?.targetSkill?.gameObject.GetComponent<CharacterBody>();
                if (sCharacterBody == null)
                    return;

                // The stock count is shown by default each frame and then hidden again in the
                // branches below where needed.
                self.stockText.gameObject.SetActive(true);

                // While the body rides a vehicle, both the cooldown and stock texts are hidden and
                // no icon override is applied.
                if (sCharacterBody.currentVehicle)
                {
                    self.cooldownText.gameObject.SetActive(false);
                    self.stockText.gameObject.SetActive(false);
                }
                else
                {
                    // Respawn sickness takes precedence: once it has drawn the icon, the spawn
                    // cooldown display is skipped.
                    if (ApplyRespawnSicknessIcon(self))
                        return;
                    if (sCharacterBody.HasBuff(M4A1.Buffs.dummyLinkSpawnCooldown))
                    {
                        var icon = self.iconImage;
                        icon.color = new Color(110f, 0f, 0f);
                        // The cooldown time is drawn only when charges remain; with zero stock
                        // only the tint is changed.
                        if(self.targetSkill.stock > 0)
                        {
                            // Defaults to the configured forced cooldown when no matching timed
                            // buff is found.
                            float time = Constants.DummyLink.Skill.forcedCooldown;
                            for (int i = 0; i < sCharacterBody.timedBuffs.Count; i++)
                            {
                                if (sCharacterBody.timedBuffs[i].buffIndex == M4A1.Buffs.dummyLinkSpawnCooldown.buffIndex)
                                {
                                    time = sCharacterBody.timedBuffs[i].timer;
                                    break;
                                }
                            }

                            self.cooldownText.gameObject.SetActive(true);
                            SkillIcon.sharedStringBuilder.Clear();
                            // One decimal place here, unlike the whole seconds used for sickness:
                            // 2.34 shows as 2.3.
                            double nearest = System.Math.Round(time, 1);
                            SkillIcon.sharedStringBuilder.Append(nearest);
                            self.cooldownText.SetText(SkillIcon.sharedStringBuilder);
                        }
                    }
                    
                }
            }
        }
        internal static class Passive
        {
            public static void Init()
            {
                // Subscribed directly in Init, not through HookOnRunStart, so it fires for every
                // inventory change in the game.
                RoR2.Inventory.onInventoryChangedGlobal += Inventory_onInventoryChangedGlobal;
            }

            private static void Inventory_onInventoryChangedGlobal(Inventory inventoryCurrent)
            {
                var characterMaster = inventoryCurrent.gameObject.GetComponent<CharacterMaster>();
                var characterBody = characterMaster?.GetBody();
                // A null owner body gives null, which is not equal to the stored index, and the
                // characterBody check below also rejects that case.
                var isM4A1 = characterBody?.bodyIndex == Skills.characterBody?.bodyIndex;
                if (Constants.DummyLink.Dummy.keepUpdatingInventory && characterBody && isM4A1)
                {
                    Log.DebugConditional("M4A1 is changing her inventory", Log.DebugLevel.ReallySpammy);
                    Log.DebugConditional("Inventory change call, " + ((characterBody?.master?.GetComponent<RoR2.PlayerCharacterMasterController>()) ? "is player" : "not player"), Log.DebugLevel.ReallySpammy);
                    // With no dummy links there is nothing to sync, so the method returns before
                    // any item arrays are built.
                    var temporaryDummies = Utils.M4A1.GetChildDummyLinks(characterBody);

                    if (temporaryDummies.Count == 0)
                        return;

                    Log.DebugConditional("Setting up dummy link item stack counts", Log.DebugLevel.Normal);
                    var ownerItems = inventoryCurrent.permanentItemStacks;
                    // stackValues is the target inventory: the owner's permanent stacks indexed by
                    // item, with blacklisted items forced to zero.
                    var stackValues = RoR2.ItemCatalog.RequestItemStackArray();
                    var nonZeroItems = ownerItems.GetNonZeroIndicesSpan();
                    foreach (ItemIndex itemIndex in nonZeroItems)
                    {
                        stackValues[(int)itemIndex] = ownerItems.GetStackValue(itemIndex);
                    }
                    foreach (var blacklistedItem in Utils.M4A1.GetBlacklistedItems())
                    {
                        stackValues[(int)blacklistedItem] = 0;
                    }
                    var changeFilter = Constants.DummyLink.Skill.inventoryChangeFilter;
                    // Counts the owner's items that remain non-zero after the blacklist and are
                    // outside the change filter. Example: A at 2, B at 1, C at 5 with C
                    // blacklisted gives a count of 2.
                    int ownerDistinct = nonZeroItems.ToArray().Count(item => stackValues[(int)item] != 0 && !changeFilter.Contains(item));

                    Log.DebugConditional("Iterating over dummylinks...", Log.DebugLevel.ReallySpammy);
                    foreach (var instance in temporaryDummies)
                    {
                        Log.DebugConditional("Inventory Iteration", Log.DebugLevel.ReallySpammy);

                        var dummyInventory = instance.inventory;

                        var dummyItems = dummyInventory.permanentItemStacks;

                        var dummyNonZeroItems = dummyItems.GetNonZeroIndicesSpan();
                        bool inventoryChanged = false;

                        // A different count of distinct items, leaving out her blacklisted items
                        // and the change filter, is enough to rebuild without comparing values.
                        if (dummyNonZeroItems.ToArray().Count(item => !changeFilter.Contains(item)) != ownerDistinct)
                        {
                            inventoryChanged = true;
                        }
                        else
                        {
                            // Same count, so every catalog item outside the filter is compared by
                            // value. A dummy holding A at 2 and B at 2 against the owner's A at 2
                            // and B at 1 stops at B and is rebuilt.
                            for (int i = 0; i < RoR2.ItemCatalog.itemCount; i++)
                            {
                                var item = (RoR2.ItemIndex)i;
                                if (changeFilter.Contains(item))
                                    continue;
                                if (stackValues[i] != dummyItems.GetStackValue(item))
                                {
                                    inventoryChanged = true;
                                    break;
                                }
                            }
                        }
                        Log.DebugConditional(inventoryChanged ? "Inventory has changed!" : "No changes.", Log.DebugLevel.ReallySpammy);
                        if (inventoryChanged)
                        {
                            Log.DebugConditional("Handle it!", Log.DebugLevel.ReallySpammy);
                            // Rebuilds from scratch. Filter items are left out only of the change
                            // check; on a rebuild they are copied from stackValues like every
                            // other item, subject to the default copy filter.
                            dummyInventory.CleanInventory();
                            dummyInventory.AddItemsFrom(stackValues, RoR2.Inventory.defaultItemCopyFilterDelegate);
                            dummyInventory.SetDirtyBit(1u);
                            dummyInventory.SetDirtyBit(8u);
                            dummyInventory.HandleInventoryChanged();
                        }
                    }
                }
            }
        }
    }
}
