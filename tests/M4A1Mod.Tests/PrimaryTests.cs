/*
 * Drives a simulated run with the StandIn harness to check the M4A1's two primaries: the default
 * rifle and the shotgun picked as variant 1 of the primary slot. A shared helper spawns an enemy
 * in front of the body and points the aim at its core, and the tests read back the bullets fired,
 * the damage each hit dealt, the skill stock and the HUD icon. Each test starts a new run through
 * GameFixture and drives firing only by holding or releasing `Game.controls.primary` between timed
 * steps.
 */
using System.Linq;
using M4A1Mod.Survivors.M4A1;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace M4A1Mod.Tests
{
    public class PrimaryTests
    {
        /// <summary>
        /// Places the enemy `distance` units along world forward from the body and sets the aim
        /// from the input bank's aim origin to the enemy's core. The shot therefore hits even when
        /// the core is not at the same height as that origin.
        /// </summary>
        static CharacterBody AimAtEnemy(CharacterBody m4a1, float distance)
        {
            var enemy = Game.SpawnEnemy(m4a1.transform.position + Vector3.forward * distance);
            Game.controls.aimDirection = (enemy.corePosition - m4a1.inputBank.aimOrigin).normalized;
            return enemy;
        }

        [Fact]
        public void AssaultRifleFiresAMagazineThenReloads()
        {
            var m4a1 = GameFixture.StartRunOutOfPod();
            var enemy = AimAtEnemy(m4a1, 20f);
            Game.controls.primary = true;
            Game.Step(1f);
            // Holding fire for one second should give about ten shots; the 9 to 11 range absorbs
            // step timing. Each hit is checked at 8 damage, or 16 on a crit, with a 3-digit
            // tolerance.
            Assert.InRange(BulletAttack.fired.Count, 9, 11);
            Assert.All(enemy.healthComponent.damageTaken, d => Assert.Equal(8f * (d.crit ? 2f : 1f), d.damage, 3));
            Assert.Equal(DamageSource.Primary, enemy.healthComponent.damageTaken[0].damageType.damageSource);

            // At 3.5 s in all, 30 bullets have been fired and the stock is 0, so one magazine
            // holds 30. The primary icon has switched to the reload sprite, tracers were spawned
            // and the shoot sound plays.
            Game.Step(2.5f);
            Assert.Equal(30, BulletAttack.fired.Count);
            Assert.Equal(0, m4a1.skillLocator.primary.stock);
            Assert.Same(Assets.assetBundle.LoadAsset<Sprite>("assaultRifleReload"), Game.hud[SkillSlot.Primary].iconImage.sprite);
            Assert.Contains(EffectManager.spawned, e => e.prefab == Assets.assaultRifleBulletTracerEffect);
            Assert.True(GameFixture.Playing("m4a1_shoot"));

            // The trigger is still held, yet no shot comes 2.2 s later while the reload runs.
            // Within another 0.6 s firing starts again, so the reload ends within that window.
            Game.Step(2.2f);
            Assert.Equal(30, BulletAttack.fired.Count);
            Game.Step(0.6f);
            Assert.True(BulletAttack.fired.Count > 30);
        }

        [Fact]
        public void CopiesDealTheDummyPercentageTaggedSpecial()
        {
            var m4a1 = GameFixture.StartRunOutOfPod();
            GameFixture.PressSpecial();
            var enemy = Game.SpawnEnemy(m4a1.transform.position + Vector3.forward * 12f, 100000f);
            Game.Step(4f);
            // Only hits from an attacker other than her body with the Generic damage type count as
            // copy shots. They are checked at 4 damage, half the rifle's 8, and tagged with both
            // the Primary and Special sources.
            var fromCopy = enemy.healthComponent.damageTaken.Where(d => d.attacker != m4a1.gameObject && d.damageType.damageType == DamageType.Generic).ToList();
            Assert.NotEmpty(fromCopy);
            Assert.All(fromCopy, d => Assert.Equal(4f * (d.crit ? 2f : 1f), d.damage, 3));
            Assert.All(fromCopy, d => Assert.Equal(DamageSource.Primary | DamageSource.Special, d.damageType.damageSource));
        }

        [Fact]
        public void ShotgunFiresNinePelletsWithFalloffAndReloadsShellsAfterThePenalty()
        {
            var m4a1 = GameFixture.StartRunOutOfPod(SkillSlot.Primary, 1);
            var shotgun = m4a1.skillLocator.primary;
            Assert.Same(SkillDefs.shotgun, shotgun.skillDef);
            var near = AimAtEnemy(m4a1, 4f);
            Game.controls.primary = true;
            Game.Step(1f / 60f);
            Game.controls.primary = false;
            // A single 1/60 s tap fires two BulletAttacks: one exact bullet with 0 spread and
            // eight pellets at 3 spread. At 4 units all nine hit for the full 6 each, and one
            // shell is spent (stock 5).
            Assert.Equal(new uint[] { 1, 8 }, BulletAttack.fired.Select(b => b.bulletCount));
            Assert.Equal(new[] { 0f, 3f }, BulletAttack.fired.Select(b => b.maxSpread));
            Assert.Equal(9, near.healthComponent.damageTaken.Count);
            Assert.All(near.healthComponent.damageTaken, d => Assert.Equal(6f * (d.crit ? 2f : 1f), d.damage, 3));
            Assert.Equal(5, shotgun.stock);

            // No shell comes back 0.85 s after the shot, but one has returned by 1.1 s. The refill
            // therefore starts between those two times.
            Game.Step(0.85f);
            Assert.Equal(5, shotgun.stock);
            Game.Step(0.25f);
            Assert.Equal(6, shotgun.stock);

            Object.DestroyImmediate(near.gameObject);
            // The near target is removed so that only the target at 30 units is hit. At that range
            // every pellet deals less than the near value, which shows falloff.
            var far = AimAtEnemy(m4a1, 30f);
            Game.controls.primary = true;
            Game.Step(1f / 60f);
            Game.controls.primary = false;
            Assert.NotEmpty(far.healthComponent.damageTaken);
            Assert.All(far.healthComponent.damageTaken, d => Assert.True(d.damage < 6f * (d.crit ? 2f : 1f)));
        }
    }
}
