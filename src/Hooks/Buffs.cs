/*
 * Adds the mod's buff behaviour in two parts, both set up by Buffs.Init. Effects adds stat changes
 * for the smoke grenade buff and debuff and for the minigun buff through RecalculateStatsAPI. When
 * the intro-state buff loses its final stack, Effects may send the begin voiceline to clients, and
 * it always sets dummy-link stocks to the start-of-run count. Particles clones an effect prefab
 * under a body part when a listed buff gains its first stack. When the final stack goes, it moves
 * the clone into a retirement-home child, stops its emission and destroys it five seconds later,
 * so existing particles can fade.
 */
using RoR2;
using UnityEngine.Networking;
using UObject = UnityEngine.Object;

using M4A1Mod.Survivors.M4A1.Networking;
using R2API.Networking;
using R2API.Networking.Interfaces;
using UnityEngine;
using System.Collections.Generic;

namespace M4A1Mod.Survivors.M4A1.Hooks
{
    internal class Buffs
    {
        public static void Init()
        {
            Buffs.Effects.Init();
            Buffs.Particles.Init();
        }

        internal class Effects
        {
            public static void Init()
            {
                // Each check below adds on its own, so a body holding both the smoke buff and the
                // smoke debuff gets both sets of modifiers.
                R2API.RecalculateStatsAPI.GetStatCoefficients += Buff_BuffEffects;

                On.RoR2.CharacterBody.OnBuffFinalStackLost += CharacterBody_OnBuffFinalStackLost;
            }

            private static void CharacterBody_OnBuffFinalStackLost(On.RoR2.CharacterBody.orig_OnBuffFinalStackLost orig, CharacterBody self, BuffDef buffDef)
            {
                // orig runs before the intro check, so the buff is fully gone when the voiceline
                // and stocks are applied.
                orig(self, buffDef);

                if (buffDef.buffIndex == Survivors.M4A1.Buffs.introStateBuff.buffIndex)
                {
                    if (Constants.Misc.useVoicelines)
                        new PlaySoundNetworkRequest(self.netId, "m4a1_quote_begin").Send(NetworkDestination.Clients);
					
					// Stocks are set whether or not voicelines are enabled.
					Utils.M4A1.SetDummyLinkStocks(self, Constants.DummyLink.Skill.startOfRunStocks);
                }
            }

            private static void Buff_BuffEffects(CharacterBody sender, R2API.RecalculateStatsAPI.StatHookEventArgs args)
            {
                if (sender.HasBuff(Survivors.M4A1.Buffs.smokeGrenadeBuff))
                {
                    args.armorAdd += Constants.Grenades.Smoke.armor;
                    args.moveSpeedMultAdd += Constants.Grenades.Smoke.movespeedMultiplier;
                }

                if (sender.HasBuff(Survivors.M4A1.Buffs.smokeGrenadeDebuff))
                {
                    args.armorAdd += Constants.Grenades.Smoke.armorDebuff;
                    args.moveSpeedMultAdd += Constants.Grenades.Smoke.movespeedMultiplierDebuff;
                }
                if (sender.HasBuff(Survivors.M4A1.Buffs.minigunBuff))
                {
                    // The minigun buff lowers sprint speed by subtracting from the additive sprint
                    // term.
                    args.sprintSpeedAdd -= Constants.Minigun.sprintSpeedDecrease;
                }
            }
        }
        internal class Particles
        {
            /// <summary>
            /// Name of the holder object that dying clones are moved under, created next to the
            /// clone under the same parent.
            /// </summary>
            private const string particleRetirementHomeName = "M4A1ParticleRetirementHome";
            /// <summary>
            /// The buff index is wrapped in a function, so it is read when a hook fires rather than
            /// when this list is built; the asset fields, by contrast, are read when the list is
            /// built.
            /// </summary>
            private readonly static List<BuffParticleDef> particles = new List<BuffParticleDef> {
                new BuffParticleDef(
                    () => Survivors.M4A1.Buffs.smokeGrenadeBuff.buffIndex,
                    Assets.smokeBuffEffect,
                    "M4A1SmokeBuffEffect",
                    "Gas",
                    self => self.modelLocator.modelTransform.gameObject
                ),
                new BuffParticleDef(
                    () => Survivors.M4A1.Buffs.respawnSicknessDebuff.buffIndex,
                    Assets.respawnSicknessDebuffEffect,
                    "M4A1RespawnSicknessDebuffEffect",
                    "DebuffArrows",
                    self => self.modelLocator.modelTransform.GetComponent<ChildLocator>().FindChild("MainHurtbox").gameObject
                )
            };

            /// <summary>
            /// name is both the clone's name and the key used to find it again on removal, and
            /// particleSystemName names a child of the clone that holds the ParticleSystem.
            /// </summary>
            private struct BuffParticleDef
            {
                public System.Func<BuffIndex> index;
                public GameObject asset;
                public string name;
                public string particleSystemName;
                public System.Func<CharacterBody, GameObject> parent;

                public BuffParticleDef(
                    System.Func<BuffIndex> index,
                    GameObject asset,
                    string name,
                    string particleSystemName,
                    System.Func<CharacterBody, GameObject> parent
                )
                {
                    this.index = index;
                    this.asset = asset;
                    this.name = name;
                    this.particleSystemName = particleSystemName;
                    this.parent = parent;
                }
            }

            public static void Init()
            {
                // Each entry subscribes its own pair of gain and loss hooks, so every listed buff
                // adds two more delegates to the game's buff events.
                foreach (BuffParticleDef particle in particles) 
                {
                    On.RoR2.CharacterBody.OnBuffFirstStackGained += BuffToGainedParticle(
                        particle.index, 
                        particle.asset, 
                        particle.name, 
                        particle.parent
                    );
                    On.RoR2.CharacterBody.OnBuffFinalStackLost += BuffToLostParticle(
                        particle.index, 
                        particle.name, 
                        particle.particleSystemName,
                        particle.parent
                    );
                }        
            }

            /// <summary>
            /// The returned hook clones the asset under the body part chosen by parent, names it so
            /// the loss hook can find it, places it at that part's local origin, and always calls
            /// orig afterwards.
            /// </summary>
            private static On.RoR2.CharacterBody.hook_OnBuffFirstStackGained BuffToGainedParticle(
                System.Func<BuffIndex> index,
                GameObject asset,
                string name,
                System.Func<CharacterBody, GameObject> parent
            ) => (orig, self, buffDef) =>
            {
                if (buffDef.buffIndex == index())
                {
                    GameObject particleEffect = R2API.PrefabAPI.InstantiateClone(asset, name);
                    particleEffect.transform.SetParent(parent(self).transform);
                    particleEffect.transform.localPosition = Vector3.zero;
                }

                orig(self, buffDef);
            };

            private static On.RoR2.CharacterBody.hook_OnBuffFinalStackLost BuffToLostParticle(
                System.Func<BuffIndex> index,
                string particleName,
                string particleSystemName,
                System.Func<CharacterBody, GameObject> parent
            ) => (orig, self, buffDef) =>
            {
                if (index() == buffDef.buffIndex)
                {
                    // The clone is looked up by name among the direct children of the object it was
                    // put under. If none is found, removal falls through to orig.
                    Transform particleTransform = parent(self)?.transform.Find(particleName);
                    if (particleTransform == null)
                    {
                        orig(self, buffDef);
                        return;
                    }
                    Transform particleParent = particleTransform.GetParent();
                    // The retirement home is created once per parent and reused by later removals.
                    Transform retirementHome = particleParent.Find(particleRetirementHomeName);
                    if (!retirementHome)
                    {
                        retirementHome = new GameObject(particleRetirementHomeName).transform;
                        retirementHome.SetParent(particleParent.transform);
                        retirementHome.transform.localPosition = Vector3.zero;
                    }
                    // Once moved, the clone is no longer a direct child of the parent, so a later
                    // loss of the same buff finds only a newer clone.
                    particleTransform.transform.SetParent(retirementHome);

                    var particleSystem = particleTransform.Find(particleSystemName).GetComponent<ParticleSystem>();
                    // StopEmitting halts new particles on the system and its children while live
                    // ones finish during the five seconds before the clone is destroyed.
                    particleSystem.Stop(true, ParticleSystemStopBehavior.StopEmitting);

                    UnityEngine.Object.Destroy(particleTransform.gameObject, 5.0f);
                }

                orig(self, buffDef);
            };
        }
    }
}
