/*
 * Declares the survivor's base stats and per-level growth under the stats section. Every entry is
 * a float and passes restartRequired as true. Constants.Stats reads each one back unchanged with
 * Entry.get<float>, so no percentage conversion applies.
 */
using BepInEx.Configuration;
using R2API;
using UnityEngine;
using RiskOfOptions.Options;
using RiskOfOptions;
using HG;
using On.RoR2.UI;
using RoR2.UI;
using EntityStates;
using M4A1Mod.Survivors.M4A1.Utils;
using M4A1Mod.Survivors.M4A1.Config.Common;
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;

namespace M4A1Mod.Survivors.M4A1.Config
{
    static class Stats
    {
		private static readonly Entries entries = new Entries(SectionNames.Stats);
		public static Entry healthBase = entries.Init("Base Health", 55f, "", true);
		public static Entry healthGrowth = entries.Init("Health per Level", 5f, "", true);
		
		public static Entry damageBase = entries.Init("Base Damage", 10f, "", true);
		public static Entry damageGrowth = entries.Init("Damage per Level", 2f, "", true);
		
		public static Entry healthRegenBase = entries.Init("Base Health Regen", 5f, "", true);
		public static Entry healthRegenGrowth = entries.Init("Health Regen per Level", 1f, "", true);
		
		/// <summary>
		/// Armor and move speed have only a base value; neither has a per-level growth entry.
		/// </summary>
		public static Entry armorBase = entries.Init("Base Armor", 9f, "", true);

		public static Entry moveSpeedBase = entries.Init("Base Move Speed", 9f, "", true);
    }
}
