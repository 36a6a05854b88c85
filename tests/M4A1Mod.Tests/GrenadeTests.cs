/*
 * Tests for the four grenade secondaries and for copies throwing them. Throw swaps the secondary's
 * skill and aims at a point. It then holds and releases the key, checking that the cooldown waits
 * while the key is held and starts on release. It returns the single blast that fired. Hit and Has
 * turn each recorded DamageInfo into plain numbers and flags for the checks. The copy test changes
 * config entries through GameFixture.Setting and puts the defaults back in finally.
 */
using System;
using System.Linq;
using M4A1Mod.Survivors.M4A1;
using RoR2;
using RoR2.Projectile;
using RoR2.Skills;
using StandIn;
using UnityEngine;
using Xunit;

namespace M4A1Mod.Tests
{
    public class GrenadeTests
    {
        /// <summary>
        /// A crit is counted as double here, so halving it restores the base number. Rounding to 3
        /// places absorbs float noise: a 40 crit gives 20.
        /// </summary>
        static float Hit(DamageInfo d) => (float)Math.Round(d.damage / (d.crit ? 2f : 1f), 3);
        /// <summary>
        /// This is true only if every bit of the given type is set.
        /// </summary>
        static bool Has(DamageInfo d, DamageType type) => (d.damageType.damageType & type) == type;

        /// <summary>Aims at the point, holds the key (the cooldown waits), releases; the grenade lands
        /// there and goes off within the second after the throw, while its cooldown runs.</summary>
        static BlastAttack Throw(CharacterBody body, SkillDef grenade, Vector3 point, out float cooldown)
        {
            var secondary = body.skillLocator.secondary;
            secondary.SetBaseSkill(grenade);
            // Clearing first lets Assert.Single below see only this throw's blast.
            BlastAttack.fired.Clear();
            // This aims from her aim origin toward the point, so the grenade is thrown at that
            // point.
            Game.controls.aimDirection = point - body.inputBank.aimOrigin;
            Game.controls.secondary = true;
            Game.Step(0.1f);
            cooldown = secondary.cooldownRemaining;
            Game.Step(0.4f);
            // While the key is held the stock is already spent, but the cooldown stays at the
            // value read at 0.1 s.
            Assert.Equal(0, secondary.stock);
            Assert.Equal(cooldown, secondary.cooldownRemaining);
            Game.controls.secondary = false;
            Game.Step(1f);
            // After release and one second of stepping, the cooldown has dropped by about one
            // second. The 0.9 to 1.01 window allows for step size.
            Assert.InRange(secondary.cooldownRemaining, cooldown - 1.01f, cooldown - 0.9f);
            var blast = Assert.Single(BlastAttack.fired);
            Assert.InRange((blast.position - point).magnitude, 0f, 0.2f);
            return blast;
        }

        [Fact]
        public void EachGrenadeLandsWhereAimedAndHitsTheEnemyThere()
        {
            var body = GameFixture.StartRunOutOfPod();
            Vector3 at = body.transform.position;

            var enemy = Game.SpawnEnemy(at + new Vector3(2f, 0f, 20f));
            // The enemy stands 2 units to the side of the aimed point, well inside the 12 radius.
            Assert.Equal(12f, Throw(body, SkillDefs.stunGrenade, at + new Vector3(0f, 0f, 20f), out float cooldown).radius);
            Assert.Equal(5f, cooldown);
            var stun = Assert.Single(enemy.healthComponent.damageTaken);
            Assert.True(Hit(stun) == 20f && Has(stun, DamageType.Stun1s));
            Assert.Contains(EffectManager.spawned, e => e.prefab == Assets.stunGrenadeExplosionEffect && e.data.scale == 12f);

            enemy = Game.SpawnEnemy(at + new Vector3(20f, 0f, 2f));
            Assert.Equal(12f, Throw(body, SkillDefs.explosiveGrenade, at + new Vector3(20f, 0f, 0f), out _).radius);
            Assert.Equal(80f, Hit(Assert.Single(enemy.healthComponent.damageTaken)));

            var burning = Game.SpawnEnemy(at + new Vector3(-20f, 0f, 2f)).healthComponent;
            Throw(body, SkillDefs.incendiaryGrenade, at + new Vector3(-20f, 0f, 0f), out _);
            // Within the helper's steps the burning enemy takes the 10 contact hit and one 30 burn
            // tick, and both carry ignite.
            Assert.Equal(new[] { 10f, 30f }, burning.damageTaken.Select(Hit));
            Assert.All(burning.damageTaken, d => Assert.True(Has(d, DamageType.IgniteOnHit)));

            // The enemy stands 2 units past the point so that the smoke covers it.
            enemy = Game.SpawnEnemy(at + new Vector3(0f, 0f, -6f));
            float armor = body.armor, speed = body.moveSpeed, enemySpeed = enemy.moveSpeed;
            Throw(body, SkillDefs.smokeGrenade, at + new Vector3(0f, 0f, -4f), out _);
            var slow = Assert.Single(enemy.healthComponent.damageTaken);
            Assert.True(Hit(slow) == 10f && Has(slow, DamageType.SlowOnHit));
            // While in the smoke she gets +150 armor and 2.5x speed, and the enemy gets -30 armor
            // and 0.6x speed.
            Assert.Equal(new[] { armor + 150f, speed * 2.5f, -30f, enemySpeed * 0.6f }, new[] { body.armor, body.moveSpeed, enemy.armor, enemy.moveSpeed });
            // This steps until no BuffWard is left, for at most 400 fixed steps. The buffs outlive
            // the ward.
            for (int i = 0; i < 400 && UnityEngine.Object.FindObjectsOfType<BuffWard>().Length > 0; i++) Game.Step(Time.fixedDeltaTime);
            Game.Step(2.9f);
            Assert.True(body.HasBuff(Buffs.smokeGrenadeBuff) && enemy.HasBuff(Buffs.smokeGrenadeDebuff));
            Game.Step(0.2f);
            // The buffs are still on 2.9 s after the ward is gone and off by 3.1 s.
            Assert.False(body.HasBuff(Buffs.smokeGrenadeBuff) || enemy.HasBuff(Buffs.smokeGrenadeDebuff));
            Assert.Equal(new[] { armor, 0f }, new[] { body.armor, enemy.armor });

            // The enemy burned earlier kept ticking through the smoke part: the 10 contact hit,
            // then ten ticks of 30 in all.
            Assert.Equal(new[] { 10f }.Concat(Enumerable.Repeat(30f, 10)), burning.damageTaken.Select(Hit));
        }

        [Fact]
        public void CopiesThrowTheSameGrenadeAtTheirNearestEnemyAfterTheStagger()
        {
            var stocks = GameFixture.Setting<float>("Skills - Dummy Link", "Stocks at start of run");
            var min = GameFixture.Setting<float>("Skills - Grenades", "Min grenade throw stagger delay");
            var max = GameFixture.Setting<float>("Skills - Grenades", "Max grenade throw stagger delay");
            // With this at 1 the special can be pressed right after the pod. The finally block
            // puts back 0.5.
            stocks.Value = 1f;
            // Setting min and max to the same value fixes the copy's stagger at exactly 0.5 s.
            min.Value = max.Value = 0.5f;
            try
            {
                var body = GameFixture.StartRunOutOfPod();
                Game.controls.special = true;
                Game.Step(0.1f);
                Game.controls.special = false;
                Game.Step(0.1f);
                // The copy is the master owned by hers.
                var copy = CharacterMaster.readOnlyInstancesList.Single(m => m.minionOwnership.ownerMaster == body.master).GetBody();
                // One enemy 15 ahead and one 40 behind, so the copy has to pick the nearer one.
                var near = Game.SpawnEnemy(body.transform.position + new Vector3(0f, 0f, 15f));
                Game.SpawnEnemy(body.transform.position + new Vector3(0f, 0f, -40f));
                var fired = ProjectileManager.instance.fired;

                int Thrown(CharacterBody by) => fired.Count(f => f.owner == by.gameObject);
                // She aims sideways along x, away from both enemies. A copy blast near the near
                // enemy therefore shows that the copy aimed on its own.
                void Hold() { Game.controls.aimDirection = new Vector3(15f, -1f, 0f); Game.controls.secondary = true; Game.Step(0.2f); Game.controls.secondary = false; }
                Hold();
                // This waits up to 10 fixed steps for her projectile to appear.
                for (int i = 0; i < 10 && Thrown(body) == 0; i++) Game.Step(Time.fixedDeltaTime);
                Assert.Equal(1, Thrown(body));
                // At 0.45 s after her throw the copy has not thrown yet; after 0.1 s more it has,
                // which brackets the 0.5 s stagger.
                Game.Step(0.45f);
                Assert.Equal(0, Thrown(copy));
                // Clearing here keeps only blasts from the copy's grenade, which lands after this
                // point.
                BlastAttack.fired.Clear();
                Game.Step(0.1f);
                Assert.Equal(fired.Single(f => f.owner == body.gameObject).projectilePrefab, fired.Single(f => f.owner == copy.gameObject).projectilePrefab);
                Game.Step(1f);
                Assert.Contains(BlastAttack.fired, b => b.attacker == copy.gameObject && (b.position - near.transform.position).magnitude < 1.5f);

                // A negative minimum counts as 0, and the maximum is raised to it: the copy throws on
                // the next step (a negative wait would end its stagger before it could throw).
                min.Value = max.Value = -1f;
                body.skillLocator.secondary.SetBaseSkill(SkillDefs.explosiveGrenade);
                Hold();
                for (int i = 0; i < 10 && Thrown(body) == 1; i++) Game.Step(Time.fixedDeltaTime);
                Game.Step(Time.fixedDeltaTime);
                // She has thrown a second time, and one fixed step later the copy has too.
                Assert.Equal(new[] { 2, 2 }, new[] { Thrown(body), Thrown(copy) });
            }
            finally
            {
                // These put back the defaults the other tests expect.
                stocks.Value = 0.5f;
                min.Value = 0f;
                max.Value = 1f;
            }
        }
    }
}
