/*
 * Declares the shotgun's settings: damage percentages for the player and for dummy links, firing
 * and reload timing, range, spread, pellet count and magazine size. Constants.Shotgun divides both
 * damage percentages by 100, so the defaults 60 and 30 become 0.6 and 0.3.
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

namespace M4A1Mod.Survivors.M4A1.Config
{
    static class Shotgun
    {
		private static readonly Entries entries = new Entries(SectionNames.Shotgun);
		public static Entry damage = entries.Init(percentage("Damage"), 60f, "", false);
		public static Entry dummyPercentDamage = entries.Init(percentage("Dummy Percent Damage"), 30f, "To clarify, this is the amount of damage dummy links deal with this weapon. In other words, this isn't supposed to mean a percentage of the main M4A1's weapon damage.", false);
		public static Entry procCoefficient = entries.Init("Proc Coefficient", 1f, "", false);
		public static Entry fireInterval = entries.Init(seconds("Fire interval"), 0.5f, "Value is the base amount which then decreases with attack speed.", false);
		/// <summary>
		/// The reload is split into a one-time start delay and a per-shell time. Both are floats in
		/// seconds and are read unchanged by Constants.Shotgun.
		/// </summary>
		public static Entry startReloadTime = entries.Init(seconds("Begin reload time"), 0.5f, "Additional time to wait before she starts reloading. Value is the base amount which then decreases with attack speed.", false);
		public static Entry shellReloadTime = entries.Init(seconds("Shell reload time"), 0.5f, "Value is the base amount which then decreases with attack speed.", false);
		public static Entry hasDamageFalloff = entries.Init("Damage Falloff", true, "Does damage decrease over range?", false);
		public static Entry maxRange = entries.Init("Max attack range", 64f, "Normally Risk of Rain 2 uses '200' as the default max range for a bullet, but we're here for fun right?", true);
		public static Entry maxSpread = entries.Init("Max Spread", 3f, "How far a bullet deviates from the crosshair. Pro Tip: One bullet will always fire down the center.", false);
		/// <summary>
		/// The literal 9 makes this an int entry, which matches the Entry.get&lt;int&gt; call in
		/// Constants.Shotgun. Writing 9f here would make that read throw.
		/// </summary>
		public static Entry pelletCount = entries.Init("Pellet count", 9, "How many bullets are fired per shot.", false);
		/// <summary>
		/// Also an int entry. Apart from the max range, it is the only shotgun setting that
		/// requires a restart.
		/// </summary>
		public static Entry maxAmmo = entries.Init("Max ammo", 6, "The maximum amount of ammo in her weapon at any given point.", true);
    }
}
