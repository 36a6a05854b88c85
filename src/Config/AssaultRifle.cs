/*
 * Declares the assault rifle's tunable settings, each bound to a config entry under one section
 * when the class is first initialized. Titles, defaults and descriptions are fixed here. The live
 * values are read through Entry.get in the Constants classes.
 */
using BepInEx.Configuration;
using R2API;
using System;
using UnityEngine;
using RiskOfOptions.Options;
using RiskOfOptions;
using HG;
using On.RoR2.UI;
using RoR2.UI;
using EntityStates;
using M4A1Mod.Survivors.M4A1.Utils;
using static M4A1Mod.Survivors.M4A1.Config.Common.Formatting;

namespace M4A1Mod.Survivors.M4A1.Config
{
    static class AssaultRifle
    {
		/// <summary>
		/// Must stay above the fields below. Static initializers run in textual order, so a field
		/// placed before this one would call Init on a null reference during type initialization.
		/// </summary>
		private static readonly Entries entries = new Entries(SectionNames.AssaultRifle);
		public static Entry damage = entries.Init(percentage("Damage"), 80f, "", false);
		public static Entry dummyPercentDamage = entries.Init(percentage("Dummy Percent Damage"), 40f, "To clarify, this is the amount of damage dummy links deal with this weapon. In other words, this isn't supposed to mean a percentage of the main M4A1's weapon damage.", false);
		public static Entry procCoefficient = entries.Init("Proc Coefficient", 1f, "", false);
		public static Entry fireInterval = entries.Init(seconds("Fire interval"), 0.1f, "Value is the base amount which then decreases with attack speed.", false);
		public static Entry reloadTime = entries.Init(seconds("Reload time"), 3f, "Value is the base amount which then decreases with attack speed.", true);
		public static Entry hasDamageFalloff = entries.Init("Damage Falloff", false, "Does damage decrease over range?", false);
		public static Entry maxRange = entries.Init("Max Attack Range", 256f, "Normally Risk of Rain 2 uses '200' as the default max range for a bullet, but we're here for fun right?", false);
		/// <summary>
		/// The literal 30 makes this an int entry, so it must be read with Entry.get&lt;int&gt;.
		/// Entry.get&lt;float&gt; would throw InvalidCastException.
		/// </summary>
		public static Entry maxAmmo = entries.Init("Max Ammo", 30, "The maximum amount of ammo in her weapon at any given point.", true);
    }
}
