/*
 * Lets a player-controlled M4A1 whose body dies come back at one of its dummy link clones by
 * hooking the game's death and extra-life respawn paths. Init stores the body whose bodyIndex
 * identifies M4A1, registers the death sound and subscribes the hooks. On death with a live child
 * dummy, preventGameOver is set and RespawnExtraLife is invoked two seconds later. That hook kills
 * the dummy and respawns the player at its spot, else spends a permanent ExtraLife, else may play
 * the death sound and clears preventGameOver. After a shrine respawn, dummy links are repointed at
 * the new body.
 */
using EntityStates;
using M4A1Mod.Modules;
using M4A1Mod.Survivors.M4A1.Components;
using M4A1Mod.Survivors.M4A1.Constants;
using M4A1Mod.Survivors.M4A1.Content;
using M4A1Mod.Survivors.M4A1.Utils;
using R2API;
using RoR2;
using RoR2.Audio;
using System.Collections.Generic;
using UnityEngine;
using UnityEngine.Networking;
using BuffIndex = RoR2.BuffIndex;
using ItemIndex = RoR2.ItemIndex;
using Object = UnityEngine.Object;
using Random = UnityEngine.Random;

namespace M4A1Mod.Survivors.M4A1.Hooks
{
    static class DummyLink
    {
        /// <summary>
        /// Reference body for every bodyIndex comparison here. While it is null, the lifted
        /// comparison against a null index is false, so no body counts as M4A1 and each hook falls
        /// through to the game's own code.
        /// </summary>
        public static CharacterBody characterBody;

        /// <summary>
        /// Created once in Init. Only its network index is used, by HandleTrueDeath.
        /// </summary>
        public static NetworkSoundEventDef deathSoundEventDef;

        public static void Init(CharacterBody _characterBody)
        {
            characterBody = _characterBody;

            deathSoundEventDef = M4A1Mod.Modules.Content.CreateAndAddNetworkSoundEventDef(Sound.Death);

            // The death hook only decides whether to hold the run open. The real dummy revive
            // happens in the RespawnExtraLife hook, reached through the Invoke that the death hook
            // schedules.
            On.RoR2.CharacterMaster.OnBodyDeath += CharacterMaster_OnBodyDeath;

            On.RoR2.CharacterMaster.RespawnExtraLife += CharacterMaster_RespawnExtraLife;
            On.RoR2.CharacterMaster.RespawnExtraLifeShrine += CharacterMaster_RespawnExtraLifeShrine;
        }

        /// <summary>
        /// Emits the death sound at the body's position through the server-side sound path, and
        /// only when voicelines are enabled in the constants.
        /// </summary>
        private static void HandleTrueDeath(CharacterBody characterBody)
        {
            if (Constants.Misc.useVoicelines)
            {
                PointSoundManager.EmitSoundServer(deathSoundEventDef.index, characterBody.gameObject.transform.position);
            }
        }

        private static void CharacterMaster_OnBodyDeath(On.RoR2.CharacterMaster.orig_OnBodyDeath orig, RoR2.CharacterMaster self, RoR2.CharacterBody body)
        {
            bool isM4A1 = body.bodyIndex == characterBody?.bodyIndex;
            bool isPlayer = self.GetComponent<PlayerCharacterMasterController>() != null;

            if (isM4A1)
            {
                // Both power-weapon modes are switched off on any M4A1 death, player-owned or not,
                // before the rest of the handling is chosen.
                Utils.M4A1.TogglePowerWeaponMode(body, SkillDefs.particleCannon, false);
                Utils.M4A1.TogglePowerWeaponMode(body, SkillDefs.minigun, false);
            }

            // Non-player M4A1 masters and every other character get the game's normal death
            // handling and nothing else.
            if (!isM4A1 || !isPlayer)
            {
                orig(self, body);
                return;
            }

            // let others handle it
            if (NetworkServer.active && body.HasBuff(RoR2.DLC2Content.Buffs.ExtraLifeBuff))
            {
                orig(self, body);
                return;
            }

            // GetSomeChildDummyLink may return null. The null-conditional then gives a null body,
            // and the Unity truthiness check below is false.
            CharacterBody dummyCharacterBody = Utils.M4A1.GetSomeChildDummyLink(body)?.GetBody();
            // With a live dummy, orig is never called for this death. preventGameOver holds the
            // run open until the delayed respawn hook decides what happens.
            if (dummyCharacterBody)
            {
                // dont kill while active
                self.preventGameOver = true;

                // Invoke by method name calls CharacterMaster.RespawnExtraLife after 2 seconds.
                // That call passes through CharacterMaster_RespawnExtraLife below.
                self.Invoke("RespawnExtraLife", 2f);
            }
            else if (self.inventory.GetItemCountEffective(RoR2Content.Items.ExtraLife) > 0)
            {
                // The check above uses the effective count, which can include temporary copies.
                // The respawn hook later checks and removes a permanent copy, and one permanent
                // copy is granted here before the base handler runs.
                self.inventory.GiveItemPermanent(RoR2Content.Items.ExtraLife);

                orig(self, body);
            }
            else
            {
                orig(self, body);

                // Restricts the death sound to masters whose object name marks them as player
                // masters. preventGameOver is read after orig, so it reflects whatever the base
                // handler left set.
                if (isM4A1 && body.masterObject.name.Contains("PlayerMaster")) // literally how every mod does it
                {
                    if (!self.preventGameOver)
                    {
                        HandleTrueDeath(body);
                    }
                }
            }
        }

        /// <summary>
        /// Strips the active equipment slot and every permanent and temporary ExtraLife and
        /// ExtraLifeVoid copy before the forced death in the respawn hook. A null inventory is
        /// ignored.
        /// </summary>
        private static void RemoveRevives(Inventory inventory)
        {
            if (inventory == null) return;

            EquipmentLocation equipmentLocation = inventory.activeEquipmentLocation;
            inventory.SetEquipmentIndex(EquipmentIndex.None, ref equipmentLocation);

            inventory.ResetItemPermanent(RoR2Content.Items.ExtraLife);
            inventory.ResetItemTemp(RoR2Content.Items.ExtraLife.itemIndex);

            inventory.ResetItemPermanent(DLC1Content.Items.ExtraLifeVoid);
            inventory.ResetItemTemp(DLC1Content.Items.ExtraLifeVoid.itemIndex);
        }

        private static void CharacterMaster_RespawnExtraLife(On.RoR2.CharacterMaster.orig_RespawnExtraLife orig, CharacterMaster self)
        {
            // Both flags come out false for a null master or body, so such calls, like non-M4A1 or
            // non-player masters, go straight to the game's own respawn.
            bool isM4A1 = self?.GetBody()?.bodyIndex == characterBody?.bodyIndex;
            bool isPlayer = self?.GetComponent<PlayerCharacterMasterController>() != null;

            if (!isM4A1 || !isPlayer)
            {
                orig(self);
                return;
            }
            
            CharacterBody myCharacterBody = self.GetBody();
            CharacterBody dummyCharacterBody = Utils.M4A1.GetSomeChildDummyLink(myCharacterBody)?.GetBody();
            if (dummyCharacterBody)
            {
                // Position is captured before the dummy is killed and its model hidden, and
                // becomes the player's respawn point.
                Vector3 pos = dummyCharacterBody.gameObject.transform.position;

                RemoveRevives(dummyCharacterBody.inventory);
                dummyCharacterBody.gameObject.GetComponent<CharacterDeathBehavior>().OnDeath();  // true kill
                dummyCharacterBody.modelLocator.modelTransform.gameObject.SetActive(false);  // fast kill

                // move player to where the revive originated
                self.Respawn(pos, Quaternion.Euler(0f, Random.Range(0f, 360f), 0f), false);
                // A passive revive adds the respawn sickness debuff on top of the immunity that
                // ReviveEffect always grants.
                ReviveEffect(self, true);
            }
            else
            {
                // The permanent count is read from the dead body's inventory, while the removal
                // below goes through the master's inventory.
                if (myCharacterBody.inventory.GetItemCountPermanent(RoR2Content.Items.ExtraLife) > 0)
                {
                    // revive w/ normal mechanics
                    self.inventory.RemoveItemPermanent(RoR2Content.Items.ExtraLife);
                    orig(self);

                    ReviveEffect(self, false);
                }
                else
                {
                    // No dummy and no permanent ExtraLife: the death sound may play, and clearing
                    // preventGameOver releases the hold set in the death hook.
                    HandleTrueDeath(myCharacterBody);
                    self.preventGameOver = false;
                }
            }
        }

        /// <summary>
        /// The shrine respawn runs first so that GetBody returns the new body. Relinking is then
        /// done on the server only, and only for M4A1 bodies.
        /// </summary>
        private static void CharacterMaster_RespawnExtraLifeShrine(On.RoR2.CharacterMaster.orig_RespawnExtraLifeShrine orig, CharacterMaster self)
        {
            orig(self);

            if (!NetworkServer.active) return;

            CharacterBody body = self?.GetBody();
            if (body == null || body.bodyIndex != characterBody?.bodyIndex) return;

            // reassign dummy links to the new M4A1 body
            Utils.M4A1.ReassignDummyLinks(body);
        }

        /// <summary>
        /// Shared finish for both revive paths. It grants timed immunity, adds sickness only for
        /// passive revives, plays the extra-life sound and effect, and resets the first state
        /// machine to GenericCharacterMain. It then relinks the dummies and sets their stocks to
        /// the respawn count.
        /// </summary>
        private static void ReviveEffect(CharacterMaster self, bool fromPassive)
        {
            CharacterBody characterBody = self.GetBody();
            characterBody.AddTimedBuff(RoR2.RoR2Content.Buffs.Immune, Constants.DummyLink.Passive.respawnInvincibilityTime);
            if (fromPassive)
            {
                characterBody.AddTimedBuff(M4A1Mod.Survivors.M4A1.Buffs.respawnSicknessDebuff, Constants.DummyLink.Passive.respawnSicknessTime);
            }

            // PlayExtraLifeSFX on the master is scheduled through Invoke by name with zero delay
            // rather than called directly.
            self.Invoke("PlayExtraLifeSFX", 0);
            GameObject effectPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/HippoRezEffect");
            // If the effect prefab fails to load, the visual is skipped and the remaining steps
            // still run.
            if (effectPrefab)
            {
                EffectManager.SpawnEffect(effectPrefab,
                    new EffectData
                    {
                        origin = characterBody.modelLocator.modelTransform.position,
                        rotation = characterBody.gameObject.transform.rotation
                    },
                    true);
            }

            EntityStateMachine[] components = characterBody.GetComponents<EntityStateMachine>();
            // Only the first EntityStateMachine on the body is reset. A body with none is left in
            // its current state.
            if (components.Length != 0)
            {
                components[0].SetState(new GenericCharacterMain());
            }

            Utils.M4A1.ReassignDummyLinks(characterBody);
            Utils.M4A1.SetDummyLinkStocks(characterBody, Constants.DummyLink.Skill.respawnStocks);
        }

        private static void ItemDef_AttemptGrant(On.RoR2.ItemDef.orig_AttemptGrant orig, ref PickupDef.GrantContext context)
        {
            orig(ref context);

            bool isM4A1Body = context.body.bodyIndex == characterBody.bodyIndex;
            if (context.body && isM4A1Body)
            {
                UniquePickup pickup = context.controller.pickup;
                ItemIndex itemIndex = PickupCatalog.GetPickupDef(pickup.pickupIndex).itemIndex;

                if (Utils.M4A1.IsBlacklistedItem(itemIndex))
                {
                    return;
                }

                Log.DebugConditional("M4A1 picked up item, attempting to grant to dummy links...", Log.DebugLevel.Normal);

                // dummy links don't run the item cleanup system, so temporary pickups
                // are granted to them as permanent items
                if (pickup.isTempItem)
                {
                    Log.DebugConditional($"Pickup for '{itemIndex}' is temporary (decay {pickup.decayValue}); " +
                        "dummy links will receive it as a permanent item.", Log.DebugLevel.Normal);
                }

                List<CharacterMaster> dummyLinks = Utils.M4A1.GetChildDummyLinks(context.body);
                foreach (CharacterMaster dummyLink in dummyLinks)
                {
                    Inventory inventory = dummyLink.gameObject.GetComponent<Inventory>();
                    if (inventory == null) continue;

                    inventory.GiveItemPermanent(itemIndex);
                }
            }
        }
    }
}
