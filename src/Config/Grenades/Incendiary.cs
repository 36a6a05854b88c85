/*
 * Declares the incendiary grenade's settings: contact damage and total area damage as percentages,
 * plus the area's duration, radius and cooldown.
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
    static class Incendiary
    {
		private static readonly Entries entries = new Entries(SectionNames.Grenades.Incendiary);
		public static Entry contactDamageCoefficient = entries.Init(percentage("Contact Damage"), 100f, "I actually don't remember making this field. Oh well, this is like 'explosive' damage", true);
		/// <summary>
		/// This is a total, not a rate. Constants.Grenades.Incendiary divides 3000 by 100 and then
		/// by the 10-second duration, which gives a per-tick coefficient of 3 with the defaults.
		/// </summary>
		public static Entry damageTotalCoefficient = entries.Init(percentage("Total damage dealt"), 3000f, "Actual damage per tick is this value divided by its duration.", true);
		public static Entry duration = entries.Init(seconds("Area effect duration"), 10f, "", true);
		public static Entry radius = entries.Init("Area effect radius", 8f, "", true);
		public static Entry cooldown = entries.Init(seconds("Cooldown"), 9f, "", true);
	}
}
