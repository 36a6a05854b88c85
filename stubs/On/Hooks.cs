// Stand-in for MonoMod's generated On.* hook classes: one orig_/hook_ delegate pair and one event per
// method the plug-in hooks. The stand-in's own methods call HookEndpoints.Chain.
using System;
using UnityEngine;
using HE = On.HookEndpoints;

namespace On.RoR2
{
    public static class Run
    {
        public delegate void orig_Start(global::RoR2.Run self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.Run self);
        public static event hook_Start Start { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class CharacterBody
    {
        public delegate void orig_OnBuffFirstStackGained(global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef);
        public delegate void hook_OnBuffFirstStackGained(orig_OnBuffFirstStackGained orig, global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef);
        public static event hook_OnBuffFirstStackGained OnBuffFirstStackGained { add => HE.Add(value); remove => HE.Remove(value); }
        public delegate void orig_OnBuffFinalStackLost(global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef);
        public delegate void hook_OnBuffFinalStackLost(orig_OnBuffFinalStackLost orig, global::RoR2.CharacterBody self, global::RoR2.BuffDef buffDef);
        public static event hook_OnBuffFinalStackLost OnBuffFinalStackLost { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class GenericSkill
    {
        public delegate void orig_Start(global::RoR2.GenericSkill self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.GenericSkill self);
        public static event hook_Start Start { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class CharacterMaster
    {
        public delegate void orig_OnBodyDeath(global::RoR2.CharacterMaster self, global::RoR2.CharacterBody body);
        public delegate void hook_OnBodyDeath(orig_OnBodyDeath orig, global::RoR2.CharacterMaster self, global::RoR2.CharacterBody body);
        public static event hook_OnBodyDeath OnBodyDeath { add => HE.Add(value); remove => HE.Remove(value); }
        public delegate void orig_RespawnExtraLife(global::RoR2.CharacterMaster self);
        public delegate void hook_RespawnExtraLife(orig_RespawnExtraLife orig, global::RoR2.CharacterMaster self);
        public static event hook_RespawnExtraLife RespawnExtraLife { add => HE.Add(value); remove => HE.Remove(value); }
        public delegate void orig_RespawnExtraLifeShrine(global::RoR2.CharacterMaster self);
        public delegate void hook_RespawnExtraLifeShrine(orig_RespawnExtraLifeShrine orig, global::RoR2.CharacterMaster self);
        public static event hook_RespawnExtraLifeShrine RespawnExtraLifeShrine { add => HE.Add(value); remove => HE.Remove(value); }
        public delegate void orig_AddDeployable(global::RoR2.CharacterMaster self, global::RoR2.Deployable deployable, global::RoR2.DeployableSlot slot);
        public delegate void hook_AddDeployable(orig_AddDeployable orig, global::RoR2.CharacterMaster self, global::RoR2.Deployable deployable, global::RoR2.DeployableSlot slot);
        public static event hook_AddDeployable AddDeployable { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class Stage
    {
        public delegate void orig_RespawnCharacter(global::RoR2.Stage self, global::RoR2.CharacterMaster characterMaster);
        public delegate void hook_RespawnCharacter(orig_RespawnCharacter orig, global::RoR2.Stage self, global::RoR2.CharacterMaster characterMaster);
        public static event hook_RespawnCharacter RespawnCharacter { add => HE.Add(value); remove => HE.Remove(value); }
        public delegate void orig_RespawnAllNPCs(global::RoR2.Stage self);
        public delegate void hook_RespawnAllNPCs(orig_RespawnAllNPCs orig, global::RoR2.Stage self);
        public static event hook_RespawnAllNPCs RespawnAllNPCs { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class CharacterModel
    {
        public delegate void orig_Start(global::RoR2.CharacterModel self);
        public delegate void hook_Start(orig_Start orig, global::RoR2.CharacterModel self);
        public static event hook_Start Start { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class ItemDef
    {
        /// <summary>
        /// Only the orig_ delegate is declared here, with no hook_ delegate or event. MonoMod gives
        /// each method all three, but in this stub no handler can be added to AttemptGrant.
        /// </summary>
        public delegate void orig_AttemptGrant(ref global::RoR2.PickupDef.GrantContext context);
    }

    public static class SurvivorCatalog
    {
        public delegate void orig_Init();
        public delegate void hook_Init(orig_Init orig);
        public static event hook_Init Init { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class TeleporterInteraction
    {
        public static class IdleState
        {
            public delegate void orig_OnInteractionBegin(global::RoR2.TeleporterInteraction.IdleState self, global::RoR2.Interactor activator);
            public delegate void hook_OnInteractionBegin(orig_OnInteractionBegin orig, global::RoR2.TeleporterInteraction.IdleState self, global::RoR2.Interactor activator);
            public static event hook_OnInteractionBegin OnInteractionBegin { add => HE.Add(value); remove => HE.Remove(value); }
        }
    }

    public static class VoidRaidGauntletExitController
    {
        public delegate void orig_OnBodyTeleport(global::RoR2.VoidRaidGauntletExitController self, global::RoR2.CharacterBody body);
        public delegate void hook_OnBodyTeleport(orig_OnBodyTeleport orig, global::RoR2.VoidRaidGauntletExitController self, global::RoR2.CharacterBody body);
        public static event hook_OnBodyTeleport OnBodyTeleport { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class MapZone
    {
        public delegate void orig_OnTriggerEnter(global::RoR2.MapZone self, Collider other);
        public delegate void hook_OnTriggerEnter(orig_OnTriggerEnter orig, global::RoR2.MapZone self, Collider other);
        public static event hook_OnTriggerEnter OnTriggerEnter { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class ZiplineVehicle
    {
        public delegate void orig_OnPassengerExit(global::RoR2.ZiplineVehicle self, GameObject passenger);
        public delegate void hook_OnPassengerExit(orig_OnPassengerExit orig, global::RoR2.ZiplineVehicle self, GameObject passenger);
        public static event hook_OnPassengerExit OnPassengerExit { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class ZiprailVehicle
    {
        public delegate void orig_OnPassengerExit(global::RoR2.ZiprailVehicle self, GameObject passenger);
        public delegate void hook_OnPassengerExit(orig_OnPassengerExit orig, global::RoR2.ZiprailVehicle self, GameObject passenger);
        public static event hook_OnPassengerExit OnPassengerExit { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class HoldoutZoneController
    {
        public delegate void orig_OnEnable(global::RoR2.HoldoutZoneController self);
        public delegate void hook_OnEnable(orig_OnEnable orig, global::RoR2.HoldoutZoneController self);
        public static event hook_OnEnable OnEnable { add => HE.Add(value); remove => HE.Remove(value); }
    }

    public static class PurchaseInteraction
    {
        public delegate void orig_OnInteractionBegin(global::RoR2.PurchaseInteraction self, global::RoR2.Interactor activator);
        public delegate void hook_OnInteractionBegin(orig_OnInteractionBegin orig, global::RoR2.PurchaseInteraction self, global::RoR2.Interactor activator);
        public static event hook_OnInteractionBegin OnInteractionBegin { add => HE.Add(value); remove => HE.Remove(value); }
    }
}

namespace On.RoR2.UI
{
    public static class SkillIcon
    {
        public delegate void orig_LateUpdate(global::RoR2.UI.SkillIcon self);
        public delegate void hook_LateUpdate(orig_LateUpdate orig, global::RoR2.UI.SkillIcon self);
        public static event hook_LateUpdate LateUpdate { add => HE.Add(value); remove => HE.Remove(value); }
    }
}

namespace On.RoR2.Skills
{
    public static class SkillDef
    {
        public delegate bool orig_HasRequiredStockAndDelay(global::RoR2.Skills.SkillDef self, global::RoR2.GenericSkill skillSlot);
        public delegate bool hook_HasRequiredStockAndDelay(orig_HasRequiredStockAndDelay orig, global::RoR2.Skills.SkillDef self, global::RoR2.GenericSkill skillSlot);
        public static event hook_HasRequiredStockAndDelay HasRequiredStockAndDelay { add => HE.Add(value); remove => HE.Remove(value); }
    }
}

namespace On.EntityStates.Missions.BrotherEncounter
{
    public static class PreEncounter
    {
        public delegate void orig_OnEnter(global::EntityStates.Missions.BrotherEncounter.PreEncounter self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Missions.BrotherEncounter.PreEncounter self);
        public static event hook_OnEnter OnEnter { add => HE.Add(value); remove => HE.Remove(value); }
    }
}

namespace On.EntityStates.Missions.ProvidenceBossEncounter
{
    public static class PreEncounter
    {
        public delegate void orig_OnEnter(global::EntityStates.Missions.ProvidenceBossEncounter.PreEncounter self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.Missions.ProvidenceBossEncounter.PreEncounter self);
        public static event hook_OnEnter OnEnter { add => HE.Add(value); remove => HE.Remove(value); }
    }
}

namespace On.EntityStates.MeridianEvent
{
    public static class MeridianEventStart
    {
        public delegate void orig_OnEnter(global::EntityStates.MeridianEvent.MeridianEventStart self);
        public delegate void hook_OnEnter(orig_OnEnter orig, global::EntityStates.MeridianEvent.MeridianEventStart self);
        public static event hook_OnEnter OnEnter { add => HE.Add(value); remove => HE.Remove(value); }
    }
}

namespace On.EntityStates.SolusWing2
{
    public static class Mission0ACutscene
    {
        public delegate void orig_OnCutsceneFinished(global::EntityStates.SolusWing2.Mission0ACutscene self, UnityEngine.Playables.PlayableDirector director);
        public delegate void hook_OnCutsceneFinished(orig_OnCutsceneFinished orig, global::EntityStates.SolusWing2.Mission0ACutscene self, UnityEngine.Playables.PlayableDirector director);
        public static event hook_OnCutsceneFinished OnCutsceneFinished { add => HE.Add(value); remove => HE.Remove(value); }
    }
}

namespace On.EntityStates.SolusHeart.PhasePreFightCutscene
{
    public static class MissionPreFightCutscene
    {
        public delegate void orig_OnCutsceneFinished(global::EntityStates.SolusHeart.PhasePreFightCutscene.MissionPreFightCutscene self, UnityEngine.Playables.PlayableDirector director);
        public delegate void hook_OnCutsceneFinished(orig_OnCutsceneFinished orig, global::EntityStates.SolusHeart.PhasePreFightCutscene.MissionPreFightCutscene self, UnityEngine.Playables.PlayableDirector director);
        public static event hook_OnCutsceneFinished OnCutsceneFinished { add => HE.Add(value); remove => HE.Remove(value); }
    }
}
