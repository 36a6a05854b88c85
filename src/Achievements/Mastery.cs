/*
 * Registers a mastery achievement and its unlockable for the M4A1 survivor's body, with no
 * prerequisite achievement and a required difficulty coefficient of 3.
 */
using M4A1Mod.Modules;
using M4A1Mod.Modules.Achievements;
using M4A1Mod.Modules.Characters;
using RoR2;

namespace M4A1Mod.Survivors.M4A1.Achievements {
    [RegisterAchievement(identifier, unlockableIdentifier, null, 10, null)]
    public class Mastery : BaseMasteryAchievement {
        public const string identifier = "TORVIFEN_M4A1_masteryAchievement";
        public const string unlockableIdentifier = "TORVIFEN_M4A1_masteryUnlockable";

        public override string RequiredCharacterBody => CharacterBase<M4A1Survivor>.instance.bodyName;

        public override float RequiredDifficultyCoefficient => 3;
    }
}
