/*
 * Checks how buffs from the M4A1 kit show on the HUD and the model. The first test compares icon
 * sprite, color and countdown text while the copy-spawn cooldown and then respawn sickness are
 * active. The second checks that buff particle objects are attached to the model and are removed
 * once their buffs end.
 */
using M4A1Mod.Survivors.M4A1;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace M4A1Mod.Tests
{
    public class SicknessTests
    {
        [Fact]
        public void SicknessGreysTheLockedIconsWithSecondsLeftAndSpawnCooldownTintsRed()
        {
            var m4a1 = GameFixture.StartRunOutOfPod();
            Game.Step(90f);
            Game.controls.special = true;
            Game.Step(0.1f);
            Game.controls.special = false;
            var special = Game.hud[SkillSlot.Special];
            Assert.True(m4a1.HasBuff(Buffs.dummyLinkSpawnCooldown));
            // Right after the special, the spawn-cooldown buff tints the icon (red channel 110),
            // and the text shows 1.9 after the 0.1 s step.
            Assert.Equal(110f, special.iconImage.color.r);
            Assert.Equal("1.9", special.cooldownText.text);

            Game.Step(2f);
            GameFixture.Kill(m4a1);
            // The revive comes about 2 s after the kill, so 2.6 s of the roughly 20 s sickness
            // have passed. That leaves 17.4 s, shown as "17".
            Game.Step(4.6f);
            Assert.True(Game.localBody != m4a1 && Game.localBody.HasBuff(Buffs.respawnSicknessDebuff));
            var sickSprite = Assets.assetBundle.LoadAsset<Sprite>("respawnSickness");
            foreach (var icon in new[] { Game.hud[SkillSlot.Utility], special })
            {
                Assert.Same(sickSprite, icon.iconImage.sprite);
                Assert.Equal(Color.gray.r, icon.iconImage.color.r);
                // The utility and special icons are locked: sickness sprite, gray tint, countdown
                // text and hidden stock text. The primary keeps its own sprite.
                Assert.Equal("17", icon.cooldownText.text);
                Assert.False(icon.stockText.gameObject.activeSelf);
            }
            Assert.NotSame(sickSprite, Game.hud[SkillSlot.Primary].iconImage.sprite);
        }

        [Fact]
        public void BuffParticlesComeOnTheModelAndGoWhenTheBuffEnds()
        {
            var m4a1 = GameFixture.StartRunOutOfPod();
            var model = m4a1.modelLocator.modelTransform;
            m4a1.AddTimedBuff(Buffs.smokeGrenadeBuff, 1f);
            m4a1.AddTimedBuff(Buffs.respawnSicknessDebuff, 1f);
            var smoke = model.Find("M4A1SmokeBuffEffect");
            var sickness = model.GetComponent<ChildLocator>().FindChild("MainHurtbox").Find("M4A1RespawnSicknessDebuffEffect");
            Assert.NotNull(smoke);
            Assert.NotNull(sickness);
            Game.Step(1.2f);
            // After 1.2 s both 1 s buffs have ended, and their particle systems stop emitting
            // instead of vanishing at once.
            Assert.False(smoke.Find("Gas").GetComponent<ParticleSystem>().isEmitting);
            Assert.False(sickness.Find("DebuffArrows").GetComponent<ParticleSystem>().isEmitting);
            Game.Step(5f);
            // After five more seconds, Unity's overloaded `==` reports the destroyed effect
            // transforms as null.
            Assert.True(smoke == null && sickness == null);
        }
    }
}
