using System;
using System.Diagnostics;
using System.IO;
using System.Linq;
using RoR2;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]
[assembly: M4A1Mod.Tests.NoPlayerLoopErrors]

namespace M4A1Mod.Tests
{
    /// <summary>Fails every test during which the player loop recorded an error.</summary>
    public class NoPlayerLoopErrorsAttribute : Xunit.Sdk.BeforeAfterTestAttribute
    {
        public override void Before(System.Reflection.MethodInfo test) => UnityEngine.Engine.errors.Clear();
        public override void After(System.Reflection.MethodInfo test) => Assert.Empty(UnityEngine.Engine.errors);
    }

    /// <summary>
    /// The plug-in keeps static state, as in the game, so it is loaded once per test process the
    /// way the host loads it: the optional plug-ins' stand-ins, then the plug-in, then content.
    /// </summary>
    public static class GameFixture
    {
        static bool loaded;

        public static void Load()
        {
            if (loaded) return;
            loaded = true;
            BepInEx.Paths.ConfigPath = Path.Combine(Path.GetTempPath(), "m4a1-tests-" + Guid.NewGuid().ToString("N"));
            Game.LoadOptionalPlugin(typeof(RiskOfOptions.RiskOfOptionsPlugin));
            Game.LoadOptionalPlugin(typeof(EmotesAPI.CustomEmotesAPIPlugin));
            Game.LoadOptionalPlugin(typeof(AncientScepter.AncientScepterPlugin));
            Game.LoadPlugins(typeof(M4A1Plugin).Assembly);
            Game.LoadContentAndShowMainMenu();
        }

        public static SurvivorDef Survivor
        {
            get
            {
                Load();
                return SurvivorCatalog.FindSurvivorDef("M4A1");
            }
        }

        /// <summary>A new run as M4A1 (with the given variant per slot), played through the pod intro until she is out.</summary>
        public static CharacterBody StartRunOutOfPod(SkillSlot slot = SkillSlot.None, int variant = 0)
        {
            Load();
            Game.StartRun("M4A1", loadout: slot == SkillSlot.None ? null : new System.Collections.Generic.Dictionary<SkillSlot, int> { [slot] = variant });
            Game.Step(4.2f);
            Assert.True(Game.RequestVehicleExit());
            Game.Step(0.2f);
            return Game.localBody;
        }

        /// <summary>Sets a config entry as the options menu would, for the rest of the test.</summary>
        public static BepInEx.Configuration.ConfigEntry<T> Setting<T>(string section, string key)
        {
            Load();
            return M4A1Plugin.instance.Config.Bind(section, key, default(T), "");
        }

        /// <summary>Her copies with a body, as the game's minion group of her master lists them.</summary>
        public static System.Collections.Generic.List<CharacterMaster> Copies() =>
            (MinionOwnership.MinionGroup.FindGroup(Game.localPlayer.netId)?.members ?? new System.Collections.Generic.List<MinionOwnership>())
                .Select(m => m.GetComponent<CharacterMaster>()).Where(m => m && m.GetBody()).ToList();

        /// <summary>Presses the special with one stock in hand and lets the spawn happen.</summary>
        public static void PressSpecial()
        {
            Game.localBody.skillLocator.special.stock = 1;
            Game.controls.special = true;
            Game.Step(0.05f);
            Game.controls.special = false;
            Game.Step(0.05f);
        }

        public static void Kill(CharacterBody body) => body.healthComponent.TakeDamage(new DamageInfo { damage = 1e6f });

        public static bool Playing(string eventName) => AkSoundEngine.posted.Exists(p => p.eventName == eventName && !p.stopped);

        /// <summary>Runs the example host in its own process, for config read at load time.</summary>
        public static string RunExample(params string[] args)
        {
            string testFolder = AppContext.BaseDirectory.TrimEnd(Path.DirectorySeparatorChar);
            string framework = Path.GetFileName(testFolder), configuration = Path.GetFileName(Path.GetDirectoryName(testFolder));
            string root = Path.GetFullPath(Path.Combine(testFolder, "..", "..", "..", "..", ".."));
            var start = new ProcessStartInfo("dotnet") { RedirectStandardOutput = true, RedirectStandardError = true };
            start.ArgumentList.Add(Path.Combine(root, "example", "Host", "bin", configuration, framework, "Host.dll"));
            foreach (var a in args) start.ArgumentList.Add(a);
            using var process = Process.Start(start);
            string output = process.StandardOutput.ReadToEnd() + process.StandardError.ReadToEnd();
            process.WaitForExit();
            Assert.True(process.ExitCode == 0, output);
            return output;
        }
    }
}
