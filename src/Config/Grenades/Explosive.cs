/*
 * Declares the explosive grenade's damage, radius and cooldown settings under their own section.
 * Damage is entered as a percentage, and Constants.Grenades.Explosive divides it by 100, so the
 * default 800 becomes 8.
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
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;

namespace M4A1Mod.Survivors.M4A1.Config.Grenades
{
    static class Explosive
    {
		private static readonly Entries entries = new Entries(SectionNames.Grenades.Explosive);
		public static Entry damageCoefficient = entries.Init(percentage("Damage"), 800f, "", false);
		public static Entry radius = entries.Init("Radius", 12f, "", true);
		public static Entry cooldown = entries.Init(seconds("Cooldown"), 7f, "", true);
	}
}
