/*
 * Adds special handling for dummy-link masters by hooking three game methods: adding a deployable,
 * respawning one character, and respawning all NPCs at stage start. When an added deployable is
 * built from the dummy-link master prefab, the hook plays spawn effects and sounds, strips
 * blacklisted items and equipment, resyncs skills with the owner, and lets the owner body's
 * M4A1DummyLinkSpawnModify adjust the dummy. All of this happens before the original call
 * registers the deployable. On stages that suppress NPC entry but not player entry, carried-over
 * dummy links are respawned near the player spawn point. When an M4A1 body respawns, its dummy
 * links are relinked, restocked, resynced and given their elite buffs again.
 */
using EntityStates;
using HG;
using M4A1Mod.Modules;
using M4A1Mod.Survivors.M4A1.Components;
using M4A1Mod.Survivors.M4A1.Networking;
using R2API;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using RoR2.CharacterAI;
using RoR2.Navigation;
using RoR2.Audio;
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using UnityEngine.Networking;
using Content = M4A1Mod.Survivors.M4A1.Content;

namespace M4A1Mod.Survivors.M4A1.Hooks
{
    using Utils = M4A1Mod.Survivors.M4A1.Utils.M4A1;

    internal class AI
    {
        /// <summary>
        /// Both defs are created in Init and read by index in SpawnDummyParticleEffects, so Init
        /// must run before any dummy spawns.
        /// </summary>
        private static NetworkSoundEventDef dummySpawnSoundEventDef;
        private static NetworkSoundEventDef dummySpawnMuzzleSoundEventDef;

        /// <summary>
        /// Loaded once when the class is first used; if the load yields nothing, the delayed
        /// teleport burst in SpawnDummyParticleEffects is skipped.
        /// </summary>
        private static GameObject teleportPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/TeleportOutBoom");

        public static void Init()
        {
            dummySpawnSoundEventDef = Modules.Content.CreateAndAddNetworkSoundEventDef(Content.Sound.SpawnDummyLink);
            dummySpawnMuzzleSoundEventDef = Modules.Content.CreateAndAddNetworkSoundEventDef(Content.Sound.SpawnDummyLinkMuzzle);

            On.RoR2.CharacterMaster.AddDeployable += CharacterMaster_AddDeployable;
            On.RoR2.Stage.RespawnCharacter += Stage_RespawnCharacter;
            On.RoR2.Stage.RespawnAllNPCs += Stage_RespawnAllNPCs;
        }

        /// <summary>
        /// The dummy model's ChildLocator must expose "MainHurtbox" and "FootL", and the owner must
        /// have a live body for the muzzle sound.
        /// </summary>
        private static void SpawnDummyParticleEffects(CharacterBody dummyBody, CharacterMaster dummyMaster, CharacterMaster owner)
        {
            ChildLocator childLocator = dummyBody.modelLocator.modelTransform.gameObject.GetComponent<ChildLocator>();

            // dummy link spawn effect
            GameObject hurtBoxObj = childLocator.FindChild("MainHurtbox").gameObject;
            RoR2.EffectData effectData = new RoR2.EffectData();

            effectData.SetHurtBoxReference(hurtBoxObj.GetComponent<HurtBox>());
            RoR2.EffectManager.SpawnEffect(Assets.dummyLinkSpawnLocationEffect, effectData, true);

            // dummy link spawn light
            Vector3 lightPos = childLocator.FindChild("FootL").transform.position;
            // The beam runs from 10 units below the left foot to 1000 above it, so a foot at y = 5
            // gives start y = -5 and origin y = 1005.
            RoR2.EffectManager.SpawnEffect(Assets.dummyLinkSpawnTriggerEffect, new RoR2.EffectData
            {
                start = lightPos + (Vector3.down * 10),
                origin = lightPos + (Vector3.up * 1000),
                rotation = Quaternion.FromToRotation(new Vector3(), new Vector3(0, 1, 0))
            }, true);

            // spawn sound
            RoR2.Audio.PointSoundManager.EmitSoundServer(dummySpawnSoundEventDef.index, lightPos);
            // The muzzle sound plays at the owner's body, not at the dummy.
            RoR2.Audio.PointSoundManager.EmitSoundServer(dummySpawnMuzzleSoundEventDef.index, owner.GetBody().transform.position);

            // dummy initial spawn
            if (teleportPrefab)
            {
                // The coroutine is handed to a component added to the dummy body, together with
                // the teleporter state's initial delay.
                var staggerFunc = dummyMaster.GetBody().gameObject.AddComponent<M4A1StaggerFunction>();
                staggerFunc.DelayFunction(() => SpawnDummy(), SpawnTeleporterState.initialDelay);
            }

            // Waits the initial delay, then spawns the teleport burst where the dummy body stands
            // at that moment and asks clients to play the teleporter sound on it, so the body must
            // still exist after the wait.
            IEnumerator SpawnDummy()
            {
                yield return new WaitForSeconds(SpawnTeleporterState.initialDelay);

                EffectManager.SimpleEffect(teleportPrefab, dummyMaster.GetBody().transform.position, Quaternion.identity, true);
                new PlaySoundNetworkRequest(dummyMaster.GetBody().netId, SpawnTeleporterState.soundString).Send(NetworkDestination.Clients);
            }
        }

        /// <summary>
        /// Runs for every deployable added to any master; only dummy links get the extra steps.
        /// </summary>
        private static void CharacterMaster_AddDeployable(On.RoR2.CharacterMaster.orig_AddDeployable orig, CharacterMaster self, Deployable deployable, DeployableSlot slot)
        {
            // Compares master catalog indices, so any instance spawned from the dummy-link master
            // prefab matches.
            bool isDummyLink = MasterCatalog.FindMasterIndex(deployable.gameObject) == MasterCatalog.FindMasterIndex(Survivors.M4A1.AI.dummyLinkMaster);
            if (isDummyLink)
            {
                CharacterMaster dummyMaster = deployable.gameObject.GetComponent<CharacterMaster>();
                CharacterBody dummyBody = dummyMaster.GetBody();

                // Dummies that carry a GummyCloneIdentifier keep the slot the caller gave; all
                // others are moved to the dummy-link slot before orig sees it.
                if (dummyMaster.inventory.GetItemCountEffective(DLC1Content.Items.GummyCloneIdentifier) == 0)
                {
                    slot = Survivors.M4A1.AI.dummylinkSlot;
                }

                SpawnDummyParticleEffects(dummyBody, dummyMaster ,self);

                // Each blacklisted item is removed permanently from the dummy's inventory.
                foreach (var item in Utils.GetBlacklistedItems())
                {
                    dummyMaster.inventory.ResetItemPermanent(item);
                }

                if (Utils.IsBlacklistedEquipment(dummyMaster.inventory.currentEquipmentIndex))
                {
                    // Only the equipment in the active equipment location is cleared.
                    dummyMaster.inventory.SetEquipmentIndex(EquipmentIndex.None, dummyMaster.inventory.activeEquipmentLocation);
                }

                Utils.ResyncDummySkills(dummyMaster, self);

                // If the owner has no body, spawner is null and the modify callback is skipped.
                CharacterBody spawner = self.GetBody();
                M4A1DummyLinkSpawnModify modify = spawner?.GetComponent<M4A1DummyLinkSpawnModify>();
                if (modify != null && modify.modifyDummyLinkFunction != null)
                {
                    modify.modifyDummyLinkFunction(dummyMaster);
                }
            }

            // orig always runs last, with the slot possibly replaced above, for dummy links and
            // all other deployables alike.
            orig(self, deployable, slot);
        }

        private static void Stage_RespawnAllNPCs(On.RoR2.Stage.orig_RespawnAllNPCs orig, Stage self)
        {
            // orig runs first so the normal NPC respawn happens before the extra dummy pass.
            orig(self);

            // Continues only on scenes that suppress NPC entry while still allowing player entry.
            if (!self.sceneDef.suppressNpcEntry || self.sceneDef.suppressPlayerEntry) 
                return;

            var allCharacterMasters = CharacterMaster.readOnlyInstancesList;
            Transform spawnpoint = self.GetPlayerSpawnTransform();

            for (int i = 0; i < allCharacterMasters.Count; i++)
            {
                CharacterMaster characterMaster = allCharacterMasters[i];
                bool isDummylink = characterMaster.name.Contains(Constants.DummyLink.Skill.masterName);

                // Picks masters that are not players, whose name contains the dummy-link master
                // name, and that are marked DontDestroyOnLoad, which are the ones carried over
                // from the previous stage.
                if (characterMaster && !characterMaster.GetComponent<PlayerCharacterMasterController>() && isDummylink && Util.IsDontDestroyOnLoad(characterMaster.gameObject))
                {
                    // Without a player spawn point, the dummy respawns at the world origin with no
                    // rotation.
                    Vector3 position = Vector3.zero;
                    Quaternion rotation = Quaternion.identity;

                    if (spawnpoint)
                    {
                        position = spawnpoint.position;
                        rotation = spawnpoint.rotation;

                        BaseAI ai = characterMaster.GetComponent<BaseAI>();
                        CharacterBody prefabBody = characterMaster.bodyPrefab.GetComponent<CharacterBody>();
                        if (ai && prefabBody)
                        {
                            NodeGraph desiredSpawnNodeGraph = ai.GetDesiredSpawnNodeGraph();
                            if (desiredSpawnNodeGraph)
                            {
                                List<NodeGraph.NodeIndex> nodeIndicies = CollectionPool<NodeGraph.NodeIndex, List<NodeGraph.NodeIndex>>.RentCollection();
                                // Finds nodes 10 to 100 units from the player spawn that fit the
                                // body's hull; the mask holds a single bit, so hull classification
                                // 1 gives mask 2.
                                desiredSpawnNodeGraph.FindNodesInRange(position, 10f, 100f, (HullMask)(1 << (int)prefabBody.hullClassification), nodeIndicies);
                                if (nodeIndicies.Count > 0)
                                {
                                    // A random node is chosen; when none is found, the position
                                    // stays at the player spawn point.
                                    desiredSpawnNodeGraph.GetNodePosition(nodeIndicies[UnityEngine.Random.Range(0, nodeIndicies.Count)], out position);
                                }
                                // The pooled list goes back to the pool once the position is read.
                                nodeIndicies = CollectionPool<NodeGraph.NodeIndex, List<NodeGraph.NodeIndex>>.ReturnCollection(nodeIndicies);
                            }
                        }
                    }

                    characterMaster.Respawn(position, rotation, true);
                } 
            }
        }

        /// <summary>
        /// After orig, acts only when the respawned master's body has the M4A1 survivor's body
        /// index.
        /// </summary>
        private static void Stage_RespawnCharacter(On.RoR2.Stage.orig_RespawnCharacter orig, Stage self, CharacterMaster characterMaster)
        {
            orig(self, characterMaster);

            if (characterMaster != null)
            {
                CharacterBody body = characterMaster.GetBody();
                if (body && body.bodyIndex == Survivors.M4A1.AI.characterBody.bodyIndex)
                {
                    // Refresh the references between player + dummies
                    Utils.ReassignDummyLinks(body);

                    // Set dummy link stocks for the new stage
                    Utils.SetDummyLinkStocks(body, Constants.DummyLink.Skill.startOfNextStageStocks);

                    // Resync Dummy Skills with player master
                    List <CharacterMaster> dummyLinks = Utils.GetAllDummyLinks(body);
                    // Each dummy is resynced with the respawned player's master, and any
                    // M4A1EliteAdder on it reapplies its buffs.
                    foreach (CharacterMaster dummyLink in dummyLinks)
                    {
                        
                        Utils.ResyncDummySkills(dummyLink, characterMaster);

                        M4A1EliteAdder eliteAdder = dummyLink.GetComponent<M4A1EliteAdder>();
                        if (eliteAdder)
                            eliteAdder.AddBuffs();
                    }
                }
            }
        }
    }
}
