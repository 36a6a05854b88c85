/*
 * Tests that check the emote library hookup, the mastery unlock and sound playback. Each test gets
 * its state from GameFixture, which loads the plug-in only on the first call, so the tests share
 * one loaded game. Assertions search the engine's recorded lists, such as posted sounds and
 * unlocked achievements, for a matching entry. The test that turns voicelines off restores the
 * setting in a finally block, so later tests run with them on.
 */
using System.Linq;
using EmotesAPI;
using R2API.Networking.Interfaces;
using M4A1Mod.Survivors.M4A1;
using M4A1Mod.Survivors.M4A1.Achievements;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace M4A1Mod.Tests
{
    public class EmoteAchievementSoundTests
    {
        /// <summary>
        /// The emote calls take a BoneMapper rather than a body, so this searches the whole model
        /// hierarchy for one.
        /// </summary>
        static BoneMapper Mapper(CharacterBody body) => body.modelLocator.modelTransform.GetComponentInChildren<BoneMapper>();

        [Fact]
        public void EmotesHideHerWeaponsReachHerCopiesAndSetTheWheelIcon()
        {
            // This reads the prefab before any run starts, so the scale and the wheel sprite
            // checked here were set when the plug-in loaded.
            var survivorMapper = GameFixture.Survivor.bodyPrefab.GetComponentInChildren<BoneMapper>();
            Assert.Equal(1f, survivorMapper.scale);
            Assert.StartsWith("emoteWheelIcon", CustomEmotesAPI.nameTokenSprites["TORVIFEN_M4A1_NAME"].name);

            var body = GameFixture.StartRunOutOfPod();
            // Out of the pod the special has no stock (the helicopter test shows this). The wait
            // lets it recharge so that the press below can spawn a copy.
            Game.Step(30.1f);
            Game.controls.special = true;
            Game.Step(0.1f);
            Game.controls.special = false;
            // Single fails if the press spawned no copy or more than one.
            var copy = GameFixture.Copies().Single().GetBody();
            var children = body.modelLocator.modelTransform.GetComponent<ChildLocator>();

            // One emote started on her body is expected to reach the copy too, and to hide the
            // rifle on both models.
            CustomEmotesAPI.PlayAnimation("Dance", Mapper(body));
            Assert.False(children.FindChildGameObject("M4A1S_CS2").activeSelf);
            Assert.Equal("Dance", Mapper(copy).currentClipName);
            Assert.False(copy.modelLocator.modelTransform.GetComponent<ChildLocator>().FindChildGameObject("M4A1S_CS2").activeSelf);

            // Playing "none" ends the emote and brings the rifle back.
            CustomEmotesAPI.PlayAnimation("none", Mapper(body));
            Assert.True(children.FindChildGameObject("M4A1S_CS2").activeSelf);

            var wheel = CustomEmotesAPI.PullUpWheel(Mapper(body));
            Assert.StartsWith("emoteWheelIcon", wheel.transform.Find("Center").GetComponent<UnityEngine.UI.Image>().overrideSprite.name);
        }

        [Fact]
        public void MasteryNeedsAWinAsHerOnMonsoon()
        {
            GameFixture.Load();
            // Each call starts a fresh run and ends it at once with the given ending, so only the
            // ending, the survivor and the difficulty vary.
            void Play(string survivor, DifficultyIndex difficulty, GameEndingDef ending)
            {
                Game.StartRun(survivor, difficulty);
                Run.instance.BeginGameOver(ending);
            }
            // Each of these three runs misses exactly one condition: the difficulty, the survivor
            // or the win. None of them may unlock the achievement.
            Play("M4A1", DifficultyIndex.Normal, RoR2Content.GameEndings.MainEnding);
            Play("Commando", DifficultyIndex.Hard, RoR2Content.GameEndings.MainEnding);
            Play("M4A1", DifficultyIndex.Hard, RoR2Content.GameEndings.StandardLoss);
            Assert.DoesNotContain(Mastery.unlockableIdentifier, AchievementManager.unlockables);

            // Only this run meets all three conditions.
            Play("M4A1", DifficultyIndex.Hard, RoR2Content.GameEndings.MainEnding);
            Assert.Contains(Mastery.unlockableIdentifier, AchievementManager.unlockables);
        }

        [Fact]
        public void SoundRequestsPlayOnTheNamedBodyAndQuotesFollowVoicelines()
        {
            var body = GameFixture.StartRunOutOfPod();
            Game.controls.utility = true;
            Game.Step(0.2f);
            Game.controls.utility = false;
            Assert.Contains(AkSoundEngine.posted, p => p.eventName == "m4a1_equip_particle_cannon" && p.gameObject == body.gameObject);
            // Only the prefix is checked, because the quote event carries a varying suffix.
            Assert.Contains(AkSoundEngine.posted, p => p.eventName.StartsWith("m4a1_quote_equip_particle_cannon_") && p.gameObject == body.gameObject);

            var voicelines = GameFixture.Setting<bool>("Miscellaneous", "Use Voicelines");
            voicelines.Value = false;
            try
            {
                body = GameFixture.StartRunOutOfPod();
                Game.controls.utility = true;
                Game.Step(0.2f);
                Game.controls.utility = false;
                Assert.Contains(AkSoundEngine.posted, p => p.eventName == "m4a1_equip_particle_cannon" && p.gameObject == body.gameObject);
                // The second run's list must not still hold the first run's quote, or this check
                // would fail.
                Assert.DoesNotContain(AkSoundEngine.posted, p => p.eventName?.StartsWith("m4a1_quote") == true);

                // A server with voicelines on still sends quotes; this client drops them.
                new Survivors.M4A1.Networking.PlaySoundNetworkRequest(body.netId, "m4a1_quote_begin").Send(R2API.Networking.NetworkDestination.Clients);
                // A non-quote request sent the same way still plays on the body found by its
                // netId. This shows that quotes are dropped by their name, not because all network
                // sound is muted.
                new Survivors.M4A1.Networking.PlaySoundNetworkRequest(body.netId, "m4a1_grenade_throw").Send(R2API.Networking.NetworkDestination.Clients);
                Assert.DoesNotContain(AkSoundEngine.posted, p => p.eventName?.StartsWith("m4a1_quote") == true);
                Assert.Contains(AkSoundEngine.posted, p => p.eventName == "m4a1_grenade_throw" && p.gameObject == body.gameObject);
            }
            finally { voicelines.Value = true; }
        }
    }
}
