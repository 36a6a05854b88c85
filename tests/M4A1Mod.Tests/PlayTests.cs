/*
 * Tests for the character-select display, the helicopter intro and the weapon models. Sound checks
 * read AkSoundEngine.posted, and GameFixture.Playing counts only events that have not been
 * stopped. The voicelines setting is turned off and put back in finally. The intro test's timings
 * line up with the 4.2 s wait in GameFixture.StartRunOutOfPod.
 */
using System.Linq;
using M4A1Mod.Survivors.M4A1;
using M4A1Mod.Survivors.M4A1.Components;
using RoR2;
using StandIn;
using UnityEngine;
using Xunit;

namespace M4A1Mod.Tests
{
    public class PlayTests
    {
        [Fact]
        public void CharacterSelectPlaysSelectionSoundAndOneQuoteUntilHidden()
        {
            GameFixture.Load();
            // Clearing first makes the Single below count only this display's quote.
            AkSoundEngine.posted.Clear();
            var display = Game.ShowCharacterSelectDisplay("M4A1");
            Assert.NotNull(display.GetComponent<M4A1SelectionDisplay>());
            Assert.True(GameFixture.Playing("m4a1_selection_movement"));
            Assert.Single(AkSoundEngine.posted, p => p.eventName.StartsWith("m4a1_quote_selected_"));
            display.SetActive(false);
            // Hiding the display must stop every sound it started.
            Assert.All(AkSoundEngine.posted, p => Assert.True(p.stopped));

            var voicelines = GameFixture.Setting<bool>("Miscellaneous", "Use Voicelines");
            voicelines.Value = false;
            try
            {
                AkSoundEngine.posted.Clear();
                // Showing the display again replays the movement sound but, with voicelines off,
                // no quote.
                display.SetActive(true);
                Game.Step(0.1f);
                Assert.True(GameFixture.Playing("m4a1_selection_movement"));
                Assert.DoesNotContain(AkSoundEngine.posted, p => p.eventName.StartsWith("m4a1_quote"));
            }
            finally { voicelines.Value = true; }
        }

        [Fact]
        public void HelicopterIntroHoldsHerUntilExitThenFliesOff()
        {
            GameFixture.Load();
            Game.StartRun("M4A1");
            Game.Step(1f);
            var body = Game.localBody;
            var special = body.skillLocator.special;
            // One second in she is hidden, invincible and holding a full special, and the exit
            // request is refused.
            Assert.True(body.HasBuff(Buffs.introStateBuff));
            Assert.True(body.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.Equal(special.maxStock, special.stock);
            Assert.False(Game.RequestVehicleExit());

            Game.Step(3.2f);
            // By 4.2 s the exit is allowed.
            Assert.True(Game.RequestVehicleExit());
            Game.Step(0.1f);
            Assert.Null(body.currentVehicle);
            Assert.False(body.HasBuff(Buffs.introStateBuff) || body.HasBuff(RoR2Content.Buffs.HiddenInvincibility));
            Assert.True(GameFixture.Playing("m4a1_quote_begin"));
            // Leaving spends the special's stock and starts its recharge about halfway done, 0.49
            // to 0.52 of the interval.
            Assert.Equal(0, special.stock);
            Assert.InRange(special.rechargeStopwatch / special.finalRechargeInterval, 0.49f, 0.52f);

            Assert.True(GameFixture.Playing("m4a1_helicopter"));
            Game.Step(5f);
            // Five seconds on, the helicopter is fading: its volume RTPC sits between 40 and 60.
            // Six seconds later the sound has stopped.
            Assert.InRange(AkSoundEngine.rtpcValues.Single(v => v.Key.Item1 == "HelicopterVolume").Value, 40f, 60f);
            Game.Step(6f);
            Assert.False(GameFixture.Playing("m4a1_helicopter"));
        }

        [Fact]
        public void WeaponModelsFollowThePrimary()
        {
            var body = GameFixture.StartRunOutOfPod();
            var model = body.modelLocator.modelTransform;
            var children = model.GetComponent<ChildLocator>();
            var animator = model.GetComponent<Animator>();
            bool Shown(string name) => children.FindChildGameObject(name).activeSelf;
            Assert.True(Shown("M4A1S_CS2") && Shown("Particle Cannon"));
            Assert.False(Shown("M4A1S_CS2 (Inactive)") || Shown("Particle Cannon (Open)") || Shown("Minigun"));

            Game.controls.utility = true;
            Game.Step(0.2f);
            Game.controls.utility = false;
            Assert.Same(SkillDefs.particleCannon, body.skillLocator.primary.skillDef);
            // Equipping swaps the pairs: the open cannon and the inactive rifle show instead.
            Assert.True(Shown("Particle Cannon (Open)") && Shown("M4A1S_CS2 (Inactive)"));
            Assert.False(Shown("M4A1S_CS2") || Shown("Particle Cannon"));
            // The cannon's animator layer is fully on.
            Assert.Equal(1f, animator.GetLayerWeight(animator.GetLayerIndex("Body, Particle Cannon")));
        }
    }
}
