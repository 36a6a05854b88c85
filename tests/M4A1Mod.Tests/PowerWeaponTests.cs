/*
 * Tests for the utility equips, which put a power weapon in the primary slot while a buff lasts.
 * OutOfPodWith chooses the utility variant: 0 is the particle cannon and 1 is the minigun. Press
 * holds any control for 0.1 s through a setter. BuffTime reads how long a timed buff has left. The
 * checks read the damage, bullets, blasts and sounds the engine records.
 */
using System.Linq;
using M4A1Mod.Survivors.M4A1;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace M4A1Mod.Tests
{
    public class PowerWeaponTests
    {
        static CharacterBody OutOfPodWith(int utilityVariant) => GameFixture.StartRunOutOfPod(SkillSlot.Utility, utilityVariant);

        /// <summary>
        /// Taking a setter lets one helper press any control field.
        /// </summary>
        static void Press(System.Action<bool> button)
        {
            button(true);
            Game.Step(0.1f);
            button(false);
        }

        /// <summary>
        /// Single throws if the buff is missing or present more than once.
        /// </summary>
        static float BuffTime(CharacterBody body, BuffDef buff) => body.timedBuffs.Single(t => t.buffIndex == buff.buffIndex).timer;

        [Fact]
        public void ParticleCannonPiercesBlastsAndReturnsTheRifleAfterTheBuff()
        {
            var m4a1 = OutOfPodWith(0);
            Press(b => Game.controls.utility = b);
            // After the 0.1 s press, 7.8 to 8 s are left on the buff.
            Assert.InRange(BuffTime(m4a1, Buffs.particleCannonBuff), 7.8f, 8f);
            Assert.Same(SkillDefs.particleCannon, m4a1.skillLocator.primary.skillDef);
            Assert.True(GameFixture.Playing("m4a1_equip_particle_cannon"));

            // The enemies stand in a line ahead, so a forward shot that reaches both shows it
            // passes through the first.
            var first = Game.SpawnEnemy(new Vector3(0f, 0f, 10f));
            var second = Game.SpawnEnemy(new Vector3(0f, 0f, 20f));
            Game.controls.aimDirection = Vector3.forward;
            Press(b => Game.controls.primary = b);
            foreach (var enemy in new[] { first, second })
            {
                var hits = enemy.healthComponent.damageTaken;
                // Each enemy takes 100, then 50, with crits halved back. The second hit carries
                // Shock5s.
                Assert.Equal(new[] { 100f, 50f }, hits.Select(h => (float)System.Math.Round(h.damage / (h.crit ? 2f : 1f), 3)));
                Assert.Equal(DamageType.Shock5s, hits[1].damageType.damageType);
            }
            Assert.All(BlastAttack.fired, b => Assert.Equal(8f, b.radius));

            // A shot at the ground blasts once where it lands.
            Game.Step(2f);
            // Two seconds later a downward shot from 40 up must add exactly one blast.
            int blasts = BlastAttack.fired.Count;
            m4a1.transform.position = new Vector3(0f, 40f, 0f);
            Game.controls.aimDirection = new Vector3(0f, -1f, 1f).normalized;
            Press(b => Game.controls.primary = b);
            Assert.Equal(blasts + 1, BlastAttack.fired.Count);

            Game.Step(8f);
            Assert.False(m4a1.HasBuff(Buffs.particleCannonBuff));
            // The buff has ended, but the cannon stays until the next primary press, which brings
            // the rifle back.
            Assert.Same(SkillDefs.particleCannon, m4a1.skillLocator.primary.skillDef);
            Press(b => Game.controls.primary = b);
            Assert.Same(SkillDefs.assaultRifle, m4a1.skillLocator.primary.skillDef);
        }

        [Fact]
        public void ParticleCannonPushesHerBackMoreInTheAir()
        {
            var m4a1 = OutOfPodWith(0);
            Press(b => Game.controls.utility = b);
            Game.controls.aimDirection = Vector3.forward;
            // Pushback is how far she moves back along z over the shot and the 0.4 s after it.
            float PushBack()
            {
                float start = m4a1.transform.position.z;
                Press(b => Game.controls.primary = b);
                Game.Step(0.4f);
                return start - m4a1.transform.position.z;
            }
            float grounded = PushBack();
            Game.Step(2f);
            m4a1.transform.position = new Vector3(0f, 40f, 0f);
            float airborne = PushBack();
            // Airborne pushback must exceed five times the grounded one.
            Assert.True(grounded > 0.05f && airborne > 5f * grounded, $"grounded {grounded}, airborne {airborne}");
        }

        [Fact]
        public void MinigunWindsUpFiresVolleysAndBurstsWhenTheBuffEnds()
        {
            var m4a1 = OutOfPodWith(1);
            float sprintSpeed = m4a1.sprintSpeed;
            Press(b => Game.controls.utility = b);
            Assert.InRange(BuffTime(m4a1, Buffs.minigunBuff), 12.6f, 12.8f);
            Assert.Same(SkillDefs.minigun, m4a1.skillLocator.primary.skillDef);
            // Equipping lowers sprint speed by 0.3 of move speed.
            Assert.Equal(sprintSpeed - 0.3f * m4a1.moveSpeed, m4a1.sprintSpeed, 3);

            Game.SpawnEnemy(new Vector3(0f, 0f, 5f));
            Game.controls.aimDirection = Vector3.forward;
            Game.controls.primary = true;
            // Nothing fires in the first 0.75 s of holding. Then 9 to 11 volleys come in 1.05 s,
            // each of 4 bullets of 8 damage with 0 to 5 spread.
            Game.Step(0.75f);
            Assert.Empty(BulletAttack.fired);
            Game.Step(1.05f);
            Assert.InRange(BulletAttack.fired.Count, 9, 11);
            Assert.All(BulletAttack.fired, b => Assert.True(b.bulletCount == 4 && b.damage == 8f && b.minSpread == 0f && b.maxSpread == 5f));

            Game.controls.primary = false;
            Game.controls.sprint = true;
            Game.Step(0.5f);
            int revved = BulletAttack.fired.Count;
            Game.controls.primary = true;
            Game.Step(0.05f);
            Assert.True(BulletAttack.fired.Count > revved, "sprint alone keeps it revved, so firing resumes at once");
            Game.controls.primary = Game.controls.sprint = false;
            Game.Step(0.2f);
            // With fire and sprint both released for 0.2 s it winds down, so pressing again fires
            // nothing for 0.5 s.
            int woundDown = BulletAttack.fired.Count;
            Game.controls.primary = true;
            Game.Step(0.5f);
            Assert.Equal(woundDown, BulletAttack.fired.Count);

            // When the buff ends the rifle returns without a press, unlike the cannon, and the
            // burst sound plays.
            Game.Step(10.5f);
            Assert.False(m4a1.HasBuff(Buffs.minigunBuff));
            Assert.Same(SkillDefs.assaultRifle, m4a1.skillLocator.primary.skillDef);
            Assert.Contains(AkSoundEngine.posted, p => p.eventName == "m4a1_minigun_burst");
        }

        [Fact]
        public void EquipsCannotBeUsedWithRespawnSickness()
        {
            foreach (int variant in new[] { 0, 1 })
            {
                var m4a1 = OutOfPodWith(variant);
                // Under respawn sickness the press must grant no buff and leave the utility stock
                // unspent.
                m4a1.AddTimedBuff(Buffs.respawnSicknessDebuff, 20f);
                Press(b => Game.controls.utility = b);
                Assert.False(m4a1.HasBuff(Buffs.particleCannonBuff) || m4a1.HasBuff(Buffs.minigunBuff));
                Assert.Equal(1, m4a1.skillLocator.utility.stock);
            }
        }
    }
}
