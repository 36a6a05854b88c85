// Stand-in for the game's content loading (RoR2.ContentManagement) and catalogs (RoR2): content pack
// providers are collected and run, then every catalog is filled and hands out indices. The game's
// own items, buffs and elite buffs are in them too.
using System;
using System.Collections;
using System.Collections.Generic;
using System.Linq;
using RoR2.ContentManagement;
using RoR2.Skills;
using UnityEngine;

namespace RoR2.ContentManagement
{
    public class NamedAssetCollection<T>
    {
        readonly List<T> items = new List<T>();
        public void Add(T[] newItems) => items.AddRange(newItems);
        public T[] ToArray() => items.ToArray();
    }

    public class ContentPack
    {
        public string identifier;
        public NamedAssetCollection<GameObject> bodyPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> masterPrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<GameObject> projectilePrefabs = new NamedAssetCollection<GameObject>();
        public NamedAssetCollection<SurvivorDef> survivorDefs = new NamedAssetCollection<SurvivorDef>();
        public NamedAssetCollection<UnlockableDef> unlockableDefs = new NamedAssetCollection<UnlockableDef>();
        public NamedAssetCollection<SkillDef> skillDefs = new NamedAssetCollection<SkillDef>();
        public NamedAssetCollection<SkillFamily> skillFamilies = new NamedAssetCollection<SkillFamily>();
        public NamedAssetCollection<Type> entityStateTypes = new NamedAssetCollection<Type>();
        public NamedAssetCollection<BuffDef> buffDefs = new NamedAssetCollection<BuffDef>();
        public NamedAssetCollection<ItemDef> itemDefs = new NamedAssetCollection<ItemDef>();
        public NamedAssetCollection<EquipmentDef> equipmentDefs = new NamedAssetCollection<EquipmentDef>();
        public NamedAssetCollection<EffectDef> effectDefs = new NamedAssetCollection<EffectDef>();
        public NamedAssetCollection<NetworkSoundEventDef> networkSoundEventDefs = new NamedAssetCollection<NetworkSoundEventDef>();

        public static void Copy(ContentPack from, ContentPack to)
        {
            foreach (var f in typeof(ContentPack).GetFields().Where(f => f.FieldType.IsGenericType))
            {
                var source = f.GetValue(from);
                var items = (Array)source.GetType().GetMethod("ToArray").Invoke(source, null);
                f.FieldType.GetMethod("Add").Invoke(f.GetValue(to), new object[] { items });
            }
        }
    }

    public class LoadStaticContentAsyncArgs
    {
        public void ReportProgress(float progress) { }
    }
    public class GetContentPackAsyncArgs
    {
        public ContentPack output = new ContentPack();
        public void ReportProgress(float progress) { }
    }
    public class FinalizeAsyncArgs
    {
        public void ReportProgress(float progress) { }
    }

    public interface IContentPackProvider
    {
        string identifier { get; }
        IEnumerator LoadStaticContentAsync(LoadStaticContentAsyncArgs args);
        IEnumerator GenerateContentPackAsync(GetContentPackAsyncArgs args);
        IEnumerator FinalizeAsync(FinalizeAsyncArgs args);
    }

    public static class ContentManager
    {
        public delegate void AddContentPackProviderDelegate(IContentPackProvider provider);
        public static event Action<AddContentPackProviderDelegate> collectContentPackProviders;
        public static readonly List<ContentPack> contentPacks = new List<ContentPack>();

        static void Run(IEnumerator routine)
        {
            var stack = new Stack<IEnumerator>();
            stack.Push(routine);
            while (stack.Count > 0)
            {
                if (!stack.Peek().MoveNext()) { stack.Pop(); continue; }
                if (stack.Peek().Current is IEnumerator nested) stack.Push(nested);
            }
        }

        /// <summary>Collects the providers, runs each, and fills the catalogs with the game's own
        /// content and every pack.</summary>
        public static void LoadContent()
        {
            var providers = new List<IContentPackProvider>();
            collectContentPackProviders?.Invoke(providers.Add);
            // Each provider runs through all three steps, synchronously and with progress ignored,
            // before the next one starts. The game's ContentManager loads providers asynchronously
            // instead.
            foreach (var provider in providers)
            {
                Run(provider.LoadStaticContentAsync(new LoadStaticContentAsyncArgs()));
                var args = new GetContentPackAsyncArgs();
                Run(provider.GenerateContentPackAsync(args));
                Run(provider.FinalizeAsync(new FinalizeAsyncArgs()));
                args.output.identifier = provider.identifier;
                contentPacks.Add(args.output);
            }
            Catalogs.Fill(contentPacks);
        }
    }
}

namespace RoR2
{
    public enum BuffIndex { None = -1 }
    public enum ItemIndex { None = -1 }
    public enum EquipmentIndex { None = -1 }
    public enum UnlockableIndex { None = -1 }
    public enum NetworkSoundEventIndex { Invalid = -1 }
    public enum SurvivorIndex { None = -1 }
    /// <summary>
    /// This stub has only two tiers, so Tier3 is 1 here. In the game, Tier2 lies between them and
    /// Tier3 is 2, so stored tier numbers differ.
    /// </summary>
    public enum ItemTier { Tier1, Tier3 }

    public class BuffDef : ScriptableObject
    {
        public Sprite iconSprite;
        public Color buffColor = Color.white;
        public bool canStack;
        public bool isDebuff;
        public EliteDef eliteDef;
        public BuffIndex buffIndex { get; set; } = BuffIndex.None;
    }

    public class EliteDef : ScriptableObject { }

    public class ItemDef : ScriptableObject
    {
        public ItemTier tier = ItemTier.Tier1;
        public ItemIndex itemIndex { get; set; } = ItemIndex.None;
    }

    public class EquipmentDef : ScriptableObject
    {
        public EquipmentIndex equipmentIndex { get; set; } = EquipmentIndex.None;
    }

    public class UnlockableDef : ScriptableObject
    {
        public string cachedName;
        public string nameToken;
        public Sprite achievementIcon;
        public UnlockableIndex index { get; set; } = UnlockableIndex.None;
    }

    public class SurvivorDef : ScriptableObject
    {
        public string cachedName;
        public GameObject bodyPrefab;
        public GameObject displayPrefab;
        public UnlockableDef unlockableDef;
        public Color primaryColor;
        public string displayNameToken;
        public string descriptionToken;
        public string outroFlavorToken;
        public string mainEndingEscapeFailureFlavorToken;
        public float desiredSortPosition;
        public SurvivorIndex survivorIndex { get; set; } = SurvivorIndex.None;
    }

    public class EffectDef
    {
        public GameObject prefab;
        public bool shouldPool;
        public int index = -1;
        public EffectDef() { }
        public EffectDef(GameObject prefab) { this.prefab = prefab; }
    }

    public class NetworkSoundEventDef : ScriptableObject
    {
        public string eventName;
        public uint akId;
        public NetworkSoundEventIndex index { get; set; } = NetworkSoundEventIndex.Invalid;
    }

    /// <summary>The game's own content the plug-in names.</summary>
    public static partial class RoR2Content
    {
        public static class Items
        {
            public static readonly ItemDef ExtraLife = Catalogs.GameItem("ExtraLife");
            public static readonly ItemDef ExtraLifeConsumed = Catalogs.GameItem("ExtraLifeConsumed");
        }
        public static class Buffs
        {
            public static readonly BuffDef Immune = Catalogs.GameBuff("Immune");
            public static readonly BuffDef HiddenInvincibility = Catalogs.GameBuff("HiddenInvincibility");
        }
    }
    public static class DLC1Content
    {
        public static class Items
        {
            public static readonly ItemDef ExtraLifeVoid = Catalogs.GameItem("ExtraLifeVoid");
            public static readonly ItemDef GummyCloneIdentifier = Catalogs.GameItem("GummyCloneIdentifier");
        }
    }
    public static class DLC2Content
    {
        public static class Items
        {
            public static readonly ItemDef IncreasePrimaryDamage = Catalogs.GameItem("IncreasePrimaryDamage");
        }
        public static class Buffs
        {
            public static readonly BuffDef ExtraLifeBuff = Catalogs.GameBuff("ExtraLifeBuff");
        }
    }

    internal static class Catalogs
    {
        static readonly Dictionary<string, ItemDef> gameItems = new Dictionary<string, ItemDef>();
        static readonly Dictionary<string, BuffDef> gameBuffs = new Dictionary<string, BuffDef>();
        static readonly string[] itemNames = { "ExtraLife", "ExtraLifeConsumed", "ExtraLifeVoid", "GummyCloneIdentifier", "IncreasePrimaryDamage",
            "TreasureCache", "TreasureCacheVoid", "FreeChest", "FocusConvergence", "ArtifactKey", "WardOnLevel", "Syringe", "Hoof", "Crowbar" };
        static readonly string[] buffNames = { "Immune", "HiddenInvincibility", "ExtraLifeBuff" };
        static readonly string[] eliteBuffNames = { "bdEliteFire", "bdEliteIce", "bdEliteLightning", "bdElitePoison", "bdEliteHaunted", "bdEliteSecretSpeed" };

        static Catalogs()
        {
            foreach (var n in itemNames) gameItems[n] = new ItemDef { name = n };
            foreach (var n in buffNames) gameBuffs[n] = new BuffDef { name = n, canStack = false };
            foreach (var n in eliteBuffNames) gameBuffs[n] = new BuffDef { name = n, eliteDef = new EliteDef { name = n } };
        }

        internal static ItemDef GameItem(string name) => gameItems[name];
        /// <summary>An item another plug-in adds before content loads.</summary>
        internal static void AddGameItem(ItemDef def) => gameItems[def.name] = def;
        internal static BuffDef GameBuff(string name) => gameBuffs[name];

        internal static void Fill(List<ContentPack> packs)
        {
            ItemCatalog.Set(gameItems.Values.Concat(packs.SelectMany(p => p.itemDefs.ToArray())).ToArray());
            BuffCatalog.Set(gameBuffs.Values.Concat(packs.SelectMany(p => p.buffDefs.ToArray())).ToArray());
            EquipmentCatalog.Set(packs.SelectMany(p => p.equipmentDefs.ToArray()).ToArray());
            SkillCatalog.Set(packs.SelectMany(p => p.skillDefs.ToArray()).ToArray(), packs.SelectMany(p => p.skillFamilies.ToArray()).ToArray());
            // The game's own survivor Commando, so a run can be played as someone else.
            var commando = new SurvivorDef { cachedName = "Commando", bodyPrefab = LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody") };
            BodyCatalog.Set(new[] { commando.bodyPrefab }.Concat(packs.SelectMany(p => p.bodyPrefabs.ToArray())).ToArray());
            MasterCatalog.Set(packs.SelectMany(p => p.masterPrefabs.ToArray()).ToArray());
            ProjectileCatalogStub.Set(packs.SelectMany(p => p.projectilePrefabs.ToArray()).ToArray());
            EffectCatalog.Set(packs.SelectMany(p => p.effectDefs.ToArray()).ToArray());
            NetworkSoundEventCatalog.Set(packs.SelectMany(p => p.networkSoundEventDefs.ToArray()).ToArray());
            UnlockableCatalog.Set(packs.SelectMany(p => p.unlockableDefs.ToArray()).ToArray());
            EntityStateCatalog.Set(packs.SelectMany(p => p.entityStateTypes.ToArray()).ToArray());
            SurvivorCatalog.Set(new[] { commando }.Concat(packs.SelectMany(p => p.survivorDefs.ToArray())).ToArray());
        }
    }

    public static class ItemCatalog
    {
        static ItemDef[] defs = new ItemDef[0];
        public static int itemCount => defs.Length;
        internal static void Set(ItemDef[] all) { defs = all; for (int i = 0; i < all.Length; i++) all[i].itemIndex = (ItemIndex)i; }
        public static ItemIndex FindItemIndex(string name) => defs.FirstOrDefault(d => d.name == name)?.itemIndex ?? ItemIndex.None;
        public static int[] RequestItemStackArray() => new int[itemCount];
    }

    public static class BuffCatalog
    {
        static BuffDef[] defs = new BuffDef[0];
        public static int buffCount => defs.Length;
        public static BuffIndex[] eliteBuffIndices { get; private set; } = new BuffIndex[0];
        internal static void Set(BuffDef[] all)
        {
            defs = all;
            for (int i = 0; i < all.Length; i++) all[i].buffIndex = (BuffIndex)i;
            eliteBuffIndices = all.Where(d => d.eliteDef).Select(d => d.buffIndex).ToArray();
        }
        public static BuffIndex FindBuffIndex(string name) => defs.FirstOrDefault(d => d.name == name)?.buffIndex ?? BuffIndex.None;
        public static BuffDef GetBuffDef(BuffIndex i) => i >= 0 && (int)i < defs.Length ? defs[(int)i] : null;
    }

    public static class EquipmentCatalog
    {
        static EquipmentDef[] defs = new EquipmentDef[0];
        internal static void Set(EquipmentDef[] all) { defs = all; for (int i = 0; i < all.Length; i++) all[i].equipmentIndex = (EquipmentIndex)i; }
        public static EquipmentIndex FindEquipmentIndex(string name) => defs.FirstOrDefault(d => d.name == name)?.equipmentIndex ?? EquipmentIndex.None;
    }

    public static class SkillCatalog
    {
        static SkillDef[] skills = new SkillDef[0];
        static SkillFamily[] families = new SkillFamily[0];
        public static IEnumerable<SkillDef> allSkillDefs => skills;
        internal static void Set(SkillDef[] allSkills, SkillFamily[] allFamilies)
        {
            skills = allSkills;
            families = allFamilies;
            for (int i = 0; i < skills.Length; i++) skills[i].skillIndex = i;
            for (int i = 0; i < families.Length; i++) families[i].catalogIndex = i;
        }
    }

    public static class BodyCatalog
    {
        static GameObject[] prefabs = new GameObject[0];
        internal static void Set(GameObject[] all)
        {
            prefabs = all;
            for (int i = 0; i < all.Length; i++) all[i].GetComponent<CharacterBody>().bodyIndex = (BodyIndex)i;
        }
        public static BodyIndex FindBodyIndex(string bodyName) => (BodyIndex)Array.FindIndex(prefabs, p => p.name == bodyName);
    }

    public static class MasterCatalog
    {
        public enum MasterIndex { None = -1 }
        static GameObject[] prefabs = new GameObject[0];
        internal static void Set(GameObject[] all) => prefabs = all;
        public static MasterIndex FindMasterIndex(GameObject prefab) =>
            prefab ? (MasterIndex)Array.FindIndex(prefabs, p => p.name == prefab.name.Replace("(Clone)", "")) : MasterIndex.None;
        public static GameObject GetMasterPrefab(MasterIndex i) => i >= 0 && (int)i < prefabs.Length ? prefabs[(int)i] : null;
        public static GameObject FindMasterPrefab(string name) => prefabs.FirstOrDefault(p => p.name == name);
    }

    internal static class ProjectileCatalogStub
    {
        internal static GameObject[] prefabs = new GameObject[0];
        internal static void Set(GameObject[] all) => prefabs = all;
    }

    public static class EffectCatalog
    {
        static EffectDef[] defs = new EffectDef[0];
        internal static void Set(EffectDef[] all) { defs = all; for (int i = 0; i < all.Length; i++) all[i].index = i; }
        public static EffectDef FindEffectDef(GameObject prefab) => defs.FirstOrDefault(d => d.prefab == prefab);
    }

    public static class NetworkSoundEventCatalog
    {
        static NetworkSoundEventDef[] defs = new NetworkSoundEventDef[0];
        internal static void Set(NetworkSoundEventDef[] all) { defs = all; for (int i = 0; i < all.Length; i++) all[i].index = (NetworkSoundEventIndex)i; }
        public static NetworkSoundEventDef GetNetworkSoundEventDef(NetworkSoundEventIndex i) => i >= 0 && (int)i < defs.Length ? defs[(int)i] : null;
        public static string GetEventNameFromNetworkIndex(NetworkSoundEventIndex i) => GetNetworkSoundEventDef(i)?.eventName;
    }

    public static class UnlockableCatalog
    {
        static UnlockableDef[] defs = new UnlockableDef[0];
        internal static void Set(UnlockableDef[] all) { defs = all; for (int i = 0; i < all.Length; i++) all[i].index = (UnlockableIndex)i; }
        public static UnlockableDef GetUnlockableDef(string name) => defs.FirstOrDefault(d => d.cachedName == name);
    }

    public static class EntityStateCatalog
    {
        static Type[] types = new Type[0];
        public static IEnumerable<Type> stateTypes => types;
        internal static void Set(Type[] all) => types = all;
        public static EntityStates.EntityState InstantiateState(Type stateType) => (EntityStates.EntityState)Activator.CreateInstance(stateType);
    }

    public static class SurvivorCatalog
    {
        static SurvivorDef[] defs = new SurvivorDef[0], pending = new SurvivorDef[0];
        public static IEnumerable<SurvivorDef> allSurvivorDefs => defs;
        internal static void Set(SurvivorDef[] all) { pending = all; Init(); }

        static readonly On.RoR2.SurvivorCatalog.orig_Init init = () =>
        {
            defs = pending;
            for (int i = 0; i < defs.Length; i++) defs[i].survivorIndex = (SurvivorIndex)i;
        };
        public static void Init() => On.HookEndpoints.Chain<On.RoR2.SurvivorCatalog.hook_Init, On.RoR2.SurvivorCatalog.orig_Init>(init)();
        public static SurvivorDef FindSurvivorDef(string name) => defs.FirstOrDefault(d => d.cachedName == name);
    }

    public class PickupDef
    {
        public ItemIndex itemIndex = ItemIndex.None;
        public struct GrantContext
        {
            public CharacterBody body;
            public GenericPickupController controller;
        }
    }

    public struct PickupIndex { public int value; }
    public struct UniquePickup
    {
        public PickupIndex pickupIndex;
        public bool isTempItem;
        public float decayValue;
    }
    public class GenericPickupController : MonoBehaviour { public UniquePickup pickup; }

    public static class PickupCatalog
    {
        /// <summary>
        /// The pickup value becomes the item index directly. The game's PickupCatalog gives pickups
        /// their own indices, which also cover equipment and other pickups, so the two numberings
        /// differ.
        /// </summary>
        public static PickupDef GetPickupDef(PickupIndex index) => new PickupDef { itemIndex = (ItemIndex)index.value };
    }

    /// <summary>Language tokens; only English.</summary>
    public class Language
    {
        public static readonly Language english = new Language();
        public readonly Dictionary<string, string> tokens = new Dictionary<string, string>();
        public static string GetString(string token) => english.tokens.TryGetValue(token, out var s) ? s : token;
    }

    /// <summary>The game's own assets by their legacy resource path.</summary>
    public static class LegacyResourcesAPI
    {
        public static T Load<T>(string path) where T : UnityEngine.Object => AssetList.Game.Load<T>(path);
    }
}
