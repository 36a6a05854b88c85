/*
 * Declares the minigun's settings under its own section and, separately, the mod-wide debug level.
 * Minigun can be instantiated, but every setting is static. Its entries are therefore bound once
 * at type initialization, however many instances exist.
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
    class Minigun
    {
        public Minigun() { }
		private static readonly Entries entries = new Entries(SectionNames.Minigun);
        public static Entry damage = entries.Init(percentage("Damage"), 80f, "", false);
		public static Entry procCoefficient = entries.Init("Proc Coefficient", 1f, "", false);
		public static Entry fireInterval = entries.Init(seconds("Fire Interval"), 0.1f, "Value is the base amount which then decreases with attack speed. Attack speeds below 100% do not affect this value.", false);
		/// <summary>
		/// Along with the cooldown, this is one of only two minigun settings passed restartRequired
		/// as true.
		/// </summary>
		public static Entry maxRange = entries.Init("Max Range", 64f, "", true);
		public static Entry hasDamageFalloff = entries.Init("Damage Falloff", true, "Does damage decrease over range?", false);
		/// <summary>
		/// An int entry (default 4), so it must be read with Entry.get&lt;int&gt;. The volley end
		/// count below is an int entry as well.
		/// </summary>
		public static Entry pelletsPerVolley = entries.Init("Bullets per Volley", 4, "Think of it as it working this way because the minigun shoots so fast.", false);
		public static Entry volleyEndCount = entries.Init("Volley End Count", 4, "How many shots M4A1 will fire from her Minigun when it runs out. Increases with attack speed.", false);
		public static Entry minBulletSpread = entries.Init("Min bullet spread", 0f, "Minimum distance from the crosshair in any direction.", false);
		public static Entry maxBulletSpread = entries.Init("Max bullet spread", 5f, "Maximum distance from the crosshair in any direction.", false);

		public static Entry windupTime = entries.Init(seconds("Wind-up time"), 0.8f, "Time taken before the minigun can shoot. Don't stop firing now!", false);
		public static Entry equipDuration = entries.Init(seconds("Equip duration"), 12f, "How long M4A1 can use the minigun before it runs out.", false);
		public static Entry equipCooldown = entries.Init(seconds("Cooldown"), 50f, "Cooldown before M4A1 can equip the minigun again.", true);
		public static Entry selfForce = entries.Init("Self-knockback", 40f, "The knockback M4A1 experiences while firing this weapon.", false);
		/// <summary>
		/// Acts as a multiplier rather than a force. With the defaults, airborne self-knockback is
		/// 40 × 4 = 160.
		/// </summary>
		public static Entry selfForceAirMultiplier = entries.Init("Self-Knockback Air Multiplier", 4f, "Multiplies with the self force if M4A1 is in the air.", false);
		public static Entry sprintSpeedDecrease = entries.Init("Sprint Speed Multiplier Decrease", 0.3f, "Reduce sprint speed multiplier by this much while having the minigun out. For reference, the default sprint multiplier is 1.45.", false);
	}

	public static class Mod
    {
        /// <summary>
        /// Holds a raw ConfigEntry&lt;int&gt; rather than an Entry wrapper, so it is read through
        /// its Value property and Entry.get cannot take it. It is bound directly by BindAndOptions
        /// during Mod's type initialization, outside any Entries list.
        /// </summary>
        public static ConfigEntry<int> debugLevel = M4A1Mod.Modules.Config.BindAndOptions(SectionNames.Mod, "Debug Level", 0, "Only useful for the developer(s?) of this mod. Setting this any higher than zero will make these messages visible.");
	}
}
