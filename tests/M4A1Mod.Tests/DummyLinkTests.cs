/*
 * Exercises the special skill that spawns AI copies of the local player, driving the fixture's run
 * and clock. Each test starts a run with her body out of the drop pod, presses the special and
 * inspects the masters it spawns. The checks cover what a copy starts with, the spawn cooldown
 * buff and the cap on live copies, the scepter variant's elite buff, the name filters for elites
 * and items, and mirroring her inventory while a setting is on. They also cover which AI skill
 * driver a copy picks as an enemy moves, and a copy's jump when falling near the ground. Settings
 * a test changes are put back in finally blocks, so a failed assertion cannot leave them changed
 * for later tests.
 */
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
    public class DummyLinkTests
    {
        static List<CharacterMaster> Copies() => GameFixture.Copies();
        static void PressSpecial() => GameFixture.PressSpecial();

        static int Count(Inventory inventory, string item) => inventory.GetItemCountPermanent(ItemCatalog.FindItemIndex(item));

        [Fact]
        public void SpecialSpawnsAnOwnedCopyOfHerWithHerItemsAndSkills()
        {
            var body = GameFixture.StartRunOutOfPod();
            var her = Game.localPlayer;
            // Two Crowbars, one TreasureCache and a shotgun primary are set before the press, so
            // the copy's starting inventory and skill can be checked.
            her.inventory.GiveItemPermanent(ItemCatalog.FindItemIndex("Crowbar"), 2);
            her.inventory.GiveItemPermanent(ItemCatalog.FindItemIndex("TreasureCache"));
            body.skillLocator.primary.SetBaseSkill(SkillDefs.shotgun);
            PressSpecial();

            var copy = Copies().Single();
            var copyBody = copy.GetBody();
            // Matching master indices show the copy was spawned from the Dummy Link master prefab.
            Assert.Equal(MasterCatalog.FindMasterIndex(AI.dummyLinkMaster), MasterCatalog.FindMasterIndex(copy.gameObject));
            Assert.Same(her, copy.minionOwnership.ownerMaster);
            var apart = copyBody.transform.position - body.transform.position;
            // Only the horizontal gap counts. It must be 2 to two decimal places, whatever the
            // heights.
            Assert.Equal(2f, new Vector3(apart.x, 0f, apart.z).magnitude, 2);
            // Under the default item filter the Crowbars are copied and the TreasureCache is not.
            // The scepter test changes the filter and gets the reverse.
            Assert.Equal((2, 0), (Count(copy.inventory, "Crowbar"), Count(copy.inventory, "TreasureCache")));
            Assert.Same(SkillDefs.shotgun, copyBody.skillLocator.primary.skillDef);
            Assert.Contains(EffectManager.spawned, e => e.prefab == Assets.dummyLinkSpawnLocationEffect);
            Assert.Contains(EffectManager.spawned, e => e.prefab == Assets.dummyLinkSpawnTriggerEffect);
            Assert.Equal(new[] { "m4a1_spawn_dummy_link", "m4a1_spawn_dummy_link_muzzle" }, PointSoundManager.emitted.Select(e => e.eventName));
            Game.Step(0.6f);
            Assert.Contains(AkSoundEngine.posted, p => p.eventName == "Play_UI_teleport_off_map");

            // The spawn cooldown buff (2 s) blocks the next use even with a stock in hand.
            Assert.True(body.HasBuff(Buffs.dummyLinkSpawnCooldown));
            PressSpecial();
            Assert.Single(Copies());
            // 0.6 s plus 1.4 s brings the clock to 2 s after the first spawn, so the buff has run
            // out and this press spawns the second copy.
            Game.Step(1.4f);
            PressSpecial();
            Assert.Equal(2, Copies().Count);

            // Without the cooldown, copies three to five: the fifth removes the oldest.
            var cooldown = GameFixture.Setting<float>("Skills - Dummy Link", "Cooldown between spawn usage");
            cooldown.Value = 0f;
            try
            {
                // Two seconds let the buff from the second spawn run out before the presses with
                // no cooldown.
                Game.Step(2f);
                for (int i = 0; i < 3; i++) PressSpecial();
            }
            finally { cooldown.Value = 2f; }
            // Two copies plus three new ones make five. One is removed, leaving four.
            Assert.Equal(4, Copies().Count);
            Assert.DoesNotContain(copy, Copies());
            // The removed copy has been destroyed, and a destroyed Object converts to false.
            Assert.False(copy);
        }

        [Fact]
        public void ScepterUpgradeGivesEachCopyOneEliteBuffOutsideTheFilter()
        {
            var body = GameFixture.StartRunOutOfPod();
            var her = Game.localPlayer;
            var special = body.skillLocator.special;
            her.inventory.GiveItemPermanent(AncientScepterItem.instance.ItemDef);
            // Holding the scepter swaps the special for its upgraded skill, and removing the
            // scepter at the end swaps it back.
            Assert.Same(SkillDefs.dummyLinkSpawnScepter, special.skillDef);
            Assert.Equal("Elite Echelon Expansion", Language.GetString(special.skillDef.skillNameToken));
            // Names of every elite buff in catalog order. EliteBuffs keeps those the copy's body
            // has.
            var elites = BuffCatalog.eliteBuffIndices.Select(i => BuffCatalog.GetBuffDef(i).name).ToList();
            string[] EliteBuffs(CharacterMaster copy) => elites.Where(e => copy.GetBody().HasBuff(BuffCatalog.FindBuffIndex(e))).ToArray();

            PressSpecial();
            var first = Copies().Single();
            // Exactly one elite buff, and under the default filter never bdEliteSecretSpeed.
            Assert.NotEqual("bdEliteSecretSpeed", Assert.Single(EliteBuffs(first)));

            // Unknown names and stray commas in either filter are skipped; the other names still count.
            her.inventory.GiveItemPermanent(ItemCatalog.FindItemIndex("Crowbar"));
            her.inventory.GiveItemPermanent(ItemCatalog.FindItemIndex("TreasureCache"));
            var eliteFilter = GameFixture.Setting<string>("Skills - Dummy Link", "Filter elite buffs by name");
            var itemFilter = GameFixture.Setting<string>("Skills - Dummy Link (Inventory Filter)", "Filter items copied by dummies");
            string elitesBefore = eliteFilter.Value, itemsBefore = itemFilter.Value;
            // Filters out every elite except the first. With elites A, B and C the value is
            // "bdNothing,B,C,", and only A can be given.
            eliteFilter.Value = "bdNothing," + string.Join(",", elites.Skip(1)) + ",";
            // The empty entry and the unknown name are skipped, so only Crowbar is filtered out.
            itemFilter.Value = "Crowbar,,NotAnItem";
            try { PressSpecial(); }
            finally { eliteFilter.Value = elitesBefore; itemFilter.Value = itemsBefore; }
            var second = Copies().Single(c => c != first);
            Assert.Equal(new[] { elites[0] }, EliteBuffs(second));
            Assert.Equal((0, 1), (Count(second.inventory, "Crowbar"), Count(second.inventory, "TreasureCache")));

            her.inventory.RemoveItemPermanent(AncientScepterItem.instance.ItemDef);
            Assert.Same(SkillDefs.dummyLinkSpawn, special.skillDef);
        }

        [Fact]
        public void KeepInventoryUpdatedMirrorsHerItemsOntoCopiesMinusTheFilter()
        {
            GameFixture.StartRunOutOfPod();
            var her = Game.localPlayer.inventory;
            void Give(string item) => her.GiveItemPermanent(ItemCatalog.FindItemIndex(item));
            Give("Crowbar");
            PressSpecial();
            var copy = Copies().Single().inventory;
            // Given after the spawn while the setting is off, so the copy does not get it here.
            Give("Hoof");
            Assert.Equal((1, 0), (Count(copy, "Crowbar"), Count(copy, "Hoof")));

            var keepUpdated = GameFixture.Setting<bool>("Skills - Dummy Link (Dummy)", "Keep Inventory Updated");
            keepUpdated.Value = true;
            try
            {
                Give("Syringe");
                Give("FreeChest");
                // Filtered items on her and one the change check skips on the copy rebuild nothing.
                copy.GiveItemPermanent(DLC1Content.Items.GummyCloneIdentifier);
                Give("TreasureCache");
            }
            finally { keepUpdated.Value = false; }
            // Hoof, given while the setting was off, now shows up on the copy, so an update copies
            // her whole inventory and not just the newest item. FreeChest stays at 0 under the
            // default filter.
            Assert.Equal((1, 1, 1, 0), (Count(copy, "Crowbar"), Count(copy, "Hoof"), Count(copy, "Syringe"), Count(copy, "FreeChest")));
            Assert.Equal(1, copy.GetItemCountPermanent(DLC1Content.Items.GummyCloneIdentifier));
        }

        [Fact]
        public void CopiesUseTheFirstDriverThatFitsTheEnemyRangeElseFollowHer()
        {
            var body = GameFixture.StartRunOutOfPod();
            PressSpecial();
            var copy = Copies().Single();
            var copyBody = copy.GetBody();
            var ai = copy.GetComponent<BaseAI>();
            var drivers = new List<string>();
            void Run(float seconds)
            {
                // Runs 60 fixed steps per second and records the dominant driver's name each time
                // it changes, so drivers holds the order of switches. A null name is recorded only
                // after a named one, since an empty list's LastOrDefault is null too.
                for (int i = 0; i < seconds * 60; i++)
                {
                    Game.Step(Time.fixedDeltaTime);
                    var name = ai.skillDriverEvaluation.dominantSkillDriver?.customName;
                    if (drivers.LastOrDefault() != name) drivers.Add(name);
                }
            }
            float Distance(CharacterBody other) => (other.transform.position - copyBody.transform.position).magnitude;

            Run(1f);
            Assert.True(Distance(body) < 1.5f);
            var enemy = Game.SpawnEnemy(body.transform.position + new Vector3(0f, 0f, 100f));
            Run(1f);
            Assert.Contains(BulletAttack.fired, b => b.owner == copyBody.gameObject);
            Assert.NotEmpty(enemy.healthComponent.damageTaken);
            // The enemy is moved 300 units out. Ending under 295 after a second shows the copy
            // moved toward it.
            TeleportHelper.TeleportBody(enemy, copyBody.transform.position + new Vector3(0f, 0f, 300f));
            Run(1f);
            Assert.True(Distance(enemy) < 295f);
            TeleportHelper.TeleportBody(enemy, copyBody.transform.position + new Vector3(0f, 0f, 30f));
            Run(0.5f);
            // The first six driver switches must come in exactly this order.
            Assert.Equal(new[] { "Protect Leader", "Chase", "Fire Assault Rifle", "Chase", "Generic Secondary", "Generic Utility" }, drivers.Take(6));
        }

        [Fact]
        public void CopiesFallingNearTheGroundJumpButOtherAIsDoNot()
        {
            var body = GameFixture.StartRunOutOfPod();
            Game.SpawnEnemy(body.transform.position + new Vector3(0f, 0f, 100f));
            PressSpecial();
            Game.Step(0.6f);
            var copy = Copies().Single().GetBody();
            // Spawned from the same master prefab but not owned by her, 12 units up and far off,
            // so any jump it made would come from the prefab alone.
            var stranger = Game.SpawnMonster(AI.dummyLinkMaster, body.transform.position + new Vector3(100f, 12f, 0f)).GetBody();
            TeleportHelper.TeleportBody(copy, copy.transform.position + Vector3.up * 12f);
            var presses = new Dictionary<CharacterBody, List<float>> { [copy] = new List<float>(), [stranger] = new List<float>() };
            // Over 50 fixed steps, each body's y is logged on every step where its jump input is
            // newly pressed.
            for (int i = 0; i < 50; i++)
            {
                Game.Step(Time.fixedDeltaTime);
                foreach (var (b, heights) in presses)
                    if (b.inputBank.jump.justPressed) heights.Add(b.transform.position.y);
            }
            // The copy presses jump exactly once, at a y between 0.01 and 5.
            Assert.InRange(Assert.Single(presses[copy]), 0.01f, 5f);
            // It is back above 5 at the end, so the jump lifted it again.
            Assert.True(copy.transform.position.y > 5f);
            Assert.Empty(presses[stranger]);
        }
    }
}
