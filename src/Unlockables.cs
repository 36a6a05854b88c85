/*
 * Holds character and mastery skin unlockable defs as static fields; Init creates only the mastery
 * one, loading its icon from the survivor's bundle, and its literal token strings repeat
 * M4A1_PREFIX.
 */
using UnityEngine;

namespace M4A1Mod.Survivors.M4A1
{
    public static class Unlockables
    {
        public static RoR2.UnlockableDef characterUnlockableDef = null;
        public static RoR2.UnlockableDef masterySkinUnlockableDef = null;

        public static void Init()
        {
            masterySkinUnlockableDef = Modules.Content.CreateAndAddUnlockbleDef(
                "TORVIFEN_M4A1_masteryUnlockable", Modules.Tokens.GetAchievementNameToken("TORVIFEN_M4A1_masteryAchievement"),
                Modules.Characters.CharacterBase<M4A1Survivor>.instance.assetBundle.LoadAsset<Sprite>(Constants.Misc.characterAchievementIconName));
        }
    }
}
