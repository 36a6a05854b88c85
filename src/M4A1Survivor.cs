/*
 * Defines the M4A1 survivor by overriding the members of a generic SurvivorBase: fixed names, a
 * base stats block, the list of renderer children, and the setup steps the base class drives.
 * InitializeCharacter fixes the order: unlockables and assets load first, then the base setup,
 * then states, tokens, state machines, skills, skins and AI, and finally extra body components and
 * hooks. Most getters are expression-bodied, so each read builds a new object rather than
 * returning a stored one. The settable prefab and model properties are never assigned in this
 * class; its methods only read them.
 */
using BepInEx.Configuration;
using RoR2;
using RoR2.Skills;
using System.Collections.Generic;
using System.Linq;
using UnityEngine;
using HG;
using M4A1Mod.Survivors.M4A1.Components;
using static M4A1Mod.Survivors.M4A1.Constants.Misc;
using RoR2.UI;
using RoR2.Audio;
using EntityStates;
using UnityEngine.Events;
using static RoR2.CharacterModel;

namespace M4A1Mod.Survivors.M4A1
{
    public class M4A1Survivor : Modules.Characters.SurvivorBase<M4A1Survivor>
    {

        public override string assetBundleName => "m4a1bundle";
        public override string bodyName => "M4A1Body";
        /// <summary>
        /// The master name comes from the dummy link constants, so the player master and those
        /// constants share one string.
        /// </summary>
        public override string masterName => Constants.DummyLink.Skill.masterName;

        public override string modelPrefabName => "mdlM4A1";
        public override string displayPrefabName => "M4A1Display";

        /// <summary>
        /// Tokens builds every key from this prefix, but Unlockables repeats it as literal text, so
        /// a change here must also be made there for the mastery tokens to match.
        /// </summary>
        public const string M4A1_PREFIX = "TORVIFEN_M4A1_";

        public override string survivorTokenPrefix => M4A1_PREFIX;

        /// <summary>
        /// Expression-bodied, so every read builds a new BodyInfo, loads the portrait from
        /// assetBundle again and calls InitialisePod; assetBundle must already be assigned before
        /// the first read. The name and subtitle tokens must match the NAME and SUBTITLE keys
        /// registered in Tokens. With autoCalculateLevelStats false, the explicit growth fields
        /// carry the per-level values.
        /// </summary>
        public override Modules.Characters.BodyInfo bodyInfo => new Modules.Characters.BodyInfo
        {
            bodyName = bodyName,
            bodyNameToken = M4A1Survivor.M4A1_PREFIX + "NAME",
            subtitleNameToken = M4A1_PREFIX + "SUBTITLE",

            characterPortrait = assetBundle.LoadAsset<Texture>(characterPortraitIconName),
            bodyColor = Color.green,

            sortPosition = 100,

            bodyFlags = CharacterBody.BodyFlags.ImmuneToExecutes | CharacterBody.BodyFlags.SprintAnyDirection,
            crosshair = Modules.MyAssets.LoadCrosshair("Standard"),
            podPrefab = InitialisePod(),

            autoCalculateLevelStats = false,

            maxHealth = Constants.Stats.healthBase,
            healthGrowth = Constants.Stats.healthGrowth,
            damage = Constants.Stats.damageBase,
            damageGrowth = Constants.Stats.damageGrowth,
            healthRegen = Constants.Stats.healthRegenBase,
            regenGrowth = Constants.Stats.healthRegenGrowth,
            armor = Constants.Stats.armorBase,
            jumpCount = 1,
            moveSpeed = Constants.Stats.moveSpeedBase,
        };

        /// <summary>
        /// Each entry sets only childName, so every other CustomRendererInfo field keeps its
        /// default, and a new array is built on each read. The names are used verbatim, including
        /// spaces, a dot and parenthesised suffixes, so added entries have to be spelled exactly.
        /// </summary>
        public override Modules.CustomRendererInfo[] customRendererInfos => new Modules.CustomRendererInfo[]
        {
            new Modules.CustomRendererInfo
            {
                childName = "body"
            },
            new Modules.CustomRendererInfo
            {
                childName = "body_belt"
            },
            new Modules.CustomRendererInfo
            {
                childName = "body_hand_left"
            },
            new Modules.CustomRendererInfo
            {
                childName = "body_hand_right"
            },
            new Modules.CustomRendererInfo
            {
                childName = "body_leg"
            },
            new Modules.CustomRendererInfo
            {
                childName = "body_leg_kneeprotector"
            },
            new Modules.CustomRendererInfo
            {
                childName = "cloth_armband_metal"
            },
            new Modules.CustomRendererInfo
            {
                childName = "cloth_armband_tech"
            },
            new Modules.CustomRendererInfo
            {
                childName = "cloth_jacket_armband"
            },
            new Modules.CustomRendererInfo
            {
                childName = "cloth_leg_band"
            },
            new Modules.CustomRendererInfo
            {
                childName = "cloth_leg_piece"
            },
            new Modules.CustomRendererInfo
            {
                childName = "cloth_mask"
            },
            new Modules.CustomRendererInfo
            {
                childName = "cloth_radio"
            },
            new Modules.CustomRendererInfo
            {
                childName = "cloth_thigh_tech"
            },
            new Modules.CustomRendererInfo
            {
                childName = "cloth_waistjacket"
            },
            new Modules.CustomRendererInfo
            {
                childName = "cloth_waistjacket_cover"
            },
            new Modules.CustomRendererInfo
            {
                childName = "hair_cap"
            },
            new Modules.CustomRendererInfo
            {
                childName = "hair_front"
            },
            new Modules.CustomRendererInfo
            {
                childName = "hair_green"
            },
            new Modules.CustomRendererInfo
            {
                childName = "hair_rear"
            },
            new Modules.CustomRendererInfo
            {
                childName = "hair_rear.001"
            },
            new Modules.CustomRendererInfo
            {
                childName = "hair_side"
            },
            new Modules.CustomRendererInfo
            {
                childName = "hair_side1"
            },
            new Modules.CustomRendererInfo
            {
                childName = "head_expressions"
            },
            new Modules.CustomRendererInfo
            {
                childName = "head_eye"
            },
            new Modules.CustomRendererInfo
            {
                childName = "head_eye_glint"
            },
            new Modules.CustomRendererInfo
            {
                childName = "head_eye_shadow"
            },
            new Modules.CustomRendererInfo
            {
                childName = "head_glint"
            },
            new Modules.CustomRendererInfo
            {
                childName = "head_headset"
            },
            new Modules.CustomRendererInfo
            {
                childName = "head_mouth"
            },
            new Modules.CustomRendererInfo
            {
                childName = "head_nose_shadow"
            },
            new Modules.CustomRendererInfo
            {
                childName = "head_rm1"
            },
            new Modules.CustomRendererInfo
            {
                childName = "head_rm1_eyebrows"
            },
            new Modules.CustomRendererInfo
            {
                childName = "ne_head_rm1"
            },
            new Modules.CustomRendererInfo
            {
                childName = "M4A1S_CS2"
            },
            new Modules.CustomRendererInfo
            {
                childName = "M4A1S_CS2 (Inactive)"
            },
            new Modules.CustomRendererInfo
            {
                childName = "Particle Cannon"
            },
            new Modules.CustomRendererInfo
            {
                childName = "Particle Cannon (Open)"
            },
            new Modules.CustomRendererInfo
            {
                childName = "Shotgun"
            },
            new Modules.CustomRendererInfo
            {
                childName = "Shotgun (Inactive)"
            },
            new Modules.CustomRendererInfo
            {
                childName = "Minigun"
            },
            new Modules.CustomRendererInfo
            {
                childName = "Minigun Barrel"
            },
        };

        /// <summary>
        /// Reads the static field at call time; Unlockables.Init assigns only the mastery def,
        /// leaving this field at its null initial value.
        /// </summary>
        public override UnlockableDef characterUnlockableDef => Unlockables.characterUnlockableDef;

        /// <summary>
        /// Returns a new ItemDisplays instance on every read.
        /// </summary>
        public override Modules.Characters.ItemDisplaysBase itemDisplays => new ItemDisplays();

        //the assetbundle to be loaded for the character, usually just holds the character model
        public override AssetBundle assetBundle { get; protected set; }

        //the base CharacterBody of the character. Full of missing components that are lazy to add in Unity, such as SkillLocator
        public override GameObject bodyPrefab { get; protected set; }

        /// <summary>
        /// None of these four are assigned in this class; the setup methods dereference them
        /// without null checks, so they must be filled before those steps run.
        /// </summary>
        public override CharacterBody prefabCharacterBody { get; protected set; }
        public override GameObject characterModelObject { get; protected set; }

        public override CharacterModel prefabCharacterModel { get; protected set; }

        public override GameObject displayPrefab { get; protected set; }

        public override void Initialize()
        {
            base.Initialize();
        }

        public override void InitializeCharacter()
        {


            // Unlockables.Init loads its icon through
            // CharacterBase<M4A1Survivor>.instance.assetBundle, so both the static instance and
            // the bundle must be set before this method runs; Assets.Init then receives the same
            // bundle.
            Unlockables.Init();
            Assets.Init(assetBundle);

            //need the character unlockable before you initialize the survivordef
            base.InitializeCharacter();

            States.Init();
            Tokens.Init();

            // Each of these works on bodyPrefab or prefabCharacterModel, which only have
            // meaningful values once base.InitializeCharacter has run; the master setup stays last
            // so it sees the body with skills and skins attached.
            InitializeEntityStateMachines();
            InitializeSkills();
            InitializeSkins();
            InitializeCharacterMaster();

            // Adds components after skills and skins exist, so they are attached to the finished
            // prefab.
            AdditionalBodySetup();

            // The hook setup gets the prefab CharacterBody and the display prefab name bundled in
            // one props object.
            Hooks.Init.InitHooks(new Hooks.Init.HookInitProps()
            {
                characterBody = prefabCharacterBody,
                displayPrefabName = displayPrefabName,
            });

            //Doing this here because the above has to be run before the character select screen is loaded
            if (Utils.PluginAvailability.RiskOfOptions)
            {
                SetupRiskOfOptions();
            }
        }

        /// <summary>
        /// Adds the weapon visibility and dummy link spawn components to the body, then optional
        /// components to named model children. Child lookups are null-conditioned, so a model
        /// without Minigun Barrel, MilkerL or MilkerR simply skips that component. The ChildLocator
        /// itself is used directly, so characterModelObject must carry one.
        /// </summary>
        private void AdditionalBodySetup()
        {
            AddHitboxes();
            bodyPrefab.AddComponent<M4A1WeaponVisibility>();
            bodyPrefab.AddComponent<M4A1DummyLinkSpawnModify>();

            ChildLocator childLocator = characterModelObject.GetComponent<ChildLocator>();
            // These two debug lines report whether the ChildLocator and the Minigun Barrel child
            // were found; they repeat the lookups rather than reuse childLocator.
            Log.DebugConditional($"child locator {(characterModelObject.GetComponent<ChildLocator>() == null ? "is null": "is not null")}", Log.DebugLevel.Normal);
            Log.DebugConditional($"barrel {(characterModelObject.GetComponent<ChildLocator>()?.FindChildGameObject("Minigun Barrel") == null ? "is null" : "is not null")}", Log.DebugLevel.Normal);

            // MilkerL and MilkerR each get their own M4A1JiggleBone instance.
            childLocator.FindChildGameObject("Minigun Barrel")?.AddComponent<M4A1MinigunRotator>();
            childLocator.FindChildGameObject("MilkerL")?.AddComponent<M4A1JiggleBone>();
            childLocator.FindChildGameObject("MilkerR")?.AddComponent<M4A1JiggleBone>();

            // Emote setup runs only when the CustomEmotesAPI plugin is reported present, and gets
            // the same bundle, body and body name used elsewhere.
            if (Utils.PluginAvailability.CustomEmotesAPI)
            {
                Emotes.Init(assetBundle, prefabCharacterBody, bodyName);
            }

        }

        /// <summary>
        /// Uses the same portrait sprite as the character and the default skin for the mod settings
        /// icon; it is only called when Risk of Options is reported present.
        /// </summary>
        private void SetupRiskOfOptions()
        {
            RiskOfOptions.ModSettingsManager.SetModIcon(assetBundle.LoadAsset<Sprite>(characterPortraitIconName));
            RiskOfOptions.ModSettingsManager.SetModDescription("emfoh");
        }

        public void AddHitboxes()
        {
            ChildLocator childLocator = characterModelObject.GetComponent<ChildLocator>();

        }

        /// <summary>
        /// Leaves the body with exactly four state machines: the main Body machine, given
        /// GenericCharacterMain and SpawnTeleporterState as its two state types, plus three named
        /// machines.
        /// </summary>
        public override void InitializeEntityStateMachines()
        {
            //clear existing state machines from your cloned body
            //probably not necessary considering how this CharacterBody doesn't have any as passed out of Cloning
            //but i didn't know that when i wrote this and it's staying because i doubt it'll ever be a problem
            Modules.Prefabs.ClearEntityStateMachines(bodyPrefab);

            //the main "Body" state machine has some special properties
            Modules.Prefabs.AddMainEntityStateMachine(bodyPrefab, "Body", typeof(EntityStates.GenericCharacterMain), typeof(EntityStates.SpawnTeleporterState));

            // Each named machine holds its own current state, so states in Weapon, Weapon2 and
            // Particle Cannon can run alongside whatever Body is doing. Skill or state code that
            // targets a machine must use these exact names.
            Modules.Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon");
            Modules.Prefabs.AddEntityStateMachine(bodyPrefab, "Weapon2");
            Modules.Prefabs.AddEntityStateMachine(bodyPrefab, "Particle Cannon");
        }

        public override void InitializeSkills()
        {
            // Existing GenericSkills are removed and new skill families created first, so
            // SkillDefs.Init runs against a body with only fresh families, using the same bundle
            // and body name.
            Modules.Skills.ClearGenericSkills(bodyPrefab);
            Modules.Skills.CreateSkillFamilies(bodyPrefab);

            SkillDefs.Init(bodyPrefab, assetBundle, bodyName);
        }

        /// <summary>
        /// Builds a list holding one default skin made from the model's base renderer infos, then
        /// copies it into the controller's array; any further skin has to be added to the list
        /// before that final assignment.
        /// </summary>
        public override void InitializeSkins()
        {
            ModelSkinController skinController = prefabCharacterModel.gameObject.AddComponent<ModelSkinController>();
            ChildLocator childLocator = prefabCharacterModel.GetComponent<ChildLocator>();

            CharacterModel.RendererInfo[] baseRendererInfos = prefabCharacterModel.baseRendererInfos;

            List<SkinDef> skins = new List<SkinDef>();

            #region DefaultSkin
            // The portrait sprite doubles as the skin icon, and the prefab model object is passed
            // as the skin's root.
            SkinDef defaultSkin = Modules.Skins.CreateSkinDef("DEFAULT_SKIN",
                assetBundle.LoadAsset<Sprite>(characterPortraitIconName),
                baseRendererInfos,
                prefabCharacterModel.gameObject,
                null);
            skins.Add(defaultSkin);
            #endregion


            skinController.skins = skins.ToArray();
        }

        //called after InitializeSkills, after InitializeSkins
        public override void InitializeCharacterMaster()
        {
            // Passes the finished body prefab together with the shared master name.
            AI.Init(bodyPrefab, masterName);
        }



        /// <summary>
        /// Returns whatever Assets.helicopterDropPod holds at call time; since bodyInfo calls this
        /// on every read, the pod used depends on when bodyInfo is read relative to Assets.Init.
        /// </summary>
        public GameObject InitialisePod()
        {
            return Assets.helicopterDropPod;
        }

    }
}
