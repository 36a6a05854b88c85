/*
 * Hooks the survivor into the CustomEmotesAPI emote system. Init stores the asset bundle, the body
 * and its prefab name in static fields that every handler reads. It then loads the wheel icons,
 * hooks SurvivorCatalog.Init and subscribes to two emote events, so it must run before the
 * survivor catalog initialises. After the catalog is built, the matching body prefab gets an emote
 * armature. From then on, emote changes on this survivor are copied to its dummy links, and
 * opening the emote wheel shows a random icon.
 */
using UnityEngine;
using RoR2;
using On;
using EmotesAPI;
using System.Collections.Generic;
using M4A1Mod.Survivors.M4A1.Components;
using M4A1Mod.Survivors.M4A1.Utils;

namespace M4A1Mod.Survivors.M4A1
{
    internal class Emotes
    {
        private static AssetBundle assetBundle;
        private static CharacterBody m4a1Body;
        private static string bodyName;

        private const string emotePrefabName = "mdlM4A1Emotes";

        private const string nameToken = "TORVIFEN_M4A1_NAME";

        public static void Init(AssetBundle _assetBundle, CharacterBody _characterBody, string _bodyName)
        {
            assetBundle = _assetBundle;
            bodyName = _bodyName;
            m4a1Body = _characterBody;

            InitWheelIcons();

            On.RoR2.SurvivorCatalog.Init += SurvivorCatalog_Init;

            CustomEmotesAPI.animChanged += CustomEmotesAPI_animChanged;
            CustomEmotesAPI.emoteWheelPulledUp += CustomEmotesAPI_emoteWheelPulledUp;
        }

        private static List<Sprite> sprites = new List<Sprite>();
        public static void InitWheelIcons()
        {
            // Loads emoteWheelIcon0 through emoteWheelIcon9 into the list that the wheel handler
            // picks from.
            for (int i = 0; i < 10; i++)
            {
                sprites.Add(assetBundle.LoadAsset<Sprite>("emoteWheelIcon" + i));
            }
        }

        private static void CustomEmotesAPI_emoteWheelPulledUp(Sprite wheelSprite, BoneMapper localMapper)
        {
            CharacterBody body = localMapper?.model?.GetComponent<CharacterModel>()?.body;
            EmoteWheel emoteWheel = UnityEngine.Object.FindObjectOfType<EmoteWheel>();

            // Only acts when the local player's body has the stored body's index and an emote
            // wheel exists in the scene.
            if (!body || body.bodyIndex != m4a1Body.bodyIndex || !emoteWheel)
                return;

            var wheel = emoteWheel.transform.Find("Center");
            if (!wheel) return;

            // The integer overload excludes the upper bound, so with ten icons i ranges from 0 to
            // 9.
            int i = UnityEngine.Random.RandomRangeInt(0, sprites.Count);
            wheel.GetComponent<UnityEngine.UI.Image>().overrideSprite = sprites[i];
            Log.DebugConditional("pulled up " + i, Log.DebugLevel.Normal);
        }

        private static void CustomEmotesAPI_animChanged(string newAnimation, BoneMapper mapper)
        {
            CharacterBody body = mapper.model.GetComponent<CharacterModel>().body;
            if (body.bodyIndex == m4a1Body.bodyIndex)
            {
                body.gameObject.GetComponent<M4A1WeaponVisibility>()?.UpdateBody(body);
                // Each dummy link plays the same animation, so the links emote in step with their
                // owner.
                var dummyLinks = Utils.M4A1.GetChildDummyLinks(body);
                foreach (var link in dummyLinks)
                {
                    var linkBodyMapper = link.GetBody()?.modelLocator.modelTransform.GetComponentInChildren<BoneMapper>();
                    CustomEmotesAPI.PlayAnimation(newAnimation, linkBodyMapper);
                }
            }
        }

        private static void SurvivorCatalog_Init(On.RoR2.SurvivorCatalog.orig_Init orig)
        {
            // The original runs first so that allSurvivorDefs is filled before it is searched.
            orig.Invoke();
            foreach (SurvivorDef sd in SurvivorCatalog.allSurvivorDefs)
            {
                if (sd.bodyPrefab.name == bodyName)
                {
                    CustomEmotesAPI.ImportArmature(sd.bodyPrefab, assetBundle.LoadAsset<GameObject>(emotePrefabName), 0);
                    sd.bodyPrefab.GetComponentInChildren<BoneMapper>().scale = 1f;
                    CustomEmotesAPI.CreateNameTokenSpritePair(nameToken, assetBundle.LoadAsset<Sprite>("emoteWheelIcon0"));
                }
            }
        }
    }
}
