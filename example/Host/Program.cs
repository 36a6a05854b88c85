// The host's part of loading and playing the plug-in, through the stand-in (stubs/): what BepInEx
// and the game do, then what the game saw. Options: "--with-optional" loads the RiskOfOptions,
// CustomEmotesAPI and AncientScepter stand-ins first; "--config DIR" reads and writes the .cfg there.
using System;
using System.IO;
using System.Linq;
using RoR2;
using StandIn;

class Program
{
    static void Main(string[] args)
    {
        int config = Array.IndexOf(args, "--config");
        BepInEx.Paths.ConfigPath = config >= 0 ? args[config + 1] : Path.Combine(AppContext.BaseDirectory, "config");
        if (args.Contains("--with-optional"))
        {
            Game.LoadOptionalPlugin(typeof(RiskOfOptions.RiskOfOptionsPlugin));
            Game.LoadOptionalPlugin(typeof(EmotesAPI.CustomEmotesAPIPlugin));
            Game.LoadOptionalPlugin(typeof(AncientScepter.AncientScepterPlugin));
        }
        Game.LoadPlugins(typeof(M4A1Mod.M4A1Plugin).Assembly);
        Game.LoadContentAndShowMainMenu();

        var survivor = SurvivorCatalog.FindSurvivorDef("M4A1");
        var body = survivor.bodyPrefab.GetComponent<CharacterBody>();
        Console.WriteLine($"Survivor {Language.GetString(survivor.displayNameToken)}: body {body.name}, health {body.baseMaxHealth}, damage {body.baseDamage}, regen {body.baseRegen}, armor {body.baseArmor}, move speed {body.baseMoveSpeed}");
        foreach (var skill in survivor.bodyPrefab.GetComponents<GenericSkill>())
            Console.WriteLine($"  {skill.skillName}: {string.Join(", ", skill.skillFamily.variants.Select(v => $"{v.skillDef.skillName} ({v.skillDef.baseMaxStock} stock)"))}");
        Console.WriteLine("  " + Language.GetString("TORVIFEN_M4A1_ASSAULT_RIFLE_DESCRIPTION").Replace(Environment.NewLine, " "));

        var display = Game.ShowCharacterSelectDisplay("M4A1");
        Console.WriteLine($"Character select shows {display.name}");

        var player = Game.StartRun("M4A1");
        Console.WriteLine($"Run started: {player.name} as {Game.localBody.name}, in {Game.localBody.currentVehicle?.name ?? "no vehicle"}");
    }
}
