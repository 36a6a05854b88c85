/*
 * Base state for equipping a heavy weapon; subclasses set equipBuff and equipDuration before
 * calling OnEnter. On the server, for a player body, it sends a random equip voiceline and applies
 * the timed buff to the body. When copyPowerWeaponUsage is set, each dummy link gets the same
 * buff. The authority returns the machine to its main state after 0.1 seconds.
 */
using EntityStates;
using M4A1Mod.Survivors.M4A1.Networking;
using R2API.Networking;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace M4A1Mod.Survivors.M4A1.SkillStates.Equip
{
    using Utils = M4A1Mod.Survivors.M4A1.Utils.M4A1;

    internal class Base : BaseSkillState
    {
        public float equipDuration;
        public BuffDef equipBuff;

        /// <summary>
        /// The voiceline suffix is drawn from 0 up to but not including this count, giving 0, 1 or
        /// 2.
        /// </summary>
        private int voicelineCount = 3;

        public override void OnEnter()
        {
            base.OnEnter();
            
            // Bodies that fail isPlayer get no buff or voiceline, but FixedUpdate still ends the
            // state.
            if (!Utils.isPlayer(characterBody))
                return;

            if (NetworkServer.active)
            {
                PlayVoiceline();

                // Equip transformation
                characterBody.AddTimedBuff(equipBuff, equipDuration);

                // Dummy Link Gun Transformation
                if (Constants.DummyLink.Dummy.copyPowerWeaponUsage)
                {
                    var dummyLinks = Utils.GetAllDummyLinks(characterBody);
                    if (dummyLinks != null)
                    {
                        foreach (var dummyLink in dummyLinks)
                        {
                            dummyLink.GetBody().AddTimedBuff(equipBuff, equipDuration);
                        }
                    }
                }
            }
        }

        private void PlayVoiceline()
        {
            if (Constants.Misc.useVoicelines) 
                new PlaySoundNetworkRequest(characterBody.netId, $"m4a1_quote_equip_particle_cannon_{Random.RandomRangeInt(0, voicelineCount)}").Send(NetworkDestination.Clients);
        }

        public override void FixedUpdate()
        {
            base.FixedUpdate();

            // The state lasts only 0.1 seconds; the buff carries the equip effect after it ends.
            if (base.fixedAge >= 0.1f && base.isAuthority)
            {
                outer.SetNextStateToMain();
            }
        }
    }
}
