using RoR2;
using UnityEngine;

namespace M4A1Mod.Modules.Characters
{
    /// <summary>
    /// Builds a character's body prefab from its asset bundle model. Subclasses name the assets
    /// and hold the built objects.
    /// </summary>
    public abstract class CharacterBase<T> where T : CharacterBase<T>
    {
        public static T instance { get; private set; }

        public abstract string assetBundleName { get; }
        public abstract string bodyName { get; }
        public abstract string modelPrefabName { get; }

        public abstract BodyInfo bodyInfo { get; }
        public abstract CustomRendererInfo[] customRendererInfos { get; }
        public abstract ItemDisplaysBase itemDisplays { get; }

        public abstract AssetBundle assetBundle { get; protected set; }
        public abstract GameObject bodyPrefab { get; protected set; }
        public abstract CharacterBody prefabCharacterBody { get; protected set; }
        public abstract GameObject characterModelObject { get; protected set; }
        public abstract CharacterModel prefabCharacterModel { get; protected set; }

        public virtual void Initialize()
        {
            instance = this as T;
            assetBundle = MyAssets.LoadAssetBundle(assetBundleName);

            InitializeCharacter();
        }

        /// <summary>
        /// Body prefab (model, stats, renderers, hurt box, item displays), added to Content.
        /// </summary>
        public virtual void InitializeCharacter()
        {
            GameObject modelPrefab = assetBundle.LoadAsset<GameObject>(modelPrefabName);

            bodyPrefab = Prefabs.CreateBodyPrefab(modelPrefab, bodyInfo);
            prefabCharacterBody = bodyPrefab.GetComponent<CharacterBody>();
            characterModelObject = bodyPrefab.GetComponent<ModelLocator>().modelTransform.gameObject;

            prefabCharacterModel = Prefabs.SetupCharacterModel(characterModelObject, prefabCharacterBody, customRendererInfos);
            Prefabs.SetupHurtBoxGroup(bodyPrefab, characterModelObject);

            InitializeItemDisplays();

            Content.AddCharacterBodyPrefab(bodyPrefab);
        }

        /// <summary>
        /// The rules are set right away, so they may only use content that exists during Awake.
        /// </summary>
        protected virtual void InitializeItemDisplays()
        {
            ItemDisplayRuleSet itemDisplayRuleSet = ScriptableObject.CreateInstance<ItemDisplayRuleSet>();
            itemDisplayRuleSet.name = "idrs" + bodyName;

            itemDisplays?.SetItemDisplays(itemDisplayRuleSet);

            prefabCharacterModel.itemDisplayRuleSet = itemDisplayRuleSet;
        }
    }
}
