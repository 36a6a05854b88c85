/*
 * Moves an M4A1 player's dummy clones next to it, or to an event spot, whenever a scene event
 * relocates players. These events include teleporter activation, boss-arena entry, void arena
 * steps, named map zones, zipline and ziprail exits, cutscene ends, holdout zones and the champ
 * rush altar. Each hook feeds one of three StartTeleportingDummyLinks overloads, which all narrow
 * down to the body-plus-target one. That overload accepts only M4A1 bodies whose master has no
 * dummy-link owner. For each dummy with a body, it adds a stagger component that later runs the
 * Teleport coroutine, which picks a random ground node near the target.
 */
using System.Collections;
using System.Collections.Generic;
using EntityStates;
using EntityStates.MeridianEvent;
using EntityStates.Missions.BrotherEncounter;
using EntityStates.Missions.ChampRush;
using EntityStates.Missions.ProvidenceBossEncounter;
using EntityStates.SolusHeart.PhasePreFightCutscene;
using EntityStates.SolusWing2;
using M4A1Mod.Survivors.M4A1.Components;
using M4A1Mod.Survivors.M4A1.Utils;
using RoR2;
using RoR2.Navigation;
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1.Hooks
{
    static class MoveDummiesToEvents
    {
        /// <summary>
        /// Set by Init and dereferenced without a null check in the final overload, so Init has to
        /// run before any of these hooks fires.
        /// </summary>
        private static CharacterBody m4a1Body;

        public static void Init(CharacterBody _m4a1Body)
        {
            m4a1Body = _m4a1Body;

            // tp
            On.RoR2.TeleporterInteraction.IdleState.OnInteractionBegin += Teleport_OnTeleporterStart;

            // arena boss encounter tp
            On.EntityStates.Missions.BrotherEncounter.PreEncounter.OnEnter += TeleportTo_MithrixArena;

            // false son arena event start
            On.EntityStates.MeridianEvent.MeridianEventStart.OnEnter += TeleportTo_FalseSonArena;

            // Increment void arena
            On.RoR2.VoidRaidGauntletExitController.OnBodyTeleport += TeleportTo_NextVoidlingArena;

            // move event teleports
            On.RoR2.MapZone.OnTriggerEnter += TeleportTo_MapZoneDestination;

            // move back on zipline exit
            On.RoR2.ZiplineVehicle.OnPassengerExit += TeleportTo_ZiplineExit;

            // move back on ziprail exit
            On.RoR2.ZiprailVehicle.OnPassengerExit += TeleportTo_ZiprailExit;

            // solus wing arena (after cutscene has finished)
            On.EntityStates.SolusWing2.Mission0ACutscene.OnCutsceneFinished += TeleportTo_SolusWingArena;

            // solus heart arena (after cutscene has finished)
            On.EntityStates.SolusHeart.PhasePreFightCutscene.MissionPreFightCutscene.OnCutsceneFinished += TeleportTo_SolusHeartArena;

            // Squid / defend events
            On.RoR2.HoldoutZoneController.OnEnable += TeleportTo_HoldoutZone;

            // Champ rush altar interaction
            On.RoR2.PurchaseInteraction.OnInteractionBegin += TeleportTo_ChampRushAltar;

            // Providence (start of arena event)
            On.EntityStates.Missions.ProvidenceBossEncounter.PreEncounter.OnEnter += TeleportTo_ProvidenceArena;
        }

        private static void Teleport_OnTeleporterStart(On.RoR2.TeleporterInteraction.IdleState.orig_OnInteractionBegin orig, RoR2.TeleporterInteraction.IdleState self, Interactor activator)
        {
            orig(self, activator);

            // Only the teleporter case is gated by a constants flag. Every other event in this
            // class always moves dummies.
            if (Constants.DummyLink.Dummy.teleportOnTeleporterStart)
            {
                Log.DebugConditional("Oh shit there's a teleporter!!", Log.DebugLevel.Detailed);
                StartTeleportingDummyLinks();
            }
        }

        private static void TeleportTo_SolusWingArena(On.EntityStates.SolusWing2.Mission0ACutscene.orig_OnCutsceneFinished orig, Mission0ACutscene self, UnityEngine.Playables.PlayableDirector obj)
        {
            orig(self, obj);

            StartTeleportingDummyLinks();
        }

        private static void TeleportTo_ZiplineExit(On.RoR2.ZiplineVehicle.orig_OnPassengerExit orig, RoR2.ZiplineVehicle self, UnityEngine.GameObject passenger)
        {
            if (passenger != null)
            {
                // Runs before orig, using the passenger's own transform as the target. A passenger
                // without a CharacterBody gives null, which the final overload rejects.
                StartTeleportingDummyLinks(passenger.GetComponent<CharacterBody>(), passenger.transform);
            }
            orig(self, passenger);
        }

        private static void TeleportTo_ZiprailExit(On.RoR2.ZiprailVehicle.orig_OnPassengerExit orig, RoR2.ZiprailVehicle self, UnityEngine.GameObject obj)
        {
            // Reads the body from the vehicle's _passengerBody field rather than the obj argument,
            // and runs before orig.
            if (self._passengerBody != null)
            {
                StartTeleportingDummyLinks(self._passengerBody, self._passengerBody.transform);
            }
            orig(self, obj);
        }

        private static void TeleportTo_SolusHeartArena(On.EntityStates.SolusHeart.PhasePreFightCutscene.MissionPreFightCutscene.orig_OnCutsceneFinished orig, EntityStates.SolusHeart.PhasePreFightCutscene.MissionPreFightCutscene self, UnityEngine.Playables.PlayableDirector obj)
        {
            orig(self, obj);

            StartTeleportingDummyLinks();
        }

        private static void TeleportTo_MithrixArena(On.EntityStates.Missions.BrotherEncounter.PreEncounter.orig_OnEnter orig, EntityStates.Missions.BrotherEncounter.PreEncounter self)
        {
            orig(self);

            StartTeleportingDummyLinks();
        }

        private static void TeleportTo_FalseSonArena(On.EntityStates.MeridianEvent.MeridianEventStart.orig_OnEnter orig, MeridianEventStart self)
        {
            orig(self);

            StartTeleportingDummyLinks();
        }

        // Champ rush: teleport dummies to the altar when the player interacts with it
        private static void TeleportTo_ChampRushAltar(On.RoR2.PurchaseInteraction.orig_OnInteractionBegin orig, PurchaseInteraction self, Interactor activator)
        {
            orig(self, activator);

            if (IsChampRushAltar(self))
            {
                // The target is the altar itself, so every player-team M4A1's dummies gather
                // there, not only those of the interactor.
                StartTeleportingDummyLinks(self.transform);
            }
        }

        /// <summary>
        /// Recognises the altar by any EntityStateMachine on the object whose main state type
        /// derives from ChampRushMissionBaseState. Null state types are skipped, and an object with
        /// no state machines returns false.
        /// </summary>
        private static bool IsChampRushAltar(PurchaseInteraction purchase)
        {
            // the altar's EntityStateMachines live on it directly
            foreach (EntityStateMachine esm in purchase.GetComponents<EntityStateMachine>())
            {
                System.Type stateType = esm.mainStateType.stateType;
                if (stateType != null && typeof(ChampRushMissionBaseState).IsAssignableFrom(stateType))
                {
                    return true;
                }
            }
            return false;
        }

        private static void TeleportTo_ProvidenceArena(On.EntityStates.Missions.ProvidenceBossEncounter.PreEncounter.orig_OnEnter orig, EntityStates.Missions.ProvidenceBossEncounter.PreEncounter self)
        {
            orig(self);

            StartTeleportingDummyLinks();
        }

        private static void TeleportTo_NextVoidlingArena(On.RoR2.VoidRaidGauntletExitController.orig_OnBodyTeleport orig, VoidRaidGauntletExitController self, CharacterBody body)
        {
            orig(self, body);

            // Dummies are sent after the base teleport has moved the body, and they target that
            // body's transform.
            if (body == null) return;
            StartTeleportingDummyLinks(body, body.transform);
        }

        // teleport dummies whenever the main body enters an event-specific map zone
        private static void TeleportTo_MapZoneDestination(On.RoR2.MapZone.orig_OnTriggerEnter orig, MapZone self, Collider other)
        {
            orig(self, other);

            // Any collider carrying a CharacterBody gets past this point. Filtering to M4A1 bodies
            // happens later, in the final overload.
            CharacterBody body = other?.GetComponent<CharacterBody>();
            if (body == null) return;

            Log.DebugConditional($"M4A1 has entered a '{self.gameObject.name}' Map Zone!", Log.DebugLevel.ReallySpammy);

            // Moon 1st gauntlet arena
            if (self.gameObject.name.StartsWith("MoonExitArenaOrb"))
            {
                // Zones are matched by GameObject name prefix. In both cases the entering body is
                // its own target.
                StartTeleportingDummyLinks(body, body.transform);
            }

            // arena event trigger zone
            if (self.gameObject.name.StartsWith("ArenaOnExit"))
            {
                StartTeleportingDummyLinks(body, body.transform);
            }
        }
        // teleport dummies when a new holdout zone phase starts
        private static void TeleportTo_HoldoutZone(On.RoR2.HoldoutZoneController.orig_OnEnable orig, HoldoutZoneController self)
        {
            orig(self);

            Log.DebugConditional($"A '{self.gameObject.name}' Holdout Zone has started!", Log.DebugLevel.Detailed);

            // Squid/Defend
            if (self.gameObject.name.StartsWith("HoldoutZone"))
            {
                // The zone's own transform is the target. Holdout zones whose names lack this
                // prefix move nothing.
                StartTeleportingDummyLinks(self.transform);
            }
        }

        /// <summary>
        /// Iterates over a copy of the player team list, so changes to the live list during the
        /// loop don't disturb it. Each member body is the target for its own dummies.
        /// </summary>
        private static void StartTeleportingDummyLinks() // overworld events
        {
            foreach (TeamComponent teamMemberComponent in new List<TeamComponent>(TeamComponent.GetTeamMembers(TeamIndex.Player)))
            {
                if (teamMemberComponent == null) continue;

                CharacterBody mainBody = teamMemberComponent.GetComponent<CharacterBody>();
                if (mainBody == null)
                {
                    continue;
                }

                StartTeleportingDummyLinks(mainBody, mainBody.transform);
            }
        }

        private static void StartTeleportingDummyLinks(Transform targetTransform) // teleporter event
        {
            if (targetTransform == null)
            {
                // A null target falls back to each body's own transform through the no-argument
                // overload.
                StartTeleportingDummyLinks();
                return;
            }

            foreach (TeamComponent teamMemberComponent in new List<TeamComponent>(TeamComponent.GetTeamMembers(TeamIndex.Player)))
            {
                if (teamMemberComponent == null) continue;

                CharacterBody mainBody = teamMemberComponent.GetComponent<CharacterBody>();
                if (mainBody == null)
                {
                    continue;
                }

                StartTeleportingDummyLinks(mainBody, targetTransform);
            }
        }

        private static void StartTeleportingDummyLinks(CharacterBody mainBody, Transform targetTransform) // all other events
        {
            // Null bodies, bodies without a master and non-M4A1 bodies return here. This lets the
            // broader overloads pass every player-team body through without filtering.
            if (mainBody == null || mainBody.master == null || mainBody.bodyIndex != m4a1Body.bodyIndex) return;

            // some events teleport the minions away, check if passive mode is activated
            bool isActive = Utils.M4A1.GetDummyLinkOwner(mainBody.master) == null;

            if (isActive)
            {
                // The ground node graph is fetched once per call and shared by every dummy's
                // scheduled teleport.
                NodeGraph nodeGraph = SceneInfo.instance.GetNodeGraph(MapNodeGroup.GraphType.Ground);

                List<CharacterMaster> dummyLinks = Utils.M4A1.GetAllDummyLinks(mainBody);
                
                foreach (CharacterMaster dummyMaster in dummyLinks)
                {
                    Log.DebugConditional("has a body?", Log.DebugLevel.ReallySpammy);
                    CharacterBody dummyBody = dummyMaster.GetBody();
                    // Dummies without a live body are skipped.
                    if (dummyBody == null)
                    {
                        continue;
                    }

                    // A new stagger component is added to the dummy master on every call, one per
                    // dummy per event.
                    M4A1StaggerFunction staggerFunction = dummyMaster.gameObject.AddComponent<M4A1StaggerFunction>();
                    // targetTransform is resolved when the teleport is scheduled, falling back to
                    // the owner if it was destroyed by then.
                    staggerFunction.DelayFunction(() => Teleport(nodeGraph, targetTransform ? targetTransform : mainBody.transform, dummyBody), 120);
                }
            }
        }

        // shared, so dummies can be teleported by the event that is relevant to them
        private static IEnumerator Teleport(NodeGraph nodeGraph, Transform mainBodyTransform, CharacterBody dummyBody)
        {
            // The query is wrapped in a delegate so each retry reads the target's current
            // position. It asks for ground nodes between 3 and 30 units away, with no hull or flag
            // restriction.
            System.Func<List<NodeGraph.NodeIndex>> FindNodesWithConditions = () => nodeGraph.FindNodesInRangeWithFlagConditions(
                mainBodyTransform.position,
                3f,
                30f,
                HullMask.None,
                NodeFlags.None,
                NodeFlags.None,
                false);

            // A random wait of 0.5 to 2 seconds, so several dummies scheduled together arrive at
            // different moments.
            yield return new WaitForSeconds(Random.Range(0.5f, 2f));

            Log.DebugConditional("please find a possible teleport", Log.DebugLevel.ReallySpammy);

            List<NodeGraph.NodeIndex> foundNodes = FindNodesWithConditions();
            // Retries once a second for as long as no node is in range.
            while (foundNodes.Count == 0)
            {
                yield return new WaitForSeconds(1f);

                foundNodes = FindNodesWithConditions();
            }

            // The clone may have been destroyed during the waits; then there is nothing to move.
            if (!dummyBody) yield break;

            while (foundNodes.Count > 0)
            {
                // Picks a random node from the list. For 4 found nodes, Range(0, 4) yields an
                // index from 0 to 3, since the int overload excludes the upper bound.
                int index = Random.Range(0, foundNodes.Count);
                NodeGraph.NodeIndex nodeIndex = foundNodes[index];
                if (nodeGraph.GetNodePosition(nodeIndex, out Vector3 position))
                {
                    TeleportHelper.TeleportBody(dummyBody, position, true);

                    GameObject teleportEffectPrefab = Run.instance.GetTeleportEffectPrefab(dummyBody.gameObject);
                    // Without an effect prefab, the body is still moved and only the visual is
                    // skipped.
                    if (!teleportEffectPrefab)
                    {
                        break;
                    }
                    EffectManager.SimpleEffect(teleportEffectPrefab, position, Quaternion.identity, true);

                    break;
                }
            }
        }
    }
}
