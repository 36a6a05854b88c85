/*
 * Declares the particle cannon's settings under its own section. Every call omits restartRequired,
 * so each one takes the default false. Damage is given as percentages (1000 for a direct hit, 500
 * for splash), while range, radius, force and the pierce toggle are raw values.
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
    static class ParticleCannon
    {
		private static readonly Entries entries = new Entries(SectionNames.ParticleCannon);
		public static Entry equipDuration = entries.Init(seconds("Equip Duration"), 8f, "");
		public static Entry equipCooldown = entries.Init(seconds("Cooldown"), 40f, "");
		public static Entry fireInterval = entries.Init(seconds("Attack Interval"), 1.7f, "Value is the base amount which then decreases with attack speed.");
		public static Entry directDamageCoefficient = entries.Init(percentage("Direct Damage"), 1000f, "");
		public static Entry splashDamageCoefficient = entries.Init(percentage("Splash Damage"), 500f, "");
		public static Entry procCoefficient = entries.Init("Proc Coefficient", 1f, "");
		public static Entry range = entries.Init("Attack Range", 1048576f, "Normally Risk of Rain 2 uses '200' as the default max range for a bullet, but we're here for fun right?");
		public static Entry hasDamageFalloff = entries.Init("Damage Falloff", false, "Does damage decrease over range?");

		public static Entry damageRadius = entries.Init("Splash Radius", 8f, "");
		public static Entry selfForce = entries.Init("Self-knockback Force", 500f, "The knockback M4A1 experiences while firing this weapon.");
		/// <summary>
		/// Acts as a multiplier on the self-knockback force while airborne. With the defaults that
		/// gives 500 × 7 = 3500.
		/// </summary>
		public static Entry selfForceAirMultiplier = entries.Init("Self-knockback Air Force multiplier", 7f, "Multiplies with the self force if M4A1 is in the air.");
		public static Entry piercing = entries.Init("Pierces enemies", true, "Will this weapon pierce enemies? Each enemy it passes through also creates splash damage.");
	}
}
