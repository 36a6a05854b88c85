/*
 * Exposes the dummy-link skill settings, reading each from config on every access, plus two fixed
 * internal values. Counts come back as int or float depending on how each entry was created, and
 * every get<T> must match that type.
 */
using R2API;
using UnityEngine;
using RoR2;
using System;
using System.Collections.Generic;

namespace M4A1Mod.Survivors.M4A1.Constants.DummyLink
{
    class Skill
    {
        public static int maxStocks => Config.Entry.get<int>(Config.DummyLink.Skill.maxStocks);
        public static int maximumDeployed => Config.Entry.get<int>(Config.DummyLink.Skill.maximumDeployed);
        public static float startOfRunStocks => Config.Entry.get<float>(Config.DummyLink.Skill.startOfRunStocks);
        public static float startOfNextStageStocks => Config.Entry.get<float>(Config.DummyLink.Skill.startOfNextStageStocks);
        public static float respawnStocks => Config.Entry.get<float>(Config.DummyLink.Skill.respawnStocks);
        public static float restockTime => Config.Entry.get<float>(Config.DummyLink.Skill.restockTime);
        public static float forcedCooldown => Config.Entry.get<float>(Config.DummyLink.Skill.forcedCooldown);
        public static int scepterEliteBuffCount => Config.Entry.get<int>(Config.DummyLink.Skill.scepterEliteBuffCount);
        /// <summary>
        /// Splits on commas without trimming, so "a, b" yields "a" and " b". A new array is built
        /// on every access.
        /// </summary>
        public static string[] scepterEliteBuffFilter => Config.Entry.get<string>(Config.DummyLink.Skill.scepterEliteBuffFilter).Split(',');

        //internal stuff
        public static string masterName => "M4A1Master";
        /// <summary>
        /// Returns a new one-element list on each access, so a caller can modify it without
        /// affecting later reads.
        /// </summary>
        public static List<ItemIndex> inventoryChangeFilter => new List<ItemIndex> { DLC1Content.Items.GummyCloneIdentifier.itemIndex };
    }
}
