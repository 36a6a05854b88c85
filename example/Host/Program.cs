// The host's part of loading and playing the plug-in, through the stand-in (stubs/): what BepInEx
// and the game do, then what the game saw. Options: "--with-optional" loads the RiskOfOptions,
// CustomEmotesAPI and AncientScepter stand-ins first; "--config DIR" reads and writes the .cfg there;
// "--secondary N" picks the secondary variant she throws.
using System;
using System.Collections.Generic;
using System.IO;
using System.Linq;
using RoR2;
using StandIn;
using UnityEngine;

class Program
{
    static void Main(string[] args)
    {
        // The directory follows the "--config" flag. Without the flag, the .cfg file goes into a
        // "config" folder under the host's base directory.
        int config = Array.IndexOf(args, "--config");
        BepInEx.Paths.ConfigPath = config >= 0 ? args[config + 1] : Path.Combine(AppContext.BaseDirectory, "config");
        // These three match the mod's soft BepInDependency entries. They are loaded before the
        // mod's assembly, so they are already present when M4A1Plugin.Awake runs.
        if (args.Contains("--with-optional"))
        {
            Game.LoadOptionalPlugin(typeof(RiskOfOptions.RiskOfOptionsPlugin));
            Game.LoadOptionalPlugin(typeof(EmotesAPI.CustomEmotesAPIPlugin));
            Game.LoadOptionalPlugin(typeof(AncientScepter.AncientScepterPlugin));
        }
        Game.LoadPlugins(typeof(M4A1Mod.M4A1Plugin).Assembly);
        // Content loading is what calls the provider that ContentPacks.Initialize registered
        // during Awake. The survivor can be looked up in SurvivorCatalog only after this call.
        Game.LoadContentAndShowMainMenu();

        // "M4A1" is the SurvivorDef's cachedName. SurvivorBase derives it from the body prefab's
        // name by removing "Body", so "M4A1Body" becomes "M4A1".
        var survivor = SurvivorCatalog.FindSurvivorDef("M4A1");
        var body = survivor.bodyPrefab.GetComponent<CharacterBody>();
        Console.WriteLine($"Survivor {Language.GetString(survivor.displayNameToken)}: body {body.name}, health {body.baseMaxHealth}, damage {body.baseDamage}, regen {body.baseRegen}, armor {body.baseArmor}, move speed {body.baseMoveSpeed}");
        // Each GenericSkill on the body prefab is one slot. Each printed line lists that slot's
        // family variants and their base stock.
        foreach (var skill in survivor.bodyPrefab.GetComponents<GenericSkill>())
            Console.WriteLine($"  {skill.skillName}: {string.Join(", ", skill.skillFamily.variants.Select(v => $"{v.skillDef.skillName} ({v.skillDef.baseMaxStock} stock)"))}");
        // The description text contains line breaks, which become spaces so the report stays on
        // one line.
        Console.WriteLine("  " + Language.GetString("TORVIFEN_M4A1_ASSAULT_RIFLE_DESCRIPTION").Replace(Environment.NewLine, " "));

        var display = Game.ShowCharacterSelectDisplay("M4A1");
        Console.WriteLine($"Character select shows {display.name}; sounds: {Sounds()}");
        display.SetActive(false);

        int secondary = Array.IndexOf(args, "--secondary");
        // The number after "--secondary" is an index into the secondary skill family's variants. A
        // null loadout leaves every slot at its default.
        var player = Game.StartRun("M4A1", loadout: secondary >= 0 ? new Dictionary<SkillSlot, int> { [SkillSlot.Secondary] = int.Parse(args[secondary + 1]) } : null);
        Game.Step(1f);
        var m4a1 = Game.localBody;
        Console.WriteLine($"Run started: {player.name} as {m4a1.name} in {m4a1.currentVehicle?.name}; buffs: {Buffs(m4a1)}; special stock {m4a1.skillLocator.special.stock}");
        // Exit is asked for once after 1 s and again at 4.5 s, after the 3.5 s step, so the two
        // answers show whether leaving the pod is allowed at each time.
        Console.WriteLine($"Exit at 1 s: {(Game.RequestVehicleExit() ? "granted" : "refused")}");
        Game.Step(3.5f);
        Console.WriteLine($"Exit at 4.5 s: {(Game.RequestVehicleExit() ? "granted" : "refused")}");
        // The extra 0.1 s lets a granted exit take effect before the position is read.
        Game.Step(0.1f);
        var special = m4a1.skillLocator.special;
        Console.WriteLine($"Out of the pod at {m4a1.transform.position}; buffs: {Buffs(m4a1)}; special stock {special.stock}, recharge {special.rechargeStopwatch:0.#}/{special.finalRechargeInterval:0.#} s");

        var enemy = Game.SpawnEnemy(m4a1.transform.position + m4a1.transform.forward * 20f);
        // The aim runs from the body's aim origin to the enemy, which was spawned 20 units along
        // her facing.
        Game.controls.aimDirection = (enemy.transform.position - m4a1.inputBank.aimOrigin).normalized;
        Game.controls.primary = true;
        Game.Step(1f);
        Game.controls.primary = false;
        var hits = enemy.healthComponent.damageTaken;
        Console.WriteLine($"Held primary 1 s: {BulletAttack.fired.Count} bullets, enemy took {hits.Count} hits of {hits.FirstOrDefault()?.damage:0.##}; rifle {m4a1.skillLocator.primary.stock}/{m4a1.skillLocator.primary.maxStock} rounds");
        // hits is the enemy's running list of damage records. Remembering its length here lets the
        // later report skip the primary's hits and print only the throw's.
        int taken = hits.Count;
        Game.controls.secondary = true;
        Game.Step(0.5f);
        Game.controls.secondary = false;
        // The long step gives the thrown skill time to deal its damage before the list is read.
        Game.Step(12f);
        Console.WriteLine($"Threw {m4a1.skillLocator.secondary.skillDef.skillName}: enemy took {string.Join(", ", hits.Skip(taken).Select(h => h.damage.ToString("0.##")))}");
        Console.WriteLine($"Sounds: {Sounds()}");
    }

    /// <summary>
    /// Every buff index from 0 to buffCount − 1 is checked against the body, and only the names of
    /// buffs it has are kept.
    /// </summary>
    static string Buffs(CharacterBody body) => string.Join(", ", Enumerable.Range(0, BuffCatalog.buffCount).Select(i => BuffCatalog.GetBuffDef((BuffIndex)i)).Where(body.HasBuff).Select(b => b.name));
    /// <summary>
    /// Distinct merges identical entries, so an event posted many times appears once. An event that
    /// was both stopped and not stopped can appear in both forms.
    /// </summary>
    static string Sounds() => string.Join(", ", AkSoundEngine.posted.Select(p => p.eventName + (p.stopped ? " (stopped)" : "")).Distinct());
}
