using RoR2;
using UnityEngine;

namespace M4A1Mod.Modules.Characters
{
    /// <summary>
    /// A playable character: the body plus its character select display and SurvivorDef. The
    /// subclass calls the other Initialize steps after base.InitializeCharacter().
    /// </summary>
    public abstract class SurvivorBase<T> : CharacterBase<T> where T : SurvivorBase<T>
    {
        public abstract string masterName { get; }
        public abstract string displayPrefabName { get; }

        /// <summary>
        /// Prefix of the survivor's tokens: NAME, DESCRIPTION, OUTRO_FLAVOR and OUTRO_FAILURE.
        /// </summary>
        public abstract string survivorTokenPrefix { get; }

        /// <summary>
        /// Null means the survivor is available from the start.
        /// </summary>
        public abstract UnlockableDef characterUnlockableDef { get; }

        public abstract GameObject displayPrefab { get; protected set; }

        public override void InitializeCharacter()
        {
            base.InitializeCharacter();

            displayPrefab = Prefabs.CreateDisplayPrefab(assetBundle.LoadAsset<GameObject>(modelPrefabName), displayPrefabName, customRendererInfos);

            InitializeSurvivor();
        }

        protected virtual void InitializeSurvivor()
        {
            BodyInfo info = bodyInfo;

            SurvivorDef survivorDef = ScriptableObject.CreateInstance<SurvivorDef>();
            survivorDef.cachedName = bodyPrefab.name.Replace("Body", "");
            survivorDef.bodyPrefab = bodyPrefab;
            survivorDef.displayPrefab = displayPrefab;
            survivorDef.primaryColor = info.bodyColor;

            survivorDef.displayNameToken = survivorTokenPrefix + "NAME";
            survivorDef.descriptionToken = survivorTokenPrefix + "DESCRIPTION";
            survivorDef.outroFlavorToken = survivorTokenPrefix + "OUTRO_FLAVOR";
            survivorDef.mainEndingEscapeFailureFlavorToken = survivorTokenPrefix + "OUTRO_FAILURE";

            survivorDef.desiredSortPosition = info.sortPosition;
            survivorDef.unlockableDef = characterUnlockableDef;

            Content.AddSurvivorDef(survivorDef);
        }

        public abstract void InitializeEntityStateMachines();
        public abstract void InitializeSkills();
        public abstract void InitializeSkins();
        public abstract void InitializeCharacterMaster();
    }
}
