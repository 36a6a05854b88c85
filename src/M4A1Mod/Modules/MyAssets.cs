using R2API;
using RoR2;
using RoR2.Projectile;
using System.IO;
using UnityEngine;
using UnityEngine.Networking;

namespace M4A1Mod.Modules
{
    internal static class MyAssets
    {
        /// <summary>
        /// Loads the bundle file from the AssetBundles folder beside the plug-in's assembly.
        /// </summary>
        public static AssetBundle LoadAssetBundle(string bundleName)
        {
            string pluginFolder = Path.GetDirectoryName(M4A1Plugin.instance.Info.Location);
            return AssetBundle.LoadFromFile(Path.Combine(pluginFolder, "AssetBundles", bundleName));
        }

        /// <summary>
        /// The game's crosshair prefab, e.g. "Standard" gives "Prefabs/Crosshair/StandardCrosshair".
        /// </summary>
        public static GameObject LoadCrosshair(string crosshairName)
        {
            return LegacyResourcesAPI.Load<GameObject>("Prefabs/Crosshair/" + crosshairName + "Crosshair");
        }

        public static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, bool parentToTransform)
        {
            return LoadEffect(assetBundle, resourceName, "", parentToTransform);
        }

        /// <summary>
        /// A network clone of the bundle prefab made into a one-shot effect (EffectComponent playing
        /// <paramref name="soundName"/>, VFXAttributes, destroyed after 12 s) and added to Content.
        /// </summary>
        public static GameObject LoadEffect(AssetBundle assetBundle, string resourceName, string soundName, bool parentToTransform)
        {
            GameObject effect = PrefabAPI.InstantiateClone(assetBundle.LoadAsset<GameObject>(resourceName), resourceName, true);

            if (!effect.GetComponent<NetworkIdentity>())
            {
                effect.AddComponent<NetworkIdentity>();
            }

            DestroyOnTimer destroyOnTimer = GetOrAddComponent<DestroyOnTimer>(effect);
            destroyOnTimer.duration = 12f;

            VFXAttributes vfxAttributes = GetOrAddComponent<VFXAttributes>(effect);
            vfxAttributes.vfxPriority = VFXAttributes.VFXPriority.Always;

            EffectComponent effectComponent = GetOrAddComponent<EffectComponent>(effect);
            effectComponent.applyScale = false;
            effectComponent.parentToReferencedTransform = parentToTransform;
            effectComponent.positionAtReferencedTransform = true;
            effectComponent.soundName = soundName;

            Content.AddEffectDef(new EffectDef(effect));
            return effect;
        }

        /// <summary>
        /// A network clone of the game's "Prefabs/Projectiles/<paramref name="vanillaName"/>".
        /// </summary>
        public static GameObject CloneProjectilePrefab(string vanillaName, string newName)
        {
            return PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/" + vanillaName), newName, true);
        }

        /// <summary>
        /// A clone of the bundle prefab with a ProjectileGhostController, for ProjectileController.ghostPrefab.
        /// </summary>
        public static GameObject CreateProjectileGhostPrefab(AssetBundle assetBundle, string ghostName)
        {
            GameObject ghost = PrefabAPI.InstantiateClone(assetBundle.LoadAsset<GameObject>(ghostName), ghostName, false);
            GetOrAddComponent<ProjectileGhostController>(ghost);
            return ghost;
        }

        private static T GetOrAddComponent<T>(GameObject gameObject) where T : Component
        {
            T component = gameObject.GetComponent<T>();
            return component ? component : gameObject.AddComponent<T>();
        }
    }
}
