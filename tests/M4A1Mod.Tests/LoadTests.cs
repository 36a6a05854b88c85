/*
 * Checks what loading the plug-in registers, and how config entries reach the game. Some tests use
 * the shared in-process fixture. Others write a .cfg into a new temp folder and run the example
 * host as its own process, since GameFixture.RunExample exists for config read at load time. The
 * last test uses reflection to match every config entry field against the options-menu
 * registrations.
 */
using System;
using System.IO;
using System.Linq;
using System.Reflection;
using BepInEx.Configuration;
using M4A1Mod.Survivors.M4A1.Config;
using RiskOfOptions;
using RoR2;
using RoR2.CharacterAI;
using Xunit;

namespace M4A1Mod.Tests
{
    public class LoadTests
    {
        /// <summary>A new config folder whose .cfg holds the given lines.</summary>
        static string ConfigFolder(string cfg)
        {
            // Each call gets its own folder, so runs never share a config file. The file name is
            // the one the host is pointed at through --config.
            string folder = Path.Combine(Path.GetTempPath(), "m4a1-config-" + Guid.NewGuid().ToString("N"));
            Directory.CreateDirectory(folder);
            File.WriteAllText(Path.Combine(folder, "com.Torvifen.M4A1.cfg"), cfg);
            return folder;
        }

        [Fact]
        public void LoadingRegistersTheSurvivorWithItsContent()
        {
            var survivor = GameFixture.Survivor;
            var body = survivor.bodyPrefab.GetComponent<CharacterBody>();
            Assert.Equal("M4A1Body", survivor.bodyPrefab.name);
            // The order is max health, damage, regen, armor, move speed.
            Assert.Equal(new[] { 55f, 10f, 5f, 9f, 9f }, new[] { body.baseMaxHealth, body.baseDamage, body.baseRegen, body.baseArmor, body.baseMoveSpeed });
            Assert.Equal("M4A1Display", survivor.displayPrefab.name);
            Assert.NotNull(body.preferredPodPrefab);

            // One array of variant names per GenericSkill, in component order; the checks below
            // read them as primary, secondary, utility and special.
            var families = survivor.bodyPrefab.GetComponents<GenericSkill>().Select(s => s.skillFamily.variants.Select(v => v.skillDef.skillName).ToArray()).ToArray();
            Assert.Equal(new[] { "M4A1AssaultRifle", "M4A1Shotgun" }, families[0]);
            Assert.Equal(new[] { "M4A1StunGrenade", "M4A1ExplosiveGrenade", "M4A1IncendiaryGrenade", "M4A1SmokeGrenade" }, families[1]);
            Assert.Equal(new[] { "M4A1EquipParticleCannon", "M4A1EquipMinigun" }, families[2]);
            Assert.Equal(new[] { "M4A1SpawnDummyLink" }, families[3]);
            // Language.GetString hands back the token itself when it has no string, so a mismatch
            // means the name has no translation. The skill name is the failure message.
            Assert.All(SkillCatalog.allSkillDefs, s => Assert.True(s.icon && s.skillIndex >= 0 && Language.GetString(s.skillNameToken) != s.skillNameToken, s.skillName));
            Assert.True(survivor.bodyPrefab.GetComponent<SkillLocator>().passiveSkill.enabled);

            var master = MasterCatalog.FindMasterPrefab("M4A1Master");
            // Assert.Equal compares in order, so the order of the drivers on the master prefab is
            // checked too.
            Assert.Equal(new[] { "Generic Secondary", "Generic Utility", "Generic Special", "Fire Particle Cannon", "Fire Minigun", "Fire Shotgun", "Fire Assault Rifle", "Generic Primary", "Chase", "Protect Leader" },
                master.GetComponents<AISkillDriver>().Select(d => d.customName));

            Assert.NotEqual(BuffIndex.None, BuffCatalog.FindBuffIndex("M4A1RespawnSicknessDebuff"));
            Assert.NotNull(EffectCatalog.FindEffectDef(Survivors.M4A1.Assets.particleCannonTracerEffect));
            Assert.Contains(typeof(Survivors.M4A1.SkillStates.Helicopter.HelicopterIdle), EntityStateCatalog.stateTypes);
            Assert.NotNull(UnlockableCatalog.GetUnlockableDef("TORVIFEN_M4A1_masteryUnlockable"));
            // The description must hold the configured numbers, 80% damage and 30 rounds.
            Assert.Contains("80% damage", Language.GetString("TORVIFEN_M4A1_ASSAULT_RIFLE_DESCRIPTION"));
            Assert.Contains("30 rounds", Language.GetString("TORVIFEN_M4A1_ASSAULT_RIFLE_DESCRIPTION"));
        }

        [Fact]
        public void ConfigFileValueIsWhatTheGameUsesAfterRestart()
        {
            // With Max Ammo set to 12, the host's output shows a 12-stock skill and "12 rounds"
            // text. The file must still hold 12 afterwards rather than a rewritten default.
            string folder = ConfigFolder("[Skills - Assault Rifle]\nMax Ammo = 12\n");
            string output = GameFixture.RunExample("--config", folder);
            Assert.Contains("M4A1AssaultRifle (12 stock)", output);
            Assert.Contains("12 rounds", output);
            Assert.Contains("Max Ammo = 12", File.ReadAllText(Path.Combine(folder, "com.Torvifen.M4A1.cfg")));
        }

        [Fact]
        public void GrenadeDamageSettingsApplyOnceToTheHitAndNotToTheFire()
        {
            // Both settings are 200%. The incendiary contact hit doubles from 10 to 20, but the
            // ten burn ticks stay at 30. Smoke goes from 10 to 20, not 40.
            string folder = ConfigFolder("[Skills - Grenades (Incendiary)]\nContact Damage (%) = 200\n[Skills - Grenades (Smoke)]\nDamage (%) = 200\n");
            // The --secondary index follows the family order checked above: 2 is incendiary and 3
            // is smoke.
            Assert.Contains("Threw M4A1IncendiaryGrenade: enemy took 20, 30, 30, 30, 30, 30, 30, 30, 30, 30, 30" + Environment.NewLine, GameFixture.RunExample("--config", folder, "--secondary", "2"));
            Assert.Contains("Threw M4A1SmokeGrenade: enemy took 20" + Environment.NewLine, GameFixture.RunExample("--config", folder, "--secondary", "3"));
        }

        [Fact]
        public void ReadingAnEntryAsTheWrongTypeLogsAndThrows()
        {
            GameFixture.Load();
            // Reading the damage entry as int must log "Invalid cast!" and then throw, not return
            // a value.
            Assert.Throws<InvalidCastException>(() => Entry.get<int>(Survivors.M4A1.Config.AssaultRifle.damage));
            Assert.Contains(BepInEx.Logging.Logger.lines, l => l.message.StartsWith("Invalid cast!"));
        }

        [Fact]
        public void RiskOfOptionsGetsOneOptionPerEntryAndTheModIcon()
        {
            GameFixture.Load();
            // This collects every static Entry-typed field in the config namespaces, public or
            // not.
            var entries = typeof(Entry).Assembly.GetTypes().Where(t => t.Namespace?.StartsWith("M4A1Mod.Survivors.M4A1.Config") == true)
                .SelectMany(t => t.GetFields(BindingFlags.Static | BindingFlags.Public | BindingFlags.NonPublic))
                .Where(f => typeof(Entry).IsAssignableFrom(f.FieldType)).Select(f => f.GetValue(null)).ToList();
            var options = ModSettingsManager.options.Select(o => o.entry).ToList();
            // Equal counts and no duplicate entries mean each entry got exactly one option.
            Assert.Equal(entries.Count, options.Count);
            Assert.Equal(options.Count, options.Distinct().Count());
            Assert.NotNull(ModSettingsManager.modIcon);
            Assert.False(string.IsNullOrEmpty(ModSettingsManager.modDescription));
        }
    }
}
