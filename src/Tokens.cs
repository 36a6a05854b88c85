/*
 * Registers every display string for the survivor by calling Modules.Language.Add once per key,
 * each key built from M4A1Survivor.M4A1_PREFIX plus a suffix. Small helpers wrap text in rich text
 * style tags so names, numbers and keywords render in the game's colors, and conditionalText drops
 * or swaps words based on boolean constants. Skill descriptions interpolate values from Constants
 * when AddTokens runs, so the text shows the constants as they stand at that moment. Init simply
 * calls AddTokens.
 */
using System;

namespace M4A1Mod.Survivors.M4A1
{
    public static class Tokens
    {
        /// <summary>
        /// Keyword titles; the same words also appear as literal text ("Networking.", "Booting.")
        /// in the skill descriptions below, so renaming one means changing the other by hand.
        /// </summary>
        private const string dummiesUsesTogether = "Networking";
        private const string disabledByRespawnSickness = "Booting";

        public static void Init()
        {
            AddTokens();
        }

        #region Utils

        /// <summary>
        /// Wraps text in a named style tag, e.g. styleText("250", "cIsDamage") gives
        /// "&lt;style=cIsDamage&gt;250&lt;/style&gt;". The type string is inserted as given.
        /// </summary>
        private static string styleText(string text, string type)
        {
            return $"<style={type}>{text}</style>";
        }

        /// <summary>
        /// The float overloads use float.ToString() with the current culture, so a value of 1.5 can
        /// render as "1,5" where the decimal separator is a comma. Only damage and utility have
        /// float overloads; int arguments convert implicitly to float and land here too.
        /// </summary>
        private static string isDamage(string text) => styleText(text, "cIsDamage");
        private static string isDamage(float text) => styleText(text.ToString(), "cIsDamage");
        private static string isUtility(string text) => styleText(text, "cIsUtility");
        private static string isUtility(float text) => styleText(text.ToString(), "cIsUtility");
        private static string isHealing(string text) => styleText(text, "cIsHealing");
        private static string isDeath(string text) => styleText(text, "cDeath");
        private static string isEvent(string text) => styleText(text, "cEvent");
        private static string isKeyword(string text) => styleText(text, "cKeywordName");

        /// <summary>
        /// Returns text when show is true, otherwise the fallback, which defaults to empty. With
        /// ParticleCannon.pierces false, "a {piercing} blast" loses the word; passing otherwise, as
        /// the dummy link text does, swaps "syncs" for "inherits" instead.
        /// </summary>
        private static string conditionalText(string text, bool show, string otherwise = "")
        {
            return show ? text : otherwise;
        }

        #endregion

        /// <summary>
        /// Builds the long description and lore strings first, then adds tokens grouped by region.
        /// Percentages print 100 times each coefficient, e.g. a damage constant of 0.75 shows as
        /// "75% damage".
        /// </summary>
        public static void AddTokens()
        {
            #region NEWLINES
            // Two newlines give a blank line between paragraphs of the description and lore.
            string newLines = Environment.NewLine + Environment.NewLine;
            #endregion

            // Each "< ! >" line is one bullet, and every line, including the last, ends with the
            // blank-line separator.
            string description = "M4A1 commands an elite force of her own, storming opportunities to overwhelm enemies with sheer firepower. Strategic positioning and effective tactics are key to seizing the advantage.<color=#CCD3E0>" + newLines +
                                "< ! > Wields an M4A1 carbine, providing well-rounded offensive capability." + newLines +
                                "< ! > Can swap her rifle to a Particle Cannon to dispatch tough enemies and groups alike with devastating impact." + newLines +
                                "< ! > Can excel in some situations through the utility of her chosen grenades." + newLines +
                                "< ! > Deploy dummy replicas of herself to multiply her fighting force and endurance." + newLines;

            // The quoted lines are colored through the healing, death and event styles inside the
            // single lore string rather than stored as separate tokens.
            string lore = "A cutting-edge Tactical Doll (T-Doll) designed for precision, adaptability, and leadership, M4A1 used to command an autonomous group of elite T-Dolls as the squad leader of the Antirain Team." + newLines +
                                isHealing("As long as we live, the future will have endless possibilities. Even if our physical forms are lost, we will still meet again some day.\"") + newLines +
                                "Despite being constructed for warfare, the special makeup of her neural cloud has made her naturally kind; causing her to become rather unreliable and indecisive, and thus regularly experiences the sacrifices of her comrades in her place." + newLines +
                                "Unlike other T-Dolls, she is unable to back up her own memories, rendering her effectively mortal. And yet, she will choose to put herself in grave danger if it means that it will save her allies." + newLines +
                                isDeath("\"You never hesitate to save others. What bothers you is the sacrifices that others make for you. You only ever step into the dark yourself so that everyone else can bask in the light.\"") + newLines +
                            "To create a world where Antirain Team and the Commander survive, she has chosen to abandon her physical form and memories to merge into Zion, where she is connected to every timeline. " + newLines +
                            isEvent("\"It all began with her...and it will all end with her.\"");

            #region General
            // NAME and SUBTITLE are the keys bodyInfo references in M4A1Survivor, so their
            // suffixes must stay as written.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "NAME", "M4A1");
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "DESCRIPTION", description);
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "SUBTITLE", "Leader of the Antirain Team");
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "LORE", lore);
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "OUTRO_FLAVOR", "..and so she left, still on her quest for vengeance.");
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "OUTRO_FAILURE", "..and so she vanished, the hope of the future lost along with her existence.");
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "SURVIVOR_POD_EXIT", "Deploy M4A1");
            #endregion

            #region Skins
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "MASTERY_SKIN_NAME", "Alternate");
            #endregion

            #region Passive
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "PASSIVE_NAME", "Dummy Network");
            // The invincibility time goes through the float overload, while the sickness time is
            // styled together with the word "seconds", so the two colored spans cover different
            // text.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "PASSIVE_DESCRIPTION", $"If the main M4A1 dies, she attempts to {isDamage("take control")} of one of her dummy links.{Environment.NewLine}" +
                                                                                $"Gain {isDamage(Constants.DummyLink.Passive.respawnInvincibilityTime)} seconds of {isUtility("respawn invincibility")}, but also {isDeath("Respawn Sickness")} for {isDamage($"{Constants.DummyLink.Passive.respawnSicknessTime} seconds")}."
                                                                                );
            #endregion

            #region Primary
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "ASSAULT_RIFLE_NAME", "M4A1 Carbine");
            // Shows the player's and the dummy links' damage side by side; with dummyPercentDamage
            // at 0.5, say, the second figure reads "50% damage". Magazine size and reload time
            // print their raw constant values.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "ASSAULT_RIFLE_DESCRIPTION", $"{isUtility("Agile.")} Fires bullets from her rifle, each dealing {isDamage($"{100 * Constants.AssaultRifle.damage}% damage")}. Dummy links instead deal {isDamage($"{100 * Constants.AssaultRifle.dummyPercentDamage}% damage")}.{Environment.NewLine}" +
                                                                                                    $"Carries {isDamage($"{Constants.AssaultRifle.maxAmmo} rounds")} per magazine, and reloads after {isDamage($"{Constants.AssaultRifle.reloadTime} seconds")}.");

            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "SHOTGUN_NAME", "Benelli M4");
            // Per-shot damage prints as pellets times percent, e.g. 8 pellets at 0.6 gives "8x60%
            // damage"; the reload sentence shows the delay before reloading starts and then the
            // time per shell.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "SHOTGUN_DESCRIPTION", $"{isUtility("Agile.")} Fires volleys of bullets per shot, dealing {isDamage($"{Constants.Shotgun.pelletCount}x{100 * Constants.Shotgun.damage}% damage")}. Dummy links instead deal {isDamage($"{Constants.Shotgun.pelletCount}x{100 * Constants.Shotgun.dummyPercentDamage}% damage")}.{Environment.NewLine}" +
                                                                                    $"Carries up to {isDamage($"{Constants.Shotgun.maxAmmo} rounds")}. After {isDamage($"{Constants.Shotgun.startReloadTime} seconds")}, each shell takes {isDamage($"{Constants.Shotgun.shellReloadTime} seconds")} to chamber.");
            #endregion

            #region Secondary
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "PARTICLE_CANNON_NAME", "Particle Cannon");
            // The piercing adjective appears only when ParticleCannon.pierces is true; direct and
            // splash coefficients are printed separately.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "PARTICLE_CANNON_DESCRIPTION", $"Unleashes a {conditionalText(isDamage("piercing"), Constants.ParticleCannon.pierces)} blast from the particle cannon, dealing {isDamage($"{100 * Constants.ParticleCannon.directDamageCoefficient}% direct damage")} and {isDamage($"{100 * Constants.ParticleCannon.splashDamageCoefficient}% splash damage")}.");

            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "MINIGUN_NAME", "M134 Minigun");
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "MINIGUN_DESCRIPTION", $"Showers a direction in lead, dealing {isDamage($"{100 * Constants.Minigun.damage}% damage")}. {isUtility("Unaffected by attack speed")}, which instead {isDamage("increases its damage")}.");
            #endregion

            #region Utility
            // Shared prefix for all four grenade descriptions: the Networking and Agile tags with
            // one space between them; each description adds its own space after the prefix.
            string utilityCommon = isUtility("Networking.") + " " + isUtility("Agile.");

            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "STUN_GRENADE_NAME", "Stun Grenade");
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "STUN_GRENADE_DESCRIPTION", $"{utilityCommon} {isDamage("Stunning.")} Throws a stun grenade that inflicts a concussion to nearby enemies within range, dealing {isDamage($"{100 * Constants.Grenades.Stun.damageCoefficient}% damage")}.");

            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "EXPLOSIVE_GRENADE_NAME", "High Explosive Grenade");
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "EXPLOSIVE_GRENADE_DESCRIPTION", $"{utilityCommon} Throws a highly explosive grenade that deals {isDamage($"{100 * Constants.Grenades.Explosive.damageCoefficient}% damage")}.");

            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "INCENDIARY_GRENADE_NAME", "Incendiary Grenade");
            // The incendiary text prints the total coefficient over the whole duration, not a
            // per-tick value.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "INCENDIARY_GRENADE_DESCRIPTION", $"{utilityCommon} Throws a grenade that lights an area on fire, dealing a total of {isDamage($"{100 * Constants.Grenades.Incendiary.damageTotalCoefficient}% damage")} over {isDamage($"{Constants.Grenades.Incendiary.duration} seconds")}. {isDamage("Ignites enemies.")}");

            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "SMOKE_GRENADE_NAME", "Smoke Grenade");
            // Smoke prints two timings: the smoke duration through the float overload and the
            // lingering buffDuration inside a styled string.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "SMOKE_GRENADE_DESCRIPTION", $"{utilityCommon} Throws a grenade that deals {isDamage($"{100 * Constants.Grenades.Smoke.damageCoefficient}% splash damage")} and covers the area in smoke for {isDamage(Constants.Grenades.Smoke.duration)} seconds, granting {isUtility("bonus armor and movement speed")} to allies and reducing the same attributes from enemies. The effects linger for {isDamage($"{Constants.Grenades.Smoke.buffDuration} seconds")}.");
            #endregion

            #region Special
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "EQUIP_PARTICLE_CANNON_NAME", "Equip Particle Cannon");
            // The leading Networking tag, whose trailing space sits inside the styled text,
            // appears only when DummyLink.Dummy.copyPowerWeaponUsage is true; Booting always
            // follows. The cannon figures reuse the secondary's constants, so both descriptions
            // change together.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "EQUIP_PARTICLE_CANNON_DESCRIPTION", $"{conditionalText(isUtility("Networking. "), Constants.DummyLink.Dummy.copyPowerWeaponUsage)}{isUtility("Booting.")} Equips a Particle Cannon that lays highly devastating blasts of {conditionalText(isDamage("penetrating"), Constants.ParticleCannon.pierces)} energy, dealing {isDamage($"{100 * Constants.ParticleCannon.directDamageCoefficient}% direct damage")} and {isDamage($"{100 * Constants.ParticleCannon.splashDamageCoefficient}% splash damage")}. Lasts {isDamage($"{Constants.ParticleCannon.equipDuration} seconds")}.");

            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "EQUIP_MINIGUN_NAME", "Equip M134 Minigun");
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "EQUIP_MINIGUN_DESCRIPTION", $"{conditionalText(isUtility("Networking. "), Constants.DummyLink.Dummy.copyPowerWeaponUsage)}{isUtility("Booting.")} Equips an M134 Minigun that showers bullets in her general direction, with each bullet dealing {isDamage($"{100 * Constants.Minigun.damage}% damage")}. Hold sprint to {isUtility("keep the minigun revved")}. Lasts {isDamage($"{Constants.Minigun.equipDuration} seconds")}.");

            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "DUMMY_LINK_NAME", "Dummy Link Reinforcement");
            // keepUpdatingInventory picks between "syncs" and "inherits"; maximumDeployed and
            // forcedCooldown are styled through the numeric overloads.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "DUMMY_LINK_DESCRIPTION", $"{isUtility("Booting.")} Deploys a dummy version of M4A1 that {isUtility($"{conditionalText("syncs", Constants.DummyLink.Dummy.keepUpdatingInventory, "inherits")} most of her items")}.{Environment.NewLine}" +
                                                                                       $"Can control up to {isDamage(Constants.DummyLink.Skill.maximumDeployed)} dummies. Has a {isUtility(Constants.DummyLink.Skill.forcedCooldown)} second cooldown between deployments.");

            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "DUMMY_LINK_SCEPTER_NAME", "Elite Echelon Expansion");
            // The scepter text differs by saying elite and all items, and it has no cooldown
            // sentence.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "DUMMY_LINK_SCEPTER_DESCRIPTION", $"{isUtility("Booting.")} Deploys an {isDamage("elite")} dummy version of M4A1 that {isUtility($"{conditionalText("syncs", Constants.DummyLink.Dummy.keepUpdatingInventory, "inherits")} all of her items")}. Can control up to {isDamage(Constants.DummyLink.Skill.maximumDeployed)} dummies.");
            #endregion

            #region Achievements
            // Achievement keys come from the prefix plus "masteryAchievement"; Unlockables.Init
            // passes the same string as a literal, so the two must stay equal.
            Modules.Language.Add(Modules.Tokens.GetAchievementNameToken(M4A1Survivor.M4A1_PREFIX + "masteryAchievement"), "M4A1: Mastery");
            Modules.Language.Add(Modules.Tokens.GetAchievementDescriptionToken(M4A1Survivor.M4A1_PREFIX + "masteryAchievement"), "As M4A1, beat the game or obliterate on Monsoon.");
            #endregion

            #region Keywords
            // Each keyword token puts the styled title directly before the explanation, with no
            // separator between them.
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "KEYWORD_DUMMIES_USES_TOGETHER", isKeyword(dummiesUsesTogether) + "Dummy Links will also use this skill in sync with the original.");
            Modules.Language.Add(M4A1Survivor.M4A1_PREFIX + "KEYWORD_DISABLED_BY_RESPAWN_SICKNESS", isKeyword(disabledByRespawnSickness) + "This skill is disabled by Respawn Sickness.");
            #endregion
        }
    }
}
