/*
 * Builds and registers the custom prefabs for the M4A1 survivor: a networked helicopter drop pod,
 * muzzle flashes, bullet and beam tracers, grenade explosion and status visuals, and four grenade
 * projectiles, two of which spawn area children. Init stores the asset bundle in a static field,
 * then runs the pod, effect and projectile builders in that order. The projectile builders read
 * the effect fields as impact effects, so the effects must exist before the projectiles are built.
 * Most prefabs are clones of base-game assets loaded through Addressables or LegacyResourcesAPI,
 * adjusted in place, and handed to Modules.Content as EffectDefs or projectile prefabs. Every
 * result sits in a public static field for other code to read.
 */
using System.IO;
using R2API;
using RoR2;
using RoR2.Projectile;
using UnityEngine;
using UnityEngine.AddressableAssets;
using UnityEngine.Networking;

namespace M4A1Mod.Survivors.M4A1
{
    public static class Assets
    {
        /// <summary>
        /// Explosion visuals for the four grenades. Each is assigned by CreateGrenadeEffects and
        /// later used as the impact effect of the matching projectile.
        /// </summary>
        public static GameObject stunGrenadeExplosionEffect;
        public static GameObject explosiveGrenadeExplosionEffect;
        public static GameObject incendiaryGrenadeExplosionEffect;
        public static GameObject smokeGrenadeExplosionEffect;
        /// <summary>
        /// Looping visual that has its EffectComponent and DestroyOnTimer removed. It is not
        /// registered as an EffectDef.
        /// </summary>
        public static GameObject smokeBuffEffect;

        /// <summary>
        /// Particle cannon effects, built in CreateParticleCannonEffects. The tracer is a
        /// recoloured Huntress snipe beam.
        /// </summary>
        public static GameObject particleCannonImpactEffect;
        public static GameObject particleCannonTracerEffect;
        public static GameObject particleCannonMuzzleFlashEffect;

        /// <summary>
        /// Muzzle flashes for the three gun modes. Each is a clone of the common Muzzleflash1
        /// prefab. The assault rifle and shotgun clones also carry a firing sound name.
        /// </summary>
        public static GameObject assaultRifleMuzzleFlashEffect;
        public static GameObject shotgunMuzzleFlashEffect;
        public static GameObject minigunMuzzleFlashEffect;

        /// <summary>
        /// The trigger effect is a tracer beam. The location effect is a ring that attaches to a
        /// referenced transform. The respawn sickness visual is an unregistered looping effect.
        /// </summary>
        public static GameObject dummyLinkSpawnTriggerEffect;
        public static GameObject dummyLinkSpawnLocationEffect;
        public static GameObject respawnSicknessDebuffEffect;

        /// <summary>
        /// Bullet tracers for the three gun modes. Each is a Commando tracer clone with speed
        /// raised to 500.
        /// </summary>
        public static GameObject assaultRifleBulletTracerEffect;
        public static GameObject shotgunBulletTracerEffect;
        public static GameObject minigunBulletTracerEffect;

        /// <summary>
        /// Grenade projectile prefabs. Each is cloned from the Commando grenade with a freshly
        /// configured ProjectileImpactExplosion.
        /// </summary>
        public static GameObject stunGrenadeProjectilePrefab;
        public static GameObject explosiveGrenadeProjectilePrefab;
        public static GameObject incendiaryGrenadeProjectilePrefab;
        public static GameObject smokeGrenadeProjectilePrefab;

        /// <summary>
        /// Child prefabs that the incendiary and smoke grenades spawn on detonation. Both are
        /// cloned from the spore grenade damage zone.
        /// </summary>
        public static GameObject incendiaryGrenadeDamageZonePrefab;
        public static GameObject smokeGrenadeAOEPrefab;

        /// <summary>
        /// Networked helicopter prefab that serves as the survivor's spawn pod, built in
        /// CreateHelicopterDropPod.
        /// </summary>
        public static GameObject helicopterDropPod;

        /// <summary>
        /// Bundle every builder loads custom assets from. It must be set before any Create method
        /// runs, which Init guarantees.
        /// </summary>
        public static AssetBundle assetBundle;

        /// <summary>
        /// Entry point. Calling it again would rebuild and re-register every prefab, so it is meant
        /// to run once during content setup.
        /// </summary>
        public static void Init(AssetBundle _assetBundle)
        {
            assetBundle = _assetBundle;

            // Order matters. The projectile builders assign the explosion effects as impact
            // effects, so CreateEffects must run before CreateProjectiles. Otherwise those fields
            // would still be null when copied into the projectiles.
            CreateHelicopterDropPod();
            CreateEffects();
            CreateProjectiles();
        }
        /// <summary>
        /// Returns the MD5 digest of the UTF-8 bytes as 32 lowercase hex characters. BitConverter
        /// gives "AB-CD-..." form, and the dashes are stripped so NetworkHash128.Parse can read the
        /// result.
        /// </summary>
        private static string HashString(string str)
        {
            var md5 = System.Security.Cryptography.MD5.Create();
            var bytes = System.Text.Encoding.UTF8.GetBytes(str);

            var hash = md5.ComputeHash(bytes);
            md5.Dispose();
            return System.BitConverter.ToString(hash).Replace("-", "").ToLowerInvariant();
        }
        /// <summary>
        /// Turns the bundle's HelicopterModel into a network prefab that behaves like a survivor
        /// pod. It wires up the model, a state machine synced over the network, and a vehicle seat
        /// for the passenger. The model must already carry a ChildLocator, an EntityStateMachine
        /// and a VehicleSeat, because these are fetched with GetComponent rather than added. It
        /// must also have children named CameraForward, Seat, ExitPos and Base/Model, or the
        /// assignments below get null or throw.
        /// </summary>
        private static void CreateHelicopterDropPod()
        {
            // The true argument asks PrefabAPI to register the clone as a network prefab under the
            // name M4A1HelicopterPod.
            helicopterDropPod = PrefabAPI.InstantiateClone(assetBundle.LoadAsset<GameObject>("HelicopterModel"), "M4A1HelicopterPod", true);

            var childLocator = helicopterDropPod.GetComponent<ChildLocator>();

            NetworkIdentity networkIForPod = helicopterDropPod.AddComponent<NetworkIdentity>();
            
            // The asset id is derived from a fixed string, so every client computes the same
            // 128-bit id. Spawned pods can then be matched to this prefab across the network.
            networkIForPod.SetDynamicAssetId(NetworkHash128.Parse(HashString("M4A1 Survivor Pod GameObject")));

            var survivorPodController = helicopterDropPod.AddComponent<SurvivorPodController>();

            survivorPodController.cameraBone = childLocator.FindChild("CameraForward");
            
            Log.DebugConditional(5);
            ModelLocator modelLocator = helicopterDropPod.AddComponent<ModelLocator>();
            Log.DebugConditional(6);
            // Model and model base both point at the same Base/Model child. With
            // autoUpdateModelTransform off, ModelLocator does not move that transform itself.
            modelLocator.modelTransform = helicopterDropPod.transform.Find("Base/Model");
            modelLocator.modelBaseTransform = helicopterDropPod.transform.Find("Base/Model");
            modelLocator.desiredModelScale = 1f;
            modelLocator.compensateForInitialScale = true;
            modelLocator.autoUpdateModelTransform = false;
            modelLocator.dontDetatchFromParent = false;
            modelLocator.noCorpse = false;
            modelLocator.dontReleaseModelOnDeath = false;
            modelLocator.preserveModel = false;
            modelLocator.forceCulled = false;
            modelLocator.normalizeToFloor = false;

            Log.DebugConditional(7);
            EntityStateMachine mainEntityStateMachine = helicopterDropPod.GetComponent<EntityStateMachine>();
            // The machine is named Main and starts in, and returns to, HelicopterIdle.
            // NetworkStateMachine below syncs only this one machine.
            mainEntityStateMachine.customName = "Main";
            mainEntityStateMachine.initialStateType = new EntityStates.SerializableEntityStateType(typeof(SkillStates.Helicopter.HelicopterIdle));
            mainEntityStateMachine.mainStateType = new EntityStates.SerializableEntityStateType(typeof(SkillStates.Helicopter.HelicopterIdle));


            NetworkStateMachine networkStateMachine = helicopterDropPod.AddComponent<NetworkStateMachine>();
            networkStateMachine.stateMachines = new EntityStateMachine[]
            {
                mainEntityStateMachine
            };

            EntityLocator entityLocator = helicopterDropPod.AddComponent<EntityLocator>();
            // The pod's EntityLocator points at the pod itself, so lookups from its colliders
            // resolve to the pod object.
            entityLocator.entity = helicopterDropPod.gameObject; 

            // VehicleSeat behavior
            Log.DebugConditional(9);
            // The passenger is hidden and placed in the plain Idle state with the motor disabled,
            // so their own input cannot move them while seated. Equipment use is blocked, and exit
            // text comes from the given language token.
            VehicleSeat vehicleSeat = helicopterDropPod.GetComponent<VehicleSeat>();
            vehicleSeat.seatPosition = childLocator.FindChild("Seat");
            vehicleSeat.exitPosition = childLocator.FindChild("ExitPos");
            vehicleSeat.hidePassenger = true;
            vehicleSeat.passengerState = new EntityStates.SerializableEntityStateType(typeof(EntityStates.Idle));
            vehicleSeat.exitVehicleContextString = "TORVIFEN_M4A1_SURVIVOR_POD_EXIT";
            vehicleSeat.disablePassengerMotor = true;
            vehicleSeat.isEquipmentActivationAllowed = false;
            vehicleSeat.shouldProximityHighlight = false;
            Log.DebugConditional(11);
            // Added last, after the seat and state machine are configured, on the same object.
            helicopterDropPod.AddComponent<SkillStates.Helicopter.HelicopterMovementComponent>();
        }

        #region effects
        /// <summary>
        /// Runs each effect builder once. Every builder writes its own static fields and registers
        /// its own EffectDefs, so this order only matters for log output and registration order.
        /// </summary>
        private static void CreateEffects()
        {
            CreateGrenadeEffects();
            CreateAssaultRifleEffects();
            CreateShotgunEffects();
            CreateParticleCannonEffects();
            CreateMinigunEffects();
            CreateDummyLinkSpawnLocationEffect();
            CreateRespawnSicknessEffect();
        }
        /// <summary>
        /// Wraps a tracer in an EffectDef with shouldPool set, so repeated shots reuse pooled
        /// instances instead of creating new objects each time.
        /// </summary>
        private static EffectDef TracerEffectDef(GameObject tracer)
        {
            EffectDef effect = new EffectDef(tracer) ;
            effect.shouldPool = true;

            return effect;
        }
        /// <summary>
        /// Clones an Addressables tracer and adds EffectComponent, VFXAttributes and
        /// NetworkIdentity only when the clone lacks them, so a component is never doubled. The
        /// source must already have a Tracer component. The speed of 250 and length of 50 are
        /// defaults that both callers in this class replace right away.
        /// </summary>
        private static GameObject CreateTracer(string path, string newTracerName)
        {
            GameObject tracer = PrefabAPI.InstantiateClone(
                Addressables.LoadAssetAsync<GameObject>(path).WaitForCompletion(), newTracerName);

            if(!tracer.GetComponent<EffectComponent>()) tracer.AddComponent<EffectComponent>();
            if(!tracer.GetComponent<VFXAttributes>())
            {
                var vfxAttributes = tracer.AddComponent<VFXAttributes>();
                // Newly added VFXAttributes are set so the pool is not culled and the effect
                // always plays at low intensity. Existing attributes on the source are left as
                // they are.
                vfxAttributes.DoNotCullPool = true;
                vfxAttributes.vfxIntensity = VFXAttributes.VFXIntensity.Low;
                vfxAttributes.vfxPriority = VFXAttributes.VFXPriority.Always;
            }
            if(!tracer.GetComponent<NetworkIdentity>()) tracer.AddComponent<NetworkIdentity>();

            tracer.GetComponent<Tracer>().speed = 250f;
            tracer.GetComponent<Tracer>().length = 50f;

            return tracer;
        }
        /// <summary>
        /// Same recipe as the shotgun and minigun builders: a Muzzleflash1 clone with a sound name,
        /// then a Commando tracer clone with speed 500, registered through TracerEffectDef so it is
        /// pooled.
        /// </summary>
        private static void CreateAssaultRifleEffects()
        {
            assaultRifleMuzzleFlashEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/Muzzleflash1.prefab").WaitForCompletion(), "M4A1AssaultRifleMuzzleFlashEffect", true);
            assaultRifleMuzzleFlashEffect.AddComponent<NetworkIdentity>();

            EffectComponent flashEffectComponent = assaultRifleMuzzleFlashEffect.GetComponent<EffectComponent>();
            // The EffectComponent plays this sound whenever the flash spawns, so the gunshot is
            // tied to the muzzle effect.
            flashEffectComponent.soundName = "m4a1_shoot";

            Modules.Content.AddEffectDef(new EffectDef(assaultRifleMuzzleFlashEffect));

            assaultRifleBulletTracerEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/TracerCommandoDefault.prefab").WaitForCompletion(), "M4A1AssaultRifleBulletTracerEffect", true);
            assaultRifleBulletTracerEffect.AddComponent<NetworkIdentity>();

            Tracer tracerComponent = assaultRifleBulletTracerEffect.GetComponent<Tracer>();
            tracerComponent.speed = 500f;

            Modules.Content.AddEffectDef(TracerEffectDef(assaultRifleBulletTracerEffect));
        }

        private static void CreateShotgunEffects()
        {
            // Built like the assault rifle set except for the firing sound name, so both sets
            // share Muzzleflash1 and Commando tracer visuals.
            shotgunMuzzleFlashEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/Muzzleflash1.prefab").WaitForCompletion(), "M4A1ShotgunMuzzleFlashEffect", true);
            shotgunMuzzleFlashEffect.AddComponent<NetworkIdentity>();

            EffectComponent flashEffectComponent = shotgunMuzzleFlashEffect.GetComponent<EffectComponent>();
            flashEffectComponent.soundName = "m4a1_shotgun_shoot";

            Modules.Content.AddEffectDef(new EffectDef(shotgunMuzzleFlashEffect));

            shotgunBulletTracerEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/TracerCommandoDefault.prefab").WaitForCompletion(), "M4A1ShotgunBulletTracerEffect", true);
            shotgunBulletTracerEffect.AddComponent<NetworkIdentity>();

            Tracer tracerComponent = shotgunBulletTracerEffect.GetComponent<Tracer>();
            tracerComponent.speed = 500f;

            Modules.Content.AddEffectDef(TracerEffectDef(shotgunBulletTracerEffect));
        }
        private static void CreateMinigunEffects()
        {
            // Unlike the other two guns, the minigun flash sets no sound name, so it keeps
            // whatever the base prefab's EffectComponent already has.
            minigunMuzzleFlashEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Common/VFX/Muzzleflash1.prefab").WaitForCompletion(), "M4A1MinigunMuzzleFlashEffect", true);
            minigunMuzzleFlashEffect.AddComponent<NetworkIdentity>();

            Modules.Content.AddEffectDef(new EffectDef(minigunMuzzleFlashEffect));

            minigunBulletTracerEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Commando/TracerCommandoDefault.prefab").WaitForCompletion(), "M4A1MinigunBulletTracerEffect", true);
            minigunBulletTracerEffect.AddComponent<NetworkIdentity>();

            Tracer tracerComponent = minigunBulletTracerEffect.GetComponent<Tracer>();
            tracerComponent.speed = 500f;

            Modules.Content.AddEffectDef(TracerEffectDef(minigunBulletTracerEffect));
        }
        /// <summary>
        /// Builds the four grenade explosions and the smoke buff visual. Stun and incendiary reuse
        /// the lightning stake nova. Explosive and smoke come from the bundle through
        /// MyAssets.LoadEffect.
        /// </summary>
        private static void CreateGrenadeEffects()
        {
            stunGrenadeExplosionEffect = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/lightningstakenova"), "M4A1StunGrenadeExplosionEffect", true);
            stunGrenadeExplosionEffect.AddComponent<NetworkIdentity>();

            EffectComponent stunEffectComponent = stunGrenadeExplosionEffect.GetComponent<EffectComponent>();
            // applyScale is on only for the stun explosion, so its nova follows the scale passed
            // in EffectData. The others keep their authored size.
            stunEffectComponent.applyScale = true;
            stunEffectComponent.soundName = "m4a1_grenade_stun_detonate";

            Modules.Content.AddEffectDef(new EffectDef(stunGrenadeExplosionEffect));

            explosiveGrenadeExplosionEffect = Modules.MyAssets.LoadEffect(assetBundle, "ExplosiveGrenadeEffect", true);

            EffectComponent explosiveEffectComponent = explosiveGrenadeExplosionEffect.GetComponent<EffectComponent>();
            explosiveEffectComponent.applyScale = false;
            explosiveEffectComponent.soundName = "m4a1_grenade_explosion_detonate";

            Modules.Content.AddEffectDef(new EffectDef(explosiveGrenadeExplosionEffect));


            incendiaryGrenadeExplosionEffect = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("prefabs/effects/lightningstakenova"), "M4A1IncendiaryGrenadeExplosionEffect", true);
            incendiaryGrenadeExplosionEffect.AddComponent<NetworkIdentity>();

            EffectComponent incEffectComponent = incendiaryGrenadeExplosionEffect.GetComponent<EffectComponent>();
            incEffectComponent.applyScale = false;
            incEffectComponent.soundName = "m4a1_grenade_incendiary_detonate";

            Modules.Content.AddEffectDef(new EffectDef(incendiaryGrenadeExplosionEffect));


            // This overload also takes the sound name. Only the particle durations and radii are
            // adjusted afterwards.
            smokeGrenadeExplosionEffect = Modules.MyAssets.LoadEffect(assetBundle, "SmokeGrenadeEffect", "m4a1_grenade_smoke_detonate", true);

            EffectComponent smokeEffectComponent = smokeGrenadeExplosionEffect.GetComponent<EffectComponent>();
            ParticleSystem particleComponent = smokeEffectComponent.transform.Find("Gas").GetComponent<ParticleSystem>();
            // ParticleSystem main and shape are struct modules that write straight through to the
            // system. Setting fields on these locals changes the particle system itself, with no
            // need to assign them back.
            var main = particleComponent.main;
            var shape = smokeEffectComponent.transform.Find("Gas").GetComponent<ParticleSystem>().shape;
            // The gas lasts as long as the smoke grenade and spreads to its radius, matching the
            // BuffWards in CreateSmokeGrenadeProjectile. Both Gas and Gas Emitting children must
            // exist, or Find returns null and this throws.
            main.duration = Constants.Grenades.Smoke.duration;
            shape.radius = Constants.Grenades.Smoke.radius;
            particleComponent = smokeEffectComponent.transform.Find("Gas Emitting").GetComponent<ParticleSystem>();
            main = particleComponent.main;
            shape = smokeEffectComponent.transform.Find("Gas Emitting").GetComponent<ParticleSystem>().shape;
            main.duration = Constants.Grenades.Smoke.duration;
            shape.radius = Constants.Grenades.Smoke.radius;


            smokeBuffEffect = Modules.MyAssets.LoadEffect(assetBundle, "SmokeBuffEffect", true);

            // Removing the EffectComponent and DestroyOnTimer at once leaves a plain looping
            // visual. It no longer deletes itself on a timer, so whatever spawns it must destroy
            // it.
            GameObject.DestroyImmediate(smokeBuffEffect.GetComponent<EffectComponent>());
            GameObject.DestroyImmediate(smokeBuffEffect.GetComponent<DestroyOnTimer>());
        }
        /// <summary>
        /// Builds a green lightning look for the particle cannon: a scaled-down BFG explosion for
        /// impacts, a recoloured beam tracer, and a stripped-down lightning strike for the muzzle.
        /// </summary>
        private static void CreateParticleCannonEffects()
        {
            bool tracerFix = true;

            particleCannonImpactEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/BFG/BeamSphereExplosion.prefab").WaitForCompletion(), "M4A1ParticleCannonImpactEffect", true);
            particleCannonImpactEffect.AddComponent<NetworkIdentity>();
            // Uniform 0.75 scale, so the impact appears at three quarters of the base BFG
            // explosion size.
            particleCannonImpactEffect.transform.localScale = new Vector3(0.75f, 0.75f, 0.75f);

            Modules.Content.AddEffectDef(new EffectDef(particleCannonImpactEffect));

            // Instantiating the material makes a private copy. The lightning ramp and green tint
            // then change only this beam, not the shared base-game material.
            Material lightningMat = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<Material>("RoR2/Base/ShockNearby/matLightningTeslaSlow.mat").WaitForCompletion());
            lightningMat.SetTexture("_RemapTex", Addressables.LoadAssetAsync<Texture>("RoR2/Base/Common/ColorRamps/texRampLightning2.png").WaitForCompletion());
            lightningMat.SetColor("_TintColor", new Color(0f, 1f, 0f));

            particleCannonTracerEffect = CreateTracer("RoR2/Base/Huntress/TracerHuntressSnipe.prefab", "M4A1ParticleCannonTracer"); 
            particleCannonTracerEffect.transform.position = new Vector3(0, 0, 0);

            Tracer tracerComponent = particleCannonTracerEffect.GetComponent<Tracer>();
            tracerComponent.speed = 100000000; //spawn instantly and be alive forever
            tracerComponent.length = 100000000;

            if(tracerFix)
            {
                // M4A1TracerComponentFix is added with a minDuration of 0.15 seconds. Because
                // tracerFix is a local set to true, this branch always runs.
                var fixcomp = particleCannonTracerEffect.AddComponent<Survivors.M4A1.Components.M4A1TracerComponentFix>();

                fixcomp.minDuration = 0.15f; 
            }
            GameObject tracerObj = tracerComponent.beamObject;
            // Widens the beam to 1.5 times its base scale. Multiplying the head scale by zero
            // below hides the tracer head, leaving only the trail.
            tracerObj.transform.localScale *= 1.5f;

            // The trail renderer draws with the tinted copy made above.
            tracerObj.GetComponent<ParticleSystemRenderer>().trailMaterial = lightningMat;
            Transform tracerHead = particleCannonTracerEffect.transform.Find("TracerHead");
            tracerHead.localScale *= 0f;
            var main = tracerObj.GetComponent<ParticleSystem>().main;
            main.startColor = Color.green; // Set the gradient

            EffectComponent tracerEffectComponent = particleCannonTracerEffect.GetComponent<EffectComponent>();
            tracerEffectComponent.soundName = "m4a1_particle_cannon_impact";

            // Registered as pooled through TracerEffectDef. The impact sound is attached to the
            // tracer rather than the impact effect.
            Modules.Content.AddEffectDef(TracerEffectDef(particleCannonTracerEffect));

            particleCannonMuzzleFlashEffect = PrefabAPI.InstantiateClone(Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Lightning/LightningStrikeImpact.prefab").WaitForCompletion(), "M4A1ParticleCannonMuzzleFlashEffect");
            // Turns off the ribbon, flash lines, flash, distortion and sphere children. This
            // leaves the ring and the camera shake, with the shake cut to a quarter of its
            // amplitude. All five names must exist as children, or Find returns null and the call
            // throws.
            particleCannonMuzzleFlashEffect.transform.Find("LightningRibbon").gameObject.SetActive(false);
            particleCannonMuzzleFlashEffect.transform.Find("Flash Lines").gameObject.SetActive(false);
            particleCannonMuzzleFlashEffect.transform.Find("Flash").gameObject.SetActive(false);
            particleCannonMuzzleFlashEffect.transform.Find("Distortion").gameObject.SetActive(false);
            particleCannonMuzzleFlashEffect.transform.Find("Sphere").gameObject.SetActive(false);
            particleCannonMuzzleFlashEffect.GetComponent<ShakeEmitter>().wave.amplitude *= 0.25f;
            particleCannonMuzzleFlashEffect.AddComponent<NetworkIdentity>();

            Transform ring = particleCannonMuzzleFlashEffect.transform.Find("Ring");
            // The ring is halved in size and recoloured green to match the beam.
            ring.localScale *= 0.5f;
            main = ring.gameObject.GetComponent<ParticleSystem>().main;
            main.startColor = Color.green; // Set the gradient

            EffectComponent particleCannonMuzzleFlashEffectComponent = particleCannonMuzzleFlashEffect.GetComponent<EffectComponent>();
            particleCannonMuzzleFlashEffectComponent.soundName = "m4a1_particle_cannon_shoot";

            Modules.Content.AddEffectDef(new EffectDef(particleCannonMuzzleFlashEffect));
        }
        /// <summary>
        /// Like smokeBuffEffect, this becomes a persistent visual that is never registered. Its
        /// particle duration is tied to the respawn sickness time, so the visual lasts as long as
        /// the debuff.
        /// </summary>
        private static void CreateRespawnSicknessEffect()
        {
            respawnSicknessDebuffEffect = Modules.MyAssets.LoadEffect(assetBundle, "RespawnSicknessDebuffEffect", true);
            GameObject.DestroyImmediate(respawnSicknessDebuffEffect.GetComponent<EffectComponent>());
            GameObject.DestroyImmediate(respawnSicknessDebuffEffect.GetComponent<DestroyOnTimer>());

            // Only the first ParticleSystem found in the hierarchy gets the new duration.
            var main = respawnSicknessDebuffEffect.GetComponentInChildren<ParticleSystem>().main;
            main.duration = Constants.DummyLink.Passive.respawnSicknessTime;
        }
        /// <summary>
        /// Builds two effects. One is a ring marking where a dummy link will spawn, made from the
        /// Captain healing ward with its healing symbols and flashes hidden. The other is an orange
        /// beam tracer for the trigger, made the same way as the particle cannon beam.
        /// </summary>
        private static void CreateDummyLinkSpawnLocationEffect()
        {
            GameObject healEffect = Addressables.LoadAssetAsync<GameObject>("RoR2/Base/Captain/CaptainHealingWard.prefab").WaitForCompletion();
             
            dummyLinkSpawnLocationEffect = PrefabAPI.InstantiateClone(healEffect, "M4A1DummyLinkSpawnLocationEffect", true);
            dummyLinkSpawnLocationEffect.AddComponent<NetworkIdentity>();

            // The Indicator child must contain HealingSymbols, Flashes and IndicatorRing. A
            // missing name makes Find return null and the following call throw.
            dummyLinkSpawnLocationEffect.transform.Find("Indicator").Find("HealingSymbols").gameObject.SetActive(false);
            dummyLinkSpawnLocationEffect.transform.Find("Indicator").Find("Flashes").gameObject.SetActive(false);
            Transform ring = dummyLinkSpawnLocationEffect.transform.Find("Indicator").Find("IndicatorRing");
            // DummyLinkSpawnEffect rides on the ring object itself, so it acts on that transform.
            ring.gameObject.AddComponent<Controllers.DummyLinkSpawnEffect>();

            EffectComponent component = dummyLinkSpawnLocationEffect.AddComponent<EffectComponent>();
            component.soundName = "m4a1_spawn_dummy_link";
            // Parenting and positioning at the referenced transform make the ring follow the
            // object named in the EffectData it is spawned with, instead of staying at a fixed
            // point.
            component.parentToReferencedTransform = true;
            component.positionAtReferencedTransform = true;
            component.noEffectData = false;
            component.effectData = new EffectData();


            Modules.Content.AddEffectDef(new EffectDef(dummyLinkSpawnLocationEffect));



            // A separate copy from the particle cannon material, tinted orange with the same 1,
            // 0.24, 0 color used for the beam's start color below.
            Material lightningMat = UnityEngine.Object.Instantiate(Addressables.LoadAssetAsync<Material>("RoR2/Base/ShockNearby/matLightningTeslaSlow.mat").WaitForCompletion());
            lightningMat.SetTexture("_RemapTex", Addressables.LoadAssetAsync<Texture>("RoR2/Base/Common/ColorRamps/texRampLightning2.png").WaitForCompletion());
            lightningMat.SetColor("_TintColor", new Color(1f, 0.24f, 0f));

            dummyLinkSpawnTriggerEffect = CreateTracer("RoR2/Base/Huntress/TracerHuntressSnipe.prefab", "M4A1DummyLinkSpawnTriggerTracer"); 
            dummyLinkSpawnTriggerEffect.transform.position = new Vector3(0, 0, 0);

            Tracer tracerComponent = dummyLinkSpawnTriggerEffect.GetComponent<Tracer>();
            tracerComponent.speed = 100000000; //spawn instantly and be alive forever
            tracerComponent.length = 100000000;

            var fixComp = dummyLinkSpawnTriggerEffect.AddComponent<Survivors.M4A1.Components.M4A1TracerComponentFix>(); 

            fixComp.minDuration = 0.15f;

            GameObject tracerObj = tracerComponent.beamObject;
            // The beam is widened to 1.2 times, less than the particle cannon's 1.5.
            tracerObj.transform.localScale *= 1.2f;

            tracerObj.GetComponent<ParticleSystemRenderer>().trailMaterial = lightningMat;
            Transform tracerHead = dummyLinkSpawnTriggerEffect.transform.Find("TracerHead");
            tracerHead.localScale *= 0f;
            var main = tracerObj.GetComponent<ParticleSystem>().main;
            main.startColor = new Color(1f, 0.24f, 0f); // Set the gradient



            // Registered with a plain EffectDef, so unlike the other tracers in this class
            // shouldPool is not set here.
            Modules.Content.AddEffectDef(new EffectDef(dummyLinkSpawnTriggerEffect));
        }
        #endregion

        #region projectiles
        /// <summary>
        /// Builds the four grenade projectiles. Each reads effect fields set by CreateEffects, and
        /// the smoke grenade also reads Buffs, so those must be filled before this runs.
        /// </summary>
        private static void CreateProjectiles()
        {
            CreateStunGrenadeProjectile();
            CreateExplosiveGrenadeProjectile();
            CreateIncendiaryGrenadeProjectile();
            CreateSmokeGrenadeProjectile();
        }
        /// <summary>
        /// Each grenade builder follows one recipe: clone the Commando grenade, swap its
        /// ProjectileImpactExplosion for a fresh one, set damage and damage type, replace the ghost
        /// if the bundle has one, silence the launch sound, and register it.
        /// </summary>
        public static void CreateStunGrenadeProjectile()
        {
            stunGrenadeProjectilePrefab = Modules.MyAssets.CloneProjectilePrefab("CommandoGrenadeProjectile", "M4A1StunGrenadeProjectile");
            GameObject.Destroy(stunGrenadeProjectilePrefab.GetComponent<ProjectileImpactExplosion>());

            var stunExplosion = stunGrenadeProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            stunExplosion.blastRadius = Constants.Grenades.Stun.radius;
            stunExplosion.blastDamageCoefficient = 1f;
            // No falloff means every target inside blastRadius takes full damage, whatever its
            // distance from the center.
            stunExplosion.falloffModel = RoR2.BlastAttack.FalloffModel.None;
            stunExplosion.destroyOnEnemy = true;
            stunExplosion.destroyOnWorld = true;
            // The grenade detonates at the latest 12 seconds after launch. With timerAfterImpact
            // it explodes 0.1 seconds after first hitting an enemy or the world.
            stunExplosion.lifetime = 12f;
            stunExplosion.lifetimeAfterImpact = 0.1f;
            stunExplosion.timerAfterImpact = true;
            stunExplosion.impactEffect = stunGrenadeExplosionEffect;
            stunExplosion.childrenInheritDamageType = true;

            var damage = stunGrenadeProjectilePrefab.GetComponent<ProjectileDamage>();
            damage.crit = false;
            damage.damage = 0f;
            damage.damageColorIndex = DamageColorIndex.Default;
            // AOE together with Stun1s stuns every target in the blast. DamageSource.Secondary
            // marks the damage as coming from the secondary skill.
            damage.damageType = new DamageTypeCombo(DamageType.AOE | DamageType.Stun1s, DamageTypeExtended.Generic, DamageSource.Secondary);

            var projectileController = stunGrenadeProjectilePrefab.GetComponent<ProjectileController>();

            // The ghost is replaced only when the bundle contains GrenadeStun. Otherwise the
            // Commando grenade ghost from the clone stays in place.
            if (assetBundle.LoadAsset<GameObject>("GrenadeStun") != null)
                projectileController.ghostPrefab = Modules.MyAssets.CreateProjectileGhostPrefab(assetBundle, "GrenadeStun");
            // An empty start sound means launching plays no sound from the projectile itself.
            projectileController.startSound = "";

            Modules.Content.AddProjectilePrefab(stunGrenadeProjectilePrefab);
        }
        /// <summary>
        /// Same setup as the stun grenade, with explosive radius, the bundle explosion effect and
        /// plain AOE damage with no status.
        /// </summary>
        public static void CreateExplosiveGrenadeProjectile()
        {
            explosiveGrenadeProjectilePrefab = Modules.MyAssets.CloneProjectilePrefab("CommandoGrenadeProjectile", "M4A1ExplosiveGrenadeProjectile");
            GameObject.Destroy(explosiveGrenadeProjectilePrefab.GetComponent<ProjectileImpactExplosion>());

            var explosiveExplosion = explosiveGrenadeProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            explosiveExplosion.blastRadius = Constants.Grenades.Explosive.radius;
            explosiveExplosion.blastDamageCoefficient = 1f;
            explosiveExplosion.falloffModel = RoR2.BlastAttack.FalloffModel.None;
            explosiveExplosion.destroyOnEnemy = true;
            explosiveExplosion.destroyOnWorld = true;
            explosiveExplosion.lifetime = 12f;
            explosiveExplosion.lifetimeAfterImpact = 0.1f;
            explosiveExplosion.timerAfterImpact = true;
            explosiveExplosion.impactEffect = explosiveGrenadeExplosionEffect;
            explosiveExplosion.childrenInheritDamageType = true;

            var damage = explosiveGrenadeProjectilePrefab.GetComponent<ProjectileDamage>();
            damage.crit = false;
            damage.damage = 0f;
            damage.damageColorIndex = DamageColorIndex.Default;
            damage.damageType = new DamageTypeCombo(DamageType.AOE, DamageTypeExtended.Generic, DamageSource.Secondary);

            var projectileController = explosiveGrenadeProjectilePrefab.GetComponent<ProjectileController>();

            if (assetBundle.LoadAsset<GameObject>("GrenadeExplosive") != null)
                projectileController.ghostPrefab = Modules.MyAssets.CreateProjectileGhostPrefab(assetBundle, "GrenadeExplosive");
            projectileController.startSound = "";

            Modules.Content.AddProjectilePrefab(explosiveGrenadeProjectilePrefab);
        }
        /// <summary>
        /// The grenade does contact blast damage, then spawns one burning damage zone cloned from
        /// the spore grenade zone. The zone ticks for the incendiary duration. The zone is not
        /// passed to AddProjectilePrefab, so it is registered with PrefabAPI directly at the end.
        /// </summary>
        public static void CreateIncendiaryGrenadeProjectile()
        {
            incendiaryGrenadeProjectilePrefab = Modules.MyAssets.CloneProjectilePrefab("CommandoGrenadeProjectile", "M4A1IncendiaryGrenadeProjectile");
            incendiaryGrenadeDamageZonePrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/SporeGrenadeProjectileDotZone"), "M4A1IncendiaryGrenadeAOE", true);
            GameObject.Destroy(incendiaryGrenadeProjectilePrefab.GetComponent<ProjectileImpactExplosion>());

            var incendiaryExplosion = incendiaryGrenadeProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            incendiaryExplosion.blastRadius = Constants.Grenades.Incendiary.radius;
            incendiaryExplosion.blastDamageCoefficient = Constants.Grenades.Incendiary.contactDamageCoefficient;
            incendiaryExplosion.falloffModel = RoR2.BlastAttack.FalloffModel.None;
            incendiaryExplosion.destroyOnEnemy = true;
            incendiaryExplosion.destroyOnWorld = true;
            // The incendiary duration doubles as the grenade's maximum flight time, and below as
            // the zone's lifetime.
            incendiaryExplosion.lifetime = Constants.Grenades.Incendiary.duration;
            incendiaryExplosion.lifetimeAfterImpact = 0.1f;
            incendiaryExplosion.impactEffect = incendiaryGrenadeExplosionEffect;
            incendiaryExplosion.timerAfterImpact = true;
            // On detonation, exactly one child is fired: the damage zone. It inherits the damage
            // type and keeps a damage coefficient of 1.
            incendiaryExplosion.fireChildren = true;
            incendiaryExplosion.childrenCount = 1;
            incendiaryExplosion.childrenProjectilePrefab = incendiaryGrenadeDamageZonePrefab;
            incendiaryExplosion.childrenInheritDamageType = true;
            incendiaryExplosion.childrenDamageCoefficient = 1f;

            incendiaryGrenadeDamageZonePrefab.transform.localScale = Vector3.one * Constants.Grenades.Incendiary.radius;

            var damage = incendiaryGrenadeProjectilePrefab.GetComponent<ProjectileDamage>();
            damage.crit = false;
            damage.damage = Constants.Grenades.Incendiary.contactDamageCoefficient;
            damage.damageColorIndex = DamageColorIndex.Default;
            // IgniteOnHit adds a burn to the contact blast on top of the zone's damage ticks.
            damage.damageType = new DamageTypeCombo(DamageType.AOE | DamageType.IgniteOnHit, DamageTypeExtended.Generic, DamageSource.Secondary);

            var projectileController = incendiaryGrenadeProjectilePrefab.GetComponent<ProjectileController>();

            if (assetBundle.LoadAsset<GameObject>("GrenadeIncendiary") != null)
                projectileController.ghostPrefab = Modules.MyAssets.CreateProjectileGhostPrefab(assetBundle, "GrenadeIncendiary");
            projectileController.startSound = "";

            ProjectileDotZone incendiaryGrenadeDamageZoneComponent = incendiaryGrenadeDamageZonePrefab.GetComponent<ProjectileDotZone>();
            incendiaryGrenadeDamageZoneComponent.lifetime = Constants.Grenades.Incendiary.duration;
            incendiaryGrenadeDamageZoneComponent.damageCoefficient = Constants.Grenades.Incendiary.damageCoefficientPerTick;
            // fireFrequency of 1 gives one damage tick per second, so a zone lasting 5 seconds
            // deals about 5 ticks. A resetFrequency of 1 clears the hit list each second, so the
            // same target can be hit on each tick.
            incendiaryGrenadeDamageZoneComponent.fireFrequency = 1f;
            incendiaryGrenadeDamageZoneComponent.resetFrequency = 1f;
            // This is the same transform scaled above, and it now ends at radius divided by 6. For
            // example, a radius of 12 gives a scale of 2 on each axis.
            incendiaryGrenadeDamageZoneComponent.transform.localScale = (Vector3.one * Constants.Grenades.Incendiary.radius) / 6f;
            incendiaryExplosion.childrenProjectilePrefab = incendiaryGrenadeDamageZonePrefab;
            incendiaryExplosion.childrenCount = 1;

            Modules.Content.AddProjectilePrefab(incendiaryGrenadeProjectilePrefab);

            PrefabAPI.RegisterNetworkPrefab(incendiaryGrenadeDamageZonePrefab);
        }
        /// <summary>
        /// The smoke grenade spawns a stripped copy of the spore zone. It removes that zone's
        /// damage component and first child, then adds two BuffWards over the smoke radius: one for
        /// allies and one for enemies.
        /// </summary>
        public static void CreateSmokeGrenadeProjectile()
        {
            smokeGrenadeProjectilePrefab = Modules.MyAssets.CloneProjectilePrefab("CommandoGrenadeProjectile", "M4A1SmokeGrenadeProjectile");
            smokeGrenadeAOEPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/Projectiles/SporeGrenadeProjectileDotZone"), "M4A1SmokeGrenadeAOE", true);

            GameObject.Destroy(smokeGrenadeProjectilePrefab.GetComponent<ProjectileImpactExplosion>());
            GameObject.Destroy(smokeGrenadeAOEPrefab.GetComponent<ProjectileDotZone>());
            // DestroyImmediate removes the first child right away, so the saved prefab no longer
            // has it when the child projectile is cloned.
            GameObject.DestroyImmediate(smokeGrenadeAOEPrefab.transform.GetChild(0).gameObject);

            var smokeGrenadeExplosion = smokeGrenadeProjectilePrefab.AddComponent<ProjectileImpactExplosion>();
            smokeGrenadeExplosion.blastRadius = Constants.Grenades.Smoke.radius;
            smokeGrenadeExplosion.blastDamageCoefficient = 1f;
            smokeGrenadeExplosion.falloffModel = RoR2.BlastAttack.FalloffModel.None;
            smokeGrenadeExplosion.destroyOnEnemy = true;
            smokeGrenadeExplosion.destroyOnWorld = true;
            smokeGrenadeExplosion.lifetime = Constants.Grenades.Smoke.duration;
            smokeGrenadeExplosion.lifetimeAfterImpact = 0.1f;
            smokeGrenadeExplosion.impactEffect = smokeGrenadeExplosionEffect;
            smokeGrenadeExplosion.timerAfterImpact = true;
            smokeGrenadeExplosion.fireChildren = true;
            smokeGrenadeExplosion.childrenInheritDamageType = true;
            smokeGrenadeExplosion.childrenCount = 1;
            smokeGrenadeExplosion.childrenProjectilePrefab = smokeGrenadeAOEPrefab;
            smokeGrenadeExplosion.childrenDamageCoefficient = 1f;

            smokeGrenadeAOEPrefab.transform.localScale = Vector3.one * Constants.Grenades.Smoke.radius;

            var damage = smokeGrenadeProjectilePrefab.GetComponent<ProjectileDamage>();
            damage.crit = false;
            damage.damage = Constants.Grenades.Smoke.damageCoefficient;
            damage.damageColorIndex = DamageColorIndex.Default;
            // SlowOnHit makes the impact blast slow every target it hits, separately from the
            // debuff ward.
            damage.damageType = new DamageTypeCombo(DamageType.AOE | DamageType.SlowOnHit, DamageTypeExtended.Generic, DamageSource.Secondary);

            var projectileController = smokeGrenadeProjectilePrefab.GetComponent<ProjectileController>();

            if (assetBundle.LoadAsset<GameObject>("GrenadeSmoke") != null)
                projectileController.ghostPrefab = Modules.MyAssets.CreateProjectileGhostPrefab(assetBundle, "GrenadeSmoke");
            projectileController.startSound = "";

            // Applies smokeGrenadeBuff to the owner's team. invertTeamFilter false keeps the ward
            // on its own team.
            BuffWard smokeGrenadeAreaBuff = smokeGrenadeAOEPrefab.AddComponent<BuffWard>();
            smokeGrenadeAreaBuff.radius = Constants.Grenades.Smoke.radius;
            // An interval of 0.01 seconds re-applies the buff about 100 times a second. Anyone
            // inside keeps a fresh buffDuration, and it runs out buffDuration seconds after they
            // leave. The ward ends after the smoke duration.
            smokeGrenadeAreaBuff.interval = 0.01f;
            // With rangeIndicator null, neither ward draws a visible radius circle; the gas
            // particles show the area instead.
            smokeGrenadeAreaBuff.rangeIndicator = null;
            smokeGrenadeAreaBuff.buffDef = Buffs.smokeGrenadeBuff;
            smokeGrenadeAreaBuff.buffDuration = Constants.Grenades.Smoke.buffDuration;
            smokeGrenadeAreaBuff.invertTeamFilter = false;
            smokeGrenadeAreaBuff.floorWard = false;
            smokeGrenadeAreaBuff.expires = true;
            smokeGrenadeAreaBuff.expireDuration = Constants.Grenades.Smoke.duration;
            smokeGrenadeAreaBuff.animateRadius = false;

            // Same settings as the ally ward, but with the team filter inverted so
            // smokeGrenadeDebuff lands on every team except the owner's.
            BuffWard smokeGrenadeAreaDebuff = smokeGrenadeAOEPrefab.AddComponent<BuffWard>();
            smokeGrenadeAreaDebuff.radius = Constants.Grenades.Smoke.radius;
            smokeGrenadeAreaDebuff.interval = 0.01f;
            smokeGrenadeAreaDebuff.rangeIndicator = null;
            smokeGrenadeAreaDebuff.buffDef = Buffs.smokeGrenadeDebuff;
            smokeGrenadeAreaDebuff.buffDuration = Constants.Grenades.Smoke.buffDuration;
            smokeGrenadeAreaDebuff.invertTeamFilter = true;
            smokeGrenadeAreaDebuff.floorWard = false;
            smokeGrenadeAreaDebuff.expires = true;
            smokeGrenadeAreaDebuff.expireDuration = Constants.Grenades.Smoke.duration;
            smokeGrenadeAreaDebuff.animateRadius = false;

            // Only the grenade is passed to AddProjectilePrefab. The smoke zone relies on the
            // network registration requested when it was cloned above.
            Modules.Content.AddProjectilePrefab(smokeGrenadeProjectilePrefab);
        }
        #endregion
    }
}
