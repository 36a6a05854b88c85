using System;
using System.Diagnostics;
using System.IO;
using RoR2;
using StandIn;
using Xunit;

[assembly: CollectionBehavior(DisableTestParallelization = true)]

namespace M4A1Mod.Tests
{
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
