/*
 * Checks her special revive and the copies spawned by the special against a simulated run. When
 * she dies with copies alive, she comes back at the spot of one of them after about 2 s, and that
 * copy is used up. Without copies, the revive falls back to Dio's Best Friend or the DLC2
 * extra-life buff, and if neither exists the run ends with the true-death quote. Further tests
 * cover copies following her across stages and jumping to event targets. Helpers wrap GameFixture,
 * and each test first calls `StartRunOutOfPod` to get a new body.
 */
using System;
using System.Collections.Generic;
using System.Linq;
using AncientScepter;
using M4A1Mod.Survivors.M4A1;
using RoR2;
using RoR2.Audio;
using RoR2.CharacterAI;
using StandIn;
using UnityEngine;
using Xunit;

namespace M4A1Mod.Tests
{
    public class ReviveStageEventTests
    {
        static List<CharacterMaster> Copies() => GameFixture.Copies();

        /// <summary>Presses the special once per copy, waiting out the spawn cooldown.</summary>
        static List<CharacterMaster> SpawnCopies(int count)
        {
            for (int i = 0; i < count; i++)
            {
                GameFixture.PressSpecial();
                Game.Step(2.05f);
            }
            return Copies();
        }

        static void Kill(CharacterBody body) => GameFixture.Kill(body);
        /// <summary>
        /// Looks for a sound event with this exact name among those emitted through
        /// `PointSoundManager`.
        /// </summary>
        static bool Said(string quote) => PointSoundManager.emitted.Exists(e => e.eventName == quote);

        [Fact]
        public void KilledWithCopiesSheComesBackWhereOneStoodTwoSecondsLater()
        {
            var body = GameFixture.StartRunOutOfPod();
            var copies = SpawnCopies(2).Select(c => c.GetBody()).ToList();
            Kill(body);
            float waited = 0f;
            // Fixed steps run until `Game.localBody` changes, capped at 3 s, so `waited` measures
            // the revive delay to one step.
            while (Game.localBody == body && waited < 3f)
            {
                Game.Step(Time.fixedDeltaTime);
                waited += Time.fixedDeltaTime;
            }
            var her = Game.localBody;
            Assert.InRange(waited, 1.98f, 2.02f);
            // Exactly one of the two copies must be dead; her new body stands at its position with
            // its model hidden.
            var gone = copies.Single(c => c.GetComponent<CharacterDeathBehavior>().dead);
            Assert.Equal(0f, (her.transform.position - gone.transform.position).magnitude, 3);
            Assert.False(gone.modelLocator.modelTransform.gameObject.activeSelf);
            var special = her.skillLocator.special;
            Assert.Equal(0, special.stock);
            // The special comes back empty with its recharge 60% done, and the surviving copy now
            // follows the new body.
            Assert.Equal(0.6f, special.rechargeStopwatch / special.finalRechargeInterval, 3);
            Game.Step(0.05f);
            var kept = Copies().Single();
            Assert.Same(her.gameObject, kept.GetComponent<BaseAI>().leader.gameObject);
            Assert.True(GameFixture.Playing("Play_item_proc_extraLife"));

            // Measured from the revive, immunity is still on at 2.95 s and gone at 3.05 s. Respawn
            // sickness is still on at 19.95 s and gone at 20.05 s.
            Game.Step(2.9f);
            Assert.True(her.HasBuff(RoR2Content.Buffs.Immune));
            Game.Step(0.1f);
            Assert.False(her.HasBuff(RoR2Content.Buffs.Immune));
            Game.Step(16.9f);
            Assert.True(her.HasBuff(Buffs.respawnSicknessDebuff));
            Game.Step(0.1f);
            Assert.False(her.HasBuff(Buffs.respawnSicknessDebuff));
            Assert.False(Run.instance.isGameOverServer || Said("m4a1_quote_true_death"));
        }

        [Fact]
        public void WithoutCopiesAnExtraLifeRevivesHerOnceThenDeathEndsTheRun()
        {
            var body = GameFixture.StartRunOutOfPod();
            var inventory = Game.localPlayer.inventory;
            inventory.GiveItemPermanent(RoR2Content.Items.ExtraLife);
            Kill(body);
            // With no copies, the extra life is what revives her. It moves from ExtraLife to
            // ExtraLifeConsumed, gives immunity, and adds no respawn sickness.
            Game.Step(2.05f);
            var her = Game.localBody;
            Assert.NotSame(body, her);
            Assert.Equal((0, 1), (inventory.GetItemCountPermanent(RoR2Content.Items.ExtraLife), inventory.GetItemCountPermanent(RoR2Content.Items.ExtraLifeConsumed)));
            Assert.True(her.HasBuff(RoR2Content.Buffs.Immune));
            Assert.False(her.HasBuff(Buffs.respawnSicknessDebuff));
            Assert.False(Run.instance.isGameOverServer || Said("m4a1_quote_true_death"));

            // The second death comes after immunity has ended, with no copies and no extra life
            // left. It ends the run within 0.05 s and plays the true-death quote.
            Game.Step(3.1f);
            Kill(her);
            Game.Step(0.05f);
            Assert.True(Run.instance.isGameOverServer);
            Assert.True(Said("m4a1_quote_true_death"));
        }

        [Fact]
        public void ACopyLostDuringTheWaitIsTrueDeathAndAShrineBuffRevivesWithCopiesFollowing()
        {
            var body = GameFixture.StartRunOutOfPod();
            var copy = SpawnCopies(1).Single().GetBody();
            Kill(body);
            // Killing the only copy 1 s into the 2 s wait stops the revive. The old body stays the
            // local body and the run ends.
            Game.Step(1f);
            Kill(copy);
            Game.Step(1.05f);
            Assert.Same(body, Game.localBody);
            Assert.True(Run.instance.isGameOverServer);
            Assert.True(Said("m4a1_quote_true_death"));

            // Starts a new run for the second case: the DLC2 extra-life buff revives her, and the
            // existing copy switches its leader to the new body.
            body = GameFixture.StartRunOutOfPod();
            var follower = SpawnCopies(1).Single();
            body.AddBuff(DLC2Content.Buffs.ExtraLifeBuff);
            Kill(body);
            Game.Step(2.05f);
            Assert.NotSame(body, Game.localBody);
            Assert.Same(Game.localBody.gameObject, follower.GetComponent<BaseAI>().leader.gameObject);
            Assert.False(Run.instance.isGameOverServer);
        }

        [Fact]
        public void OnTheNextStagesCopiesComeAlongNearHerWithHerSkillsAndTheirElites()
        {
            GameFixture.StartRunOutOfPod(SkillSlot.Primary, 1);
            Game.localPlayer.inventory.GiveItemPermanent(AncientScepterItem.instance.ItemDef);
            var copies = SpawnCopies(2);
            // Sorting the elite buff indices gives a fixed order to compare. Each copy must carry
            // exactly one elite, which is recorded to check after each stage change.
            BuffIndex[] Elites(CharacterBody b) => BuffCatalog.eliteBuffIndices.Where(b.HasBuff).OrderBy(i => i).ToArray();
            var elites = copies.ToDictionary(c => c, c => Assert.Single(Elites(c.GetBody())));
            var keepsNpcsOut = ScriptableObject.CreateInstance<SceneDef>();
            keepsNpcsOut.suppressNpcEntry = true;
            // A stocks setting of 2.5 should start the next stage with 2 charges and the recharge
            // half done. The `finally` sets it back to 0 even if an assertion throws.
            var stocks = GameFixture.Setting<float>("Skills - Dummy Link", "Stocks at start of next stage");
            stocks.Value = 2.5f;
            try
            {
                // Tests a plain scene and one with `suppressNpcEntry`, so copies must still arrive
                // when NPC entry is suppressed.
                foreach (var scene in new[] { ScriptableObject.CreateInstance<SceneDef>(), keepsNpcsOut })
                {
                    var oldBodies = copies.Select(c => c.GetBody()).ToList();
                    Game.AdvanceStage(scene);
                    var her = Game.localBody;
                    Assert.Equal(copies.Count, Copies().Intersect(copies).Count());
                    foreach (var copy in copies)
                    {
                        var copyBody = copy.GetBody();
                        Assert.DoesNotContain(copyBody, oldBodies);
                        // On each new stage, every copy gets a new body 10 to 100 units from the
                        // player spawn. That body follows her, uses her shotgun primary and keeps
                        // its elite.
                        Assert.InRange((copyBody.transform.position - Stage.instance.GetPlayerSpawnTransform().position).magnitude, 10f, 100f);
                        Assert.Same(her.gameObject, copy.GetComponent<BaseAI>().leader.gameObject);
                        Assert.Same(SkillDefs.shotgun, copyBody.skillLocator.primary.skillDef);
                        Assert.Equal(new[] { elites[copy] }, Elites(copyBody));
                    }
                    var special = her.skillLocator.special;
                    Assert.Equal(2, special.stock);
                    Assert.Equal(0.5f, special.rechargeStopwatch / special.finalRechargeInterval, 2);
                }
            }
            finally { stocks.Value = 0f; }
        }

        [Fact]
        public void EventsMoveHerCopiesNearTheirTargetAfterADelay()
        {
            var body = GameFixture.StartRunOutOfPod();
            var copies = SpawnCopies(2).Select(c => c.GetBody()).ToList();
            // Sends the copies far off, raises the event and keeps where a copy jumps to within a step.
            List<float> Landings(Action raise, Transform target)
            {
                // Copies are sent to (0, 0, -200) first so that any jump toward the target shows
                // up as a large move.
                foreach (var copy in copies) TeleportHelper.TeleportBody(copy, new Vector3(0f, 0f, -200f));
                raise();
                var landed = new List<float>();
                // Watches 130 fixed steps. A move of more than 3 units in one step counts as a
                // jump, and its distance to the target is recorded.
                for (int i = 0; i < 130; i++)
                {
                    var before = copies.Select(c => c.transform.position).ToList();
                    Game.Step(Time.fixedDeltaTime);
                    for (int k = 0; k < copies.Count; k++)
                        if ((copies[k].transform.position - before[k]).magnitude > 3f) landed.Add((copies[k].transform.position - target.position).magnitude);
                }
                return landed;
            }
            void Moved(List<float> landed)
            {
                // Requires as many jumps as there are copies, each ending 3 to 30 units from the
                // target.
                Assert.Equal(copies.Count, landed.Count);
                Assert.All(landed, d => Assert.InRange(d, 3f, 30f));
            }

            var teleporter = new TeleporterInteraction.IdleState();
            // By default, starting the teleporter moves no copies. With the teleporter setting
            // turned on, the same call moves them to her.
            Assert.Empty(Landings(() => teleporter.OnInteractionBegin(null), body.transform));
            var onTeleporter = GameFixture.Setting<bool>("Skills - Dummy Link (Dummy)", "Teleport dummies on teleporter activation");
            onTeleporter.Value = true;
            try { Moved(Landings(() => teleporter.OnInteractionBegin(null), body.transform)); }
            finally { onTeleporter.Value = false; }

            // Adding a `HoldoutZoneController` to an object with this name, 40 units along x,
            // pulls the copies to the zone.
            var zone = new GameObject("HoldoutZone (Clone)");
            zone.transform.position = new Vector3(40f, 0f, 0f);
            Moved(Landings(() => zone.AddComponent<HoldoutZoneController>(), zone.transform));
            // Her collider entering an `ArenaOnExitTrigger` map zone pulls the copies to her.
            var arena = new GameObject("ArenaOnExitTrigger").AddComponent<MapZone>();
            Moved(Landings(() => arena.OnTriggerEnter(body.GetComponent<Collider>()), body.transform));
        }
    }
}
