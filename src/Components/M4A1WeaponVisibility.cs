/*
 * Shows the weapon model, animator layer and "inactive" objects that match the body's primary
 * skill. A static table, keyed by skill name, lists each weapon's layer, the child objects shown
 * while it is equipped, and the objects shown only when it is the base skill but not the equipped
 * one. UpdateBody walks every entry, so in one pass it turns on the equipped weapon and turns off
 * all the others. Start runs it once, and other code can call it again. While a CustomEmotesAPI
 * emote plays, no weapon counts as current or base.
 */
using RoR2;
using System.Collections.Generic;
using UnityEngine;
using System.Linq;
using static M4A1Mod.Survivors.M4A1.SkillDefs;

namespace M4A1Mod.Survivors.M4A1.Components {
    internal class M4A1WeaponVisibility : MonoBehaviour {
        private class WeaponState {
            public string bodyAnimation = "";
            public string[] visibleObjects = new string[0];
            public string[] hiddenObjects = new string[0];
        }

        // Cant store string reference, is of type SkillName instead
        // Use skillDef.skillName
        private static readonly Dictionary<string, WeaponState> weaponStates;
        /// <summary>
        /// Safe to read here because the static constructor fills weaponStates before any instance
        /// is created.
        /// </summary>
        private readonly string[] weaponSkillNames = weaponStates.Keys.ToArray();

        static M4A1WeaponVisibility() {
            // Keyed by each skill def's skillName. The particle cannon and minigun have no hidden
            // objects, so nothing of theirs shows when they are not equipped.
            weaponStates = new Dictionary<string, WeaponState>() { { assaultRifle.skillName, new WeaponState() {
                bodyAnimation = "Body",
                visibleObjects = new string[] { "M4A1S_CS2" },
                hiddenObjects = new string[] { "M4A1S_CS2 (Inactive)" }
            } }, { shotgun.skillName, new WeaponState() {
                bodyAnimation = "Body",
                visibleObjects = new string[] { "Shotgun" },
                hiddenObjects = new string[] { "Shotgun (Inactive)" }
            } }, { particleCannon.skillName, new WeaponState() {
                bodyAnimation = "Body, Particle Cannon",
                visibleObjects = new string[] { "Particle Cannon (Open)" }
            } }, { minigun.skillName, new WeaponState() {
                bodyAnimation = "Body, Minigun",
                visibleObjects = new string[] { "Minigun", "Minigun Barrel" }
            } } };
        }

        public void Start() {
            CharacterBody body = GetComponent<CharacterBody>();

            if(body != null) {
                UpdateBody(body);
            }
        }

        // Couldnt figure out how to access the existing one
        public bool IsEmoting(CharacterBody body) {
            // A missing model or BoneMapper counts as not emoting, through the "none" default.
            Transform transform = body?.modelLocator?.modelTransform;
            BoneMapper boneMapper = transform ? transform.GetComponentInChildren<BoneMapper>() : null;
            string currentClipName = boneMapper != null ? boneMapper.currentClipName : "none";

            return currentClipName != "none";
        }

        public void UpdateBody(CharacterBody body) {
            Transform transform = body?.modelLocator?.modelTransform;
            if(transform == null) return;

            Animator currentAnimator = transform.GetComponent<Animator>();
            ChildLocator childLocator = transform.GetComponent<ChildLocator>();
            // The && short-circuits, so IsEmoting only runs when the emotes plugin is present.
            bool isEmoting = Utils.PluginAvailability.CustomEmotesAPI && IsEmoting(body);
            GenericSkill primary = body?.skillLocator?.primary;

            if(primary != null) {
                foreach(string skillName in weaponSkillNames) {
                    WeaponState weaponState = weaponStates[skillName];
                    // For example, with the assault rifle as the base skill and the shotgun
                    // equipped, "Shotgun" is shown, "M4A1S_CS2" is hidden and "M4A1S_CS2
                    // (Inactive)" is shown.
                    bool isCurrentWeapon = skillName == primary.skillDef.skillName && !isEmoting;
                    bool isBaseWeapon = skillName == primary.baseSkill.skillName && !isEmoting;
                    Log.DebugConditional($"{skillName}, isCurrent: {(isCurrentWeapon ? "yes" : "no")}, isBaseWeapon: {(isBaseWeapon ? "yes" : "no")}", Log.DebugLevel.ReallySpammy);

                    currentAnimator.SetLayerWeight(currentAnimator.GetLayerIndex(weaponState.bodyAnimation), isCurrentWeapon ? 1 : 0);

                    foreach(string visibleObject in weaponState.visibleObjects) {
                        childLocator.FindChildGameObject(visibleObject)?.SetActive(isCurrentWeapon);
                    }

                    foreach(string hiddenObject in weaponState.hiddenObjects) {
                        childLocator.FindChildGameObject(hiddenObject)?.SetActive(isBaseWeapon && !isCurrentWeapon);
                    }
                }

                // Shown only while no override is in place, judged by comparing the equipped skill
                // index with the base skill index.
                childLocator.FindChildGameObject("Particle Cannon")?.SetActive(primary.baseSkill.skillIndex == primary.skillDef.skillIndex);
            }
        }
    }
}
