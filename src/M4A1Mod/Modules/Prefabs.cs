/*
 * Builds the Unity objects a character needs by cloning the game's Commando assets and reshaping
 * them. CreateBodyPrefab swaps in the mod's model and stats. SetupCharacterModel and
 * SetupHurtBoxGroup then wire renderers and the hurt box onto that model, and CreateDisplayPrefab
 * reuses the renderer setup for the select screen. CreateBlankMasterPrefab gives a body an AI
 * master with no skill drivers. The state machine helpers keep NetworkStateMachine,
 * CharacterDeathBehavior and SetStateOnHurt in step with the machines on the body:
 * ClearEntityStateMachines empties all of them, then one AddMainEntityStateMachine call and any
 * number of AddEntityStateMachine calls rebuild them.
 */
using EntityStates;
using M4A1Mod.Modules.Characters;
using R2API;
using RoR2;
using RoR2.CharacterAI;
using System;
using System.Collections.Generic;
using UnityEngine;

namespace M4A1Mod.Modules
{
    internal static class Prefabs
    {
        /// <summary>
        /// A clone of the game's Commando body with <paramref name="modelPrefab"/> put in place of
        /// Commando's model (under the same model base, so camera pivot and aim origin stay) and
        /// the stats, tokens and looks from <paramref name="bodyInfo"/>; the stats it does not name
        /// stay Commando's.
        /// </summary>
        public static GameObject CreateBodyPrefab(GameObject modelPrefab, BodyInfo bodyInfo)
        {
            // The true argument asks PrefabAPI to register the clone for networking, and the clone
            // is named after bodyInfo.bodyName.
            GameObject bodyPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterBodies/CommandoBody"), bodyInfo.bodyName, true);

            ModelLocator modelLocator = bodyPrefab.GetComponent<ModelLocator>();
            Transform modelBase = modelLocator.modelBaseTransform;
            // DestroyImmediate removes Commando's model now instead of at the end of the frame, so
            // the model base holds only the new model from here on.
            UnityEngine.Object.DestroyImmediate(modelLocator.modelTransform.gameObject);

            // Parenting with worldPositionStays false, then zeroing local position and rotation,
            // places the model exactly at the model base's origin.
            GameObject model = UnityEngine.Object.Instantiate(modelPrefab, modelBase, false);
            // Instantiate appends "(Clone)" to the name, so the prefab's name is restored.
            model.name = modelPrefab.name;
            model.transform.localPosition = Vector3.zero;
            model.transform.localRotation = Quaternion.identity;

            modelLocator.modelTransform = model.transform;
            // Without this, CharacterDirection would still point at the Animator of the destroyed
            // Commando model.
            bodyPrefab.GetComponent<CharacterDirection>().modelAnimator = model.GetComponent<Animator>();

            CharacterBody body = bodyPrefab.GetComponent<CharacterBody>();

            body.baseNameToken = bodyInfo.bodyNameToken;
            body.subtitleNameToken = bodyInfo.subtitleNameToken;
            body.portraitIcon = bodyInfo.characterPortrait;
            body.bodyColor = bodyInfo.bodyColor;
            body._defaultCrosshairPrefab = bodyInfo.crosshair;
            body.hideCrosshair = false;
            body.preferredPodPrefab = bodyInfo.podPrefab;
            body.bodyFlags = bodyInfo.bodyFlags;

            // Every stat here is overwritten, using BodyInfo's defaults when the caller set
            // nothing: 100 health, 1 regen, 0 armor, 12 damage, 7 move speed and 1 jump.
            body.baseMaxHealth = bodyInfo.maxHealth;
            body.baseRegen = bodyInfo.healthRegen;
            body.baseArmor = bodyInfo.armor;
            body.baseDamage = bodyInfo.damage;
            body.baseMoveSpeed = bodyInfo.moveSpeed;
            body.baseJumpCount = bodyInfo.jumpCount;

            body.autoCalculateLevelStats = bodyInfo.autoCalculateLevelStats;
            // The growth values default to 0 in BodyInfo.
            body.levelMaxHealth = bodyInfo.healthGrowth;
            body.levelRegen = bodyInfo.regenGrowth;
            body.levelDamage = bodyInfo.damageGrowth;

            return bodyPrefab;
        }

        /// <summary>
        /// Adds (or reuses) the CharacterModel on <paramref name="model"/> and gives it one renderer
        /// entry per info whose childName the model's ChildLocator finds with a Renderer on it.
        /// </summary>
        public static CharacterModel SetupCharacterModel(GameObject model, CharacterBody body, CustomRendererInfo[] customRendererInfos)
        {
            CharacterModel characterModel = model.GetComponent<CharacterModel>();
            // An existing CharacterModel on the model is reused rather than duplicated.
            if (!characterModel)
            {
                characterModel = model.AddComponent<CharacterModel>();
            }

            // The display prefab passes null here, since it has no body.
            characterModel.body = body;

            ChildLocator childLocator = model.GetComponent<ChildLocator>();
            List<CharacterModel.RendererInfo> rendererInfos = new List<CharacterModel.RendererInfo>();

            foreach (CustomRendererInfo customRendererInfo in customRendererInfos)
            {
                Transform child = childLocator.FindChild(customRendererInfo.childName);
                Renderer renderer = child ? child.GetComponent<Renderer>() : null;
                // Names the ChildLocator cannot find, and children without a Renderer, are skipped
                // without notice. The result can therefore be shorter than customRendererInfos, or
                // empty.
                if (!renderer) continue;

                rendererInfos.Add(new CharacterModel.RendererInfo
                {
                    renderer = renderer,
                    defaultMaterial = renderer.sharedMaterial,
                    defaultShadowCastingMode = UnityEngine.Rendering.ShadowCastingMode.On,
                    ignoreOverlays = false
                });
            }

            characterModel.baseRendererInfos = rendererInfos.ToArray();
            return characterModel;
        }

        /// <summary>
        /// Makes the model's "MainHurtbox" child the body's only hurt box (and its bullseye).
        /// </summary>
        public static void SetupHurtBoxGroup(GameObject bodyPrefab, GameObject model)
        {
            // A new group is added on every call, so this runs once per model.
            HurtBoxGroup hurtBoxGroup = model.AddComponent<HurtBoxGroup>();

            // The model must have a ChildLocator entry named "MainHurtbox". That child receives
            // the HurtBox component.
            HurtBox mainHurtBox = model.GetComponent<ChildLocator>().FindChild("MainHurtbox").gameObject.AddComponent<HurtBox>();
            mainHurtBox.gameObject.layer = LayerIndex.entityPrecise.intVal;
            mainHurtBox.healthComponent = bodyPrefab.GetComponent<HealthComponent>();
            mainHurtBox.isBullseye = true;
            mainHurtBox.damageModifier = HurtBox.DamageModifier.Normal;
            mainHurtBox.hurtBoxGroup = hurtBoxGroup;
            // Index 0 matches the hurt box's position in the one-element hurtBoxes array below,
            // and bullseyeCount 1 matches its being the single bullseye.
            mainHurtBox.indexInGroup = 0;

            hurtBoxGroup.hurtBoxes = new HurtBox[] { mainHurtBox };
            hurtBoxGroup.mainHurtBox = mainHurtBox;
            hurtBoxGroup.bullseyeCount = 1;
        }

        /// <summary>
        /// The character select display: a clone of the model with its own CharacterModel.
        /// </summary>
        public static GameObject CreateDisplayPrefab(GameObject modelPrefab, string displayPrefabName, CustomRendererInfo[] customRendererInfos)
        {
            // The false argument leaves the clone unregistered for networking.
            GameObject displayPrefab = PrefabAPI.InstantiateClone(modelPrefab, displayPrefabName, false);
            // The display has no CharacterBody, so the model is set up with a null body.
            SetupCharacterModel(displayPrefab, null, customRendererInfos);
            return displayPrefab;
        }

        /// <summary>
        /// A clone of the game's Commando AI master without its skill drivers, spawning
        /// <paramref name="bodyPrefab"/>; added to Content.
        /// </summary>
        public static GameObject CreateBlankMasterPrefab(GameObject bodyPrefab, string masterName)
        {
            GameObject masterPrefab = PrefabAPI.InstantiateClone(LegacyResourcesAPI.Load<GameObject>("Prefabs/CharacterMasters/CommandoMonsterMaster"), masterName, true);

            // The master spawns the given body in place of Commando's.
            masterPrefab.GetComponent<CharacterMaster>().bodyPrefab = bodyPrefab;

            // GetComponents returns an array, so destroying the components while looping over it
            // is fine. The master then has no AI behaviour until drivers are added.
            foreach (AISkillDriver skillDriver in masterPrefab.GetComponents<AISkillDriver>())
            {
                UnityEngine.Object.DestroyImmediate(skillDriver);
            }

            Content.AddMasterPrefab(masterPrefab);
            return masterPrefab;
        }

        /// <summary>
        /// Removes every state machine from the body and from the components that list them.
        /// </summary>
        public static void ClearEntityStateMachines(GameObject bodyPrefab)
        {
            foreach (EntityStateMachine machine in bodyPrefab.GetComponents<EntityStateMachine>())
            {
                UnityEngine.Object.DestroyImmediate(machine);
            }

            NetworkStateMachine networkStateMachine = bodyPrefab.GetComponent<NetworkStateMachine>();
            if (networkStateMachine)
            {
                // The network list, death behaviour and stun behaviour would otherwise keep
                // references to the machines just destroyed.
                networkStateMachine.stateMachines = Array.Empty<EntityStateMachine>();
            }

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior)
            {
                // The death machine stays null until AddMainEntityStateMachine sets it.
                deathBehavior.deathStateMachine = null;
                deathBehavior.idleStateMachine = Array.Empty<EntityStateMachine>();
            }

            SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt)
            {
                setStateOnHurt.targetStateMachine = null;
                setStateOnHurt.idleStateMachine = Array.Empty<EntityStateMachine>();
            }
        }

        /// <summary>
        /// The body's main machine: networked, and the one death and stuns act on.
        /// </summary>
        public static void AddMainEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType)
        {
            // CreateEntityStateMachine also appends the machine to NetworkStateMachine, so the
            // main machine is networked like the extra ones.
            EntityStateMachine machine = CreateEntityStateMachine(bodyPrefab, machineName, mainStateType, initialStateType);

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior)
            {
                // Assignment replaces any earlier main machine, so only the last call's machine
                // receives death and stuns.
                deathBehavior.deathStateMachine = machine;
            }

            SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt)
            {
                setStateOnHurt.targetStateMachine = machine;
            }
        }

        /// <summary>
        /// An extra networked machine idling in EntityStates.Idle, set idle on death and stuns.
        /// </summary>
        public static void AddEntityStateMachine(GameObject bodyPrefab, string machineName)
        {
            // Idle is both the main and the initial state, so the machine does nothing until a
            // skill sets a state on it.
            EntityStateMachine machine = CreateEntityStateMachine(bodyPrefab, machineName, typeof(Idle), typeof(Idle));

            CharacterDeathBehavior deathBehavior = bodyPrefab.GetComponent<CharacterDeathBehavior>();
            if (deathBehavior)
            {
                // Appending keeps the machines already listed, so death idles all of them
                // together.
                deathBehavior.idleStateMachine = Append(deathBehavior.idleStateMachine, machine);
            }

            SetStateOnHurt setStateOnHurt = bodyPrefab.GetComponent<SetStateOnHurt>();
            if (setStateOnHurt)
            {
                setStateOnHurt.idleStateMachine = Append(setStateOnHurt.idleStateMachine, machine);
            }
        }

        private static EntityStateMachine CreateEntityStateMachine(GameObject bodyPrefab, string machineName, Type mainStateType, Type initialStateType)
        {
            EntityStateMachine machine = bodyPrefab.AddComponent<EntityStateMachine>();
            machine.customName = machineName;
            // SerializableEntityStateType wraps the Type so it can be stored on the prefab.
            machine.mainStateType = new SerializableEntityStateType(mainStateType);
            machine.initialStateType = new SerializableEntityStateType(initialStateType);

            // If the body has no NetworkStateMachine, the machine is added without being put in
            // any network list.
            NetworkStateMachine networkStateMachine = bodyPrefab.GetComponent<NetworkStateMachine>();
            if (networkStateMachine)
            {
                networkStateMachine.stateMachines = Append(networkStateMachine.stateMachines, machine);
            }

            return machine;
        }

        private static T[] Append<T>(T[] array, T item)
        {
            // A null array counts as empty, and a new array is returned without changing the
            // input. For example, [a] with b appended gives [a, b], and null with b appended gives
            // [b].
            List<T> list = array == null ? new List<T>() : new List<T>(array);
            list.Add(item);
            return list.ToArray();
        }
    }
}
