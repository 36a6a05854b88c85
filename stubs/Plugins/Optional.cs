// Stand-ins for the optional plug-ins RiskOfOptions, CustomEmotesAPI and AncientScepter. Each has a
// [BepInPlugin] class, so the chainloader records its GUID only when the host loads it.
using System.Collections.Generic;
using BepInEx;
using BepInEx.Configuration;
using RoR2;
using RoR2.Skills;
using UnityEngine;

namespace RiskOfOptions
{
    [BepInPlugin("com.rune580.riskofoptions", "RiskOfOptions", "2.8.0")]
    public class RiskOfOptionsPlugin : BaseUnityPlugin { }

    /// <summary>Keeps the options, icon and description it is given; draws no menu.</summary>
    public static class ModSettingsManager
    {
        public static readonly List<Options.BaseOption> options = new List<Options.BaseOption>();
        public static Sprite modIcon;
        public static string modDescription;
        public static void AddOption(Options.BaseOption option) => options.Add(option);
        public static void SetModIcon(Sprite icon) => modIcon = icon;
        public static void SetModDescription(string description) => modDescription = description;
    }
}

namespace RiskOfOptions.Options
{
    public abstract class BaseOption
    {
        public ConfigEntryBase entry;
    }
    public class CheckBoxOption : BaseOption { public CheckBoxOption(ConfigEntry<bool> e) { entry = e; } }
    public class FloatFieldOption : BaseOption { public FloatFieldOption(ConfigEntry<float> e) { entry = e; } }
    public class IntFieldOption : BaseOption { public IntFieldOption(ConfigEntry<int> e) { entry = e; } }
    public class StringInputFieldOption : BaseOption { public StringInputFieldOption(ConfigEntry<string> e) { entry = e; } }
}

/// <summary>Put under a body's model by ImportArmature; keeps the clip it plays.</summary>
public class BoneMapper : MonoBehaviour
{
    public string currentClipName = "none";
    public GameObject model;
    public float scale = 1f;
}

namespace EmotesAPI
{
    [BepInPlugin("com.weliveinasociety.CustomEmotesAPI", "Custom Emotes API", "2.0.0")]
    public class CustomEmotesAPIPlugin : BaseUnityPlugin { }

    /// <summary>The emote wheel; its "Center" child shows an image.</summary>
    public class EmoteWheel : MonoBehaviour { }

    public static class CustomEmotesAPI
    {
        public delegate void AnimationChanged(string newAnimation, BoneMapper mapper);
        public delegate void EmoteWheelPulledUp(Sprite wheelSprite, BoneMapper localMapper);
        public static event AnimationChanged animChanged;
        public static event EmoteWheelPulledUp emoteWheelPulledUp;
        public static readonly Dictionary<string, Sprite> nameTokenSprites = new Dictionary<string, Sprite>();

        public static void ImportArmature(GameObject bodyPrefab, GameObject rigToAnimate, int meshPos = 0)
        {
            Transform model = bodyPrefab.GetComponent<ModelLocator>().modelTransform;
            var rig = Object.Instantiate(rigToAnimate, model);
            var mapper = rig.AddComponent<BoneMapper>();
            mapper.model = model.gameObject;
            mapper.scale = 1.2f;
        }

        public static void PlayAnimation(string animationName, BoneMapper mapper)
        {
            if (mapper == null) return;
            mapper.currentClipName = animationName;
            animChanged?.Invoke(animationName, mapper);
        }

        public static void CreateNameTokenSpritePair(string nameToken, Sprite sprite) => nameTokenSprites[nameToken] = sprite;

        /// <summary>Called by the host when the local player opens the wheel: shows the wheel (made once,
        /// its "Center" child holding an image) and tells the listeners.</summary>
        public static EmoteWheel PullUpWheel(BoneMapper localMapper)
        {
            var wheel = Object.FindObjectOfType<EmoteWheel>();
            if (!wheel)
            {
                wheel = new GameObject("EmoteWheel").AddComponent<EmoteWheel>();
                new GameObject("Center").AddComponent<UnityEngine.UI.Image>().transform.SetParent(wheel.transform);
            }
            emoteWheelPulledUp?.Invoke(wheel.transform.Find("Center").GetComponent<UnityEngine.UI.Image>().sprite, localMapper);
            return wheel;
        }
    }
}

namespace AncientScepter
{
    /// <summary>Adds the scepter item to the game's items and looks for it in every inventory that
    /// changes and every body that starts.</summary>
    [BepInPlugin("com.DestroyedClone.AncientScepter", "StandaloneAncientScepter", "1.0.0")]
    public class AncientScepterPlugin : BaseUnityPlugin
    {
        void Awake()
        {
            Catalogs.AddGameItem(AncientScepterItem.instance.ItemDef);
            Inventory.onInventoryChangedGlobal += AncientScepterItem.instance.UpdateUpgrades;
            CharacterBody.onBodyStartGlobal += body => { if (body.inventory) AncientScepterItem.instance.UpdateUpgrades(body.inventory); };
        }
    }

    public abstract class ItemBase<T> where T : ItemBase<T>, new()
    {
        public static T instance = new T();
        public ItemDef ItemDef;
    }

    /// <summary>Holds the registered upgrades; a body of the registered name holding the scepter item
    /// gets the upgraded skill over each slot whose skill it replaces, and loses it with the item.</summary>
    public class AncientScepterItem : ItemBase<AncientScepterItem>
    {
        public readonly List<(SkillDef replacing, string bodyName, SkillDef target)> skills = new List<(SkillDef, string, SkillDef)>();
        public AncientScepterItem() { ItemDef = new ItemDef { name = "AncientScepter", tier = ItemTier.Tier3 }; }

        public bool RegisterScepterSkill(SkillDef replacingDef, string targetBodyName, SkillDef targetDef)
        {
            skills.Add((replacingDef, targetBodyName, targetDef));
            return true;
        }

        internal void UpdateUpgrades(Inventory inventory)
        {
            var master = inventory.GetComponent<CharacterMaster>();
            var body = master ? master.GetBody() : null;
            if (!body || !body.skillLocator) return;
            bool held = inventory.GetItemCountEffective(ItemDef) > 0;
            foreach (var (replacing, bodyName, target) in skills)
            {
                if (body.bodyIndex != BodyCatalog.FindBodyIndex(bodyName)) continue;
                foreach (var slot in body.skillLocator.allSkills)
                {
                    if (slot.baseSkill != target) continue;
                    if (held) slot.SetSkillOverride(this, replacing, GenericSkill.SkillOverridePriority.Upgrade);
                    else slot.UnsetSkillOverride(this, replacing, GenericSkill.SkillOverridePriority.Upgrade);
                }
            }
        }
    }
}
