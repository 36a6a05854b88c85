using R2API;
using RoR2;
using UnityEngine;

namespace M4A1Mod.Modules
{
    internal static class Skins
    {
        /// <summary>
        /// A skin named and titled by <paramref name="skinName"/> (a language token), showing the
        /// given renderers (copied) on <paramref name="rootObject"/>; a null unlockable means it
        /// is always available.
        /// </summary>
        public static SkinDef CreateSkinDef(string skinName, Sprite skinIcon, CharacterModel.RendererInfo[] rendererInfos, GameObject rootObject, UnlockableDef unlockableDef)
        {
            CharacterModel.RendererInfo[] skinRendererInfos = new CharacterModel.RendererInfo[rendererInfos.Length];
            rendererInfos.CopyTo(skinRendererInfos, 0);

            return R2API.Skins.CreateNewSkinDef(new SkinDefInfo
            {
                Name = skinName,
                NameToken = skinName,
                Icon = skinIcon,
                RootObject = rootObject,
                RendererInfos = skinRendererInfos,
                UnlockableDef = unlockableDef
            });
        }
    }
}
