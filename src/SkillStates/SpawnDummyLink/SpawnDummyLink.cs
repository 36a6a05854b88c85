/*
 * Skill states that spawn a helper through a turret-construct request for the dummy-link master.
 * It is placed 2 units from the aim origin in a random horizontal direction and faces back toward
 * the caster. ModifyDummyLink is handed to the body's spawn-modify component before the request,
 * and AfterSpawningDummy runs right after it. Default applies a timed cooldown buff, and Scepter
 * attaches an elite-adder component.
 */
using R2API.Networking.Interfaces;
using RoR2;
using M4A1Mod.Survivors.M4A1.Networking;
using M4A1Mod.Survivors.M4A1.Utils;
using UnityEngine;
using UnityEngine.Networking;
using EntityStates;
using M4A1Mod.Survivors.M4A1.Components;
using M4A1Mod.Survivors.M4A1.Constants;
using Object = UnityEngine.Object;

namespace M4A1Mod.Survivors.M4A1.SkillStates.SpawnDummyLink
{
    class Base : BaseSkillState
    {
        public float baseDuration = 2f;
        public float duration;

        public override void OnEnter()
        {
            base.OnEnter();

            // Non-player bodies return before duration is set, so it stays 0 and the authority
            // leaves on its first FixedUpdate.
            if (!Utils.M4A1.isPlayer(characterBody))
                return;

            duration = baseDuration / attackSpeedStat;

            if (NetworkServer.active)
            {
                Ray aimRay = base.GetAimRay();
                Vector3 forward = aimRay.direction;
                forward.y = 0;
                forward.Normalize();
                // The flattened aim is spun by a random yaw from 0 to 360 degrees, so the spot
                // ignores where the caster looks.
                forward = Quaternion.Euler(0, Random.value * 360f, 0) * forward;

                Ray newRay = new Ray(aimRay.GetPoint(0), forward);

                Quaternion quaternion = Util.QuaternionSafeLookRotation(-forward);
                Vector3 point = newRay.GetPoint(2f);

                M4A1DummyLinkSpawnModify component = characterBody?.GetComponent<M4A1DummyLinkSpawnModify>();

                if (component)
                {
                    // Stored before the spawn request so the component can apply it to the new
                    // master.
                    component.modifyDummyLinkFunction = ModifyDummyLink;
                }
                characterBody.SendConstructTurret(characterBody, point, quaternion, MasterCatalog.FindMasterIndex(AI.dummyLinkMaster));
                EffectManager.SimpleMuzzleFlash(EntityStates.Captain.Weapon.CallAirstrikeBase.muzzleFlashEffect, gameObject, "RifleMuzzle", false);
                AfterSpawningDummy();
            }
        }

        public override void OnExit()
        {
            base.OnExit();
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();
            if (base.fixedAge >= duration && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }

        public override InterruptPriority GetMinimumInterruptPriority()
        {
            return InterruptPriority.Skill;
        }

        public virtual void ModifyDummyLink(CharacterMaster deployable)
        {

        }

        public virtual void AfterSpawningDummy()
        {

        }
    }


    class Default : Base
    {
        public override void AfterSpawningDummy()
        {
            // The forced cooldown scales with the slot's cooldown scale, e.g. 10 × 0.5 = 5 s; no
            // buff is added when it is zero or negative.
            float cooldownDuration = Constants.DummyLink.Skill.forcedCooldown * activatorSkillSlot.cooldownScale;
            if (cooldownDuration > 0)
            {
                characterBody.AddTimedBuff(Buffs.dummyLinkSpawnCooldown, cooldownDuration);
            }
        }
    }

    class Scepter : Base
    {
        public override void ModifyDummyLink(CharacterMaster characterMaster)
        {
            characterMaster?.gameObject.AddComponent<M4A1EliteAdder>();
        }
    }
}
