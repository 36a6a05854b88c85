/*
 * Gathers everything the mod adds into shared static lists during plug-in start-up, then gives it
 * to the game's content manager as one content pack. The Content helpers append to the
 * ContentPacks lists; buffs, unlockables and network sound events are also created by those
 * helpers, and effect defs are de-duplicated by prefab. ContentPacks.Initialize subscribes to
 * collectContentPackProviders. The manager then calls LoadStaticContentAsync, which copies the
 * lists into the pack as arrays, and GenerateContentPackAsync, which copies that pack to the
 * output. Anything added after the copy is not in the pack.
 */
using RoR2;
using RoR2.ContentManagement;
using RoR2.Skills;
using System;
using System.Collections;
using System.Collections.Generic;
using UnityEngine;

namespace M4A1Mod.Modules
{
    /// <summary>
    /// Collects everything the mod adds; ContentPacks hands it to the game when the content
    /// manager loads content packs, so all of it must be added before then (i.e. during Awake).
    /// </summary>
    internal static class Content
    {
        /// <summary>
        /// Unlike AddEffectDef, this and the other plain Add helpers do not check for repeats, so
        /// the same object added twice is listed twice.
        /// </summary>
        public static void AddCharacterBodyPrefab(GameObject bodyPrefab)
        {
            ContentPacks.bodyPrefabs.Add(bodyPrefab);
        }

        public static void AddMasterPrefab(GameObject masterPrefab)
        {
            ContentPacks.masterPrefabs.Add(masterPrefab);
        }

        public static void AddProjectilePrefab(GameObject projectilePrefab)
        {
            ContentPacks.projectilePrefabs.Add(projectilePrefab);
        }

        public static void AddSurvivorDef(SurvivorDef survivorDef)
        {
            ContentPacks.survivorDefs.Add(survivorDef);
        }

        public static void AddSkillDef(SkillDef skillDef)
        {
            ContentPacks.skillDefs.Add(skillDef);
        }

        public static void AddSkillFamily(SkillFamily skillFamily)
        {
            ContentPacks.skillFamilies.Add(skillFamily);
        }

        public static void AddEntityState(Type entityState)
        {
            ContentPacks.entityStates.Add(entityState);
        }

        /// <summary>
        /// A second def for a prefab that is already listed is ignored.
        /// </summary>
        public static void AddEffectDef(EffectDef effectDef)
        {
            // Defs are matched by prefab reference. With two defs built from one prefab, only the
            // first added is kept.
            if (ContentPacks.effectDefs.Exists(def => def.prefab == effectDef.prefab))
            {
                return;
            }

            ContentPacks.effectDefs.Add(effectDef);
        }

        public static BuffDef CreateAndAddBuff(string buffName, Sprite buffIcon, Color buffColor, bool canStack, bool isDebuff)
        {
            // Buff definitions are ScriptableObject assets, so they are made with CreateInstance
            // rather than new.
            BuffDef buffDef = ScriptableObject.CreateInstance<BuffDef>();
            buffDef.name = buffName;
            buffDef.iconSprite = buffIcon;
            buffDef.buffColor = buffColor;
            buffDef.canStack = canStack;
            buffDef.isDebuff = isDebuff;

            ContentPacks.buffDefs.Add(buffDef);
            return buffDef;
        }

        public static UnlockableDef CreateAndAddUnlockbleDef(string identifier, string nameToken, Sprite achievementIcon)
        {
            UnlockableDef unlockableDef = ScriptableObject.CreateInstance<UnlockableDef>();
            unlockableDef.cachedName = identifier;
            unlockableDef.nameToken = nameToken;
            unlockableDef.achievementIcon = achievementIcon;

            // The def is returned so the caller can reference it, for example as a survivor's
            // unlock requirement.
            ContentPacks.unlockableDefs.Add(unlockableDef);
            return unlockableDef;
        }

        public static NetworkSoundEventDef CreateAndAddNetworkSoundEventDef(string eventName)
        {
            NetworkSoundEventDef networkSoundEventDef = ScriptableObject.CreateInstance<NetworkSoundEventDef>();
            // akId is the sound engine's ID hashed from the event name, so the name and the ID
            // both refer to the same event.
            networkSoundEventDef.akId = AkSoundEngine.GetIDFromString(eventName);
            networkSoundEventDef.eventName = eventName;

            ContentPacks.networkSoundEventDefs.Add(networkSoundEventDef);
            return networkSoundEventDef;
        }
    }

    /// <summary>
    /// The mod's content pack provider: Initialize registers it with the game's content manager.
    /// </summary>
    internal class ContentPacks : IContentPackProvider
    {
        /// <summary>
        /// These lists are shared by the Content helpers and the provider. They keep their contents
        /// for the whole process, and the pack reads them only once.
        /// </summary>
        public static List<GameObject> bodyPrefabs = new List<GameObject>();
        public static List<GameObject> masterPrefabs = new List<GameObject>();
        public static List<GameObject> projectilePrefabs = new List<GameObject>();
        public static List<SurvivorDef> survivorDefs = new List<SurvivorDef>();
        public static List<UnlockableDef> unlockableDefs = new List<UnlockableDef>();
        public static List<SkillFamily> skillFamilies = new List<SkillFamily>();
        public static List<SkillDef> skillDefs = new List<SkillDef>();
        public static List<Type> entityStates = new List<Type>();
        public static List<BuffDef> buffDefs = new List<BuffDef>();
        public static List<EffectDef> effectDefs = new List<EffectDef>();
        public static List<NetworkSoundEventDef> networkSoundEventDefs = new List<NetworkSoundEventDef>();

        private readonly ContentPack contentPack = new ContentPack();

        public string identifier => M4A1Plugin.GUID;

        public void Initialize()
        {
            // Each call adds another subscriber that registers this instance, so Initialize is
            // called once, from Awake.
            ContentManager.collectContentPackProviders += addContentPackProvider => addContentPackProvider(this);
        }

        public IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args)
        {
            contentPack.identifier = identifier;
            // Each list is copied as an array. An empty list adds nothing to its pack field.
            contentPack.bodyPrefabs.Add(bodyPrefabs.ToArray());
            contentPack.masterPrefabs.Add(masterPrefabs.ToArray());
            contentPack.projectilePrefabs.Add(projectilePrefabs.ToArray());
            contentPack.survivorDefs.Add(survivorDefs.ToArray());
            contentPack.unlockableDefs.Add(unlockableDefs.ToArray());
            contentPack.skillFamilies.Add(skillFamilies.ToArray());
            contentPack.skillDefs.Add(skillDefs.ToArray());
            contentPack.entityStateTypes.Add(entityStates.ToArray());
            contentPack.buffDefs.Add(buffDefs.ToArray());
            // Prefabs whose EffectComponent was removed after loading (buff visuals kept alive by
            // their owner) are no longer effects, so they are left out of the effect catalog.
            contentPack.effectDefs.Add(effectDefs.FindAll(def => def.prefab && def.prefab.GetComponent<EffectComponent>()).ToArray());
            contentPack.networkSoundEventDefs.Add(networkSoundEventDefs.ToArray());

            // All the work is done synchronously, so progress is reported as complete and the
            // iterator ends after its first step.
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args)
        {
            // Copying from the pack built in LoadStaticContentAsync means this step relies on that
            // one having run first.
            ContentPack.Copy(contentPack, args.output);
            args.ReportProgress(1f);
            yield break;
        }

        public IEnumerator FinalizeAsync(FinalizeAsyncArgs args)
        {
            // There is nothing to finalize, so completion is reported at once.
            args.ReportProgress(1f);
            yield break;
        }
    }
}
