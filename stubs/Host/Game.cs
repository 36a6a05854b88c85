// Stand-in for the game's own flow, driven by a host program (the example or a test): load the
// plug-ins (the chainloader), load content into the catalogs, raise the main menu, show a character
// select display, start a run with the local player in the survivor's drop pod, place enemies, press
// inputs, step time and go on to the next stage. The stand-in has no scenes: a stage is a Stage, a
// SceneInfo with rings of ground nodes and the flat ground plane.
using System.Collections.Generic;
using System.Linq;
using System.Reflection;
using BepInEx.Bootstrap;
using RoR2;
using RoR2.ContentManagement;
using RoR2.Navigation;
using RoR2.UI;
using RoR2.UI.MainMenu;
using UnityEngine;

namespace StandIn
{
    public static class Game
    {
        static readonly List<Assembly> pluginAssemblies = new List<Assembly>();
        static readonly List<GameObject> hostObjects = new List<GameObject>();
        public static CharacterMaster localPlayer { get; private set; }
        public static readonly Dictionary<SkillSlot, SkillIcon> hud = new Dictionary<SkillSlot, SkillIcon>();

        /// <summary>BepInEx's part: starts every [BepInPlugin] class of the plug-in's assembly.</summary>
        public static void LoadPlugins(Assembly assembly)
        {
            pluginAssemblies.Add(assembly);
            Chainloader.LoadPlugins(assembly);
        }

        /// <summary>Starts one optional plug-in's stand-in (RiskOfOptions, CustomEmotesAPI, AncientScepter).</summary>
        public static void LoadOptionalPlugin(System.Type standInPlugin) => Chainloader.LoadPlugin(standInPlugin);

        /// <summary>The game's part after the plug-ins woke: content into the catalogs, achievements, main menu.</summary>
        public static void LoadContentAndShowMainMenu()
        {
            ContentManager.LoadContent();
            foreach (var assembly in pluginAssemblies) AchievementManager.RegisterAchievements(assembly);
            hostObjects.AddRange(Engine.SceneObjects().Where(g => g.transform.parent == null));
            hostObjects.Add(new GameObject("RoR2Application", typeof(RoR2Application)));
            hostObjects.Add(new GameObject("MainMenu", typeof(MainMenuController)));
            Engine.Step(Time.fixedDeltaTime);
        }

        /// <summary>Shows the survivor's display as the character select screen does.</summary>
        public static GameObject ShowCharacterSelectDisplay(string survivorName)
        {
            var display = Object.Instantiate(SurvivorCatalog.FindSurvivorDef(survivorName).displayPrefab);
            Engine.Step(Time.fixedDeltaTime);
            return display;
        }

        /// <summary>Starts a run: a stage with ground nodes, the local player's master with the
        /// survivor's body seated in its pod, and the HUD's skill icons. Whatever an earlier run left
        /// is gone, and so are the lists of what was seen.</summary>
        public static CharacterMaster StartRun(string survivorName, DifficultyIndex difficulty = DifficultyIndex.Normal, SceneDef sceneDef = null, Dictionary<SkillSlot, int> loadout = null)
        {
            Engine.ResetScene(hostObjects);
            UnityEngine.Random.InitState(1);
            Engine.errors.Clear();
            AkSoundEngine.posted.Clear();
            AkSoundEngine.rtpcValues.Clear();
            BulletAttack.fired.Clear();
            BlastAttack.fired.Clear();
            EffectManager.spawned.Clear();
            RoR2.Audio.PointSoundManager.emitted.Clear();
            RoR2.Projectile.ProjectileManager.instance.fired.Clear();
            var survivor = SurvivorCatalog.FindSurvivorDef(survivorName);
            var run = new GameObject("Run").AddComponent<Run>();
            run.selectedDifficulty = difficulty;
            UnityEngine.Object.DontDestroyOnLoad(run.gameObject);
            var masterObject = new GameObject("PlayerMaster(Clone)");
            masterObject.AddComponent<Inventory>();
            var controller = masterObject.AddComponent<PlayerCharacterMasterController>();
            foreach (var choice in loadout ?? new Dictionary<SkillSlot, int>()) controller.loadout[choice.Key] = choice.Value;
            localPlayer = masterObject.AddComponent<CharacterMaster>();
            localPlayer.teamIndex = TeamIndex.Player;
            localPlayer.bodyPrefab = survivor.bodyPrefab;
            UnityEngine.Object.DontDestroyOnLoad(masterObject);
            Engine.Step(Time.fixedDeltaTime);
            NewStage(sceneDef ?? ScriptableObject.CreateInstance<SceneDef>(), true);
            return localPlayer;
        }

        static void NewStage(SceneDef sceneDef, bool inPod)
        {
            var stageObject = new GameObject("Stage");
            var stage = stageObject.AddComponent<Stage>();
            stage.sceneDef = sceneDef;
            stage.playerSpawnTransform = new GameObject("PlayerSpawn").transform;
            var info = stageObject.AddComponent<SceneInfo>();
            info.groundNodes = ScriptableObject.CreateInstance<NodeGraph>();
            for (int ring = 1; ring <= 12; ring++)
                for (int a = 0; a < 12; a++)
                    info.groundNodes.positions.Add(Quaternion.Euler(0f, a * 30f, 0f) * new Vector3(0f, 0f, ring * 5f));
            stage.RespawnAllNPCs();
            stage.RespawnCharacter(localPlayer);
            var body = localPlayer.GetBody();
            if (inPod && body.preferredPodPrefab)
            {
                var pod = Object.Instantiate(body.preferredPodPrefab, Vector3.zero, Quaternion.identity);
                pod.GetComponent<VehicleSeat>().AssignPassenger(body.gameObject);
            }
            BuildHud();
            Engine.Step(Time.fixedDeltaTime);
        }

        /// <summary>Goes on to a new stage: the scene is unloaded but for what is kept across loads (the
        /// run, the masters), the NPC masters come back and then the local player, out of any pod.</summary>
        public static void AdvanceStage(SceneDef sceneDef = null)
        {
            Engine.UnloadScene();
            NewStage(sceneDef ?? ScriptableObject.CreateInstance<SceneDef>(), false);
        }

        /// <summary>The skill icons, bound each frame to the local player's current body as the game's HUD is.</summary>
        static void BuildHud()
        {
            foreach (var icon in hud.Values) if (icon) Object.Destroy(icon.gameObject);
            hud.Clear();
            new GameObject("HUD", typeof(Hud));
            foreach (SkillSlot slot in new[] { SkillSlot.Primary, SkillSlot.Secondary, SkillSlot.Utility, SkillSlot.Special })
            {
                var iconObject = new GameObject("SkillIcon " + slot);
                var icon = iconObject.AddComponent<SkillIcon>();
                icon.iconImage = new GameObject("Icon").AddComponent<UnityEngine.UI.Image>();
                icon.stockText = new GameObject("Stock").AddComponent<TMPro.TextMeshProUGUI>();
                icon.cooldownText = new GameObject("Cooldown").AddComponent<TMPro.TextMeshProUGUI>();
                foreach (var part in new Component[] { icon.iconImage, icon.stockText, icon.cooldownText }) part.transform.SetParent(iconObject.transform);
                hud[slot] = icon;
            }
        }

        class Hud : MonoBehaviour
        {
            void Update()
            {
                foreach (var icon in hud) icon.Value.targetSkill = localBody ? localBody.skillLocator.GetSkill(icon.Key) : null;
            }
        }

        public static CharacterBody localBody => localPlayer ? localPlayer.GetBody() : null;
        /// <summary>What the local player holds down and where they aim.</summary>
        public static PlayerCharacterMasterController controls => localPlayer.GetComponent<PlayerCharacterMasterController>();

        /// <summary>Places a monster body with the given health at the point.</summary>
        public static CharacterBody SpawnEnemy(Vector3 position, float health = 1000f)
        {
            var enemy = new GameObject("EnemyBody");
            enemy.SetActive(false);
            enemy.transform.position = position;
            var body = enemy.AddComponent<CharacterBody>();
            body.baseMaxHealth = health;
            body.levelMaxHealth = 0f;
            body.baseArmor = 0f;
            enemy.AddComponent<TeamComponent>().teamIndex = TeamIndex.Monster;
            var healthComponent = enemy.AddComponent<HealthComponent>();
            enemy.AddComponent<CharacterDeathBehavior>();
            enemy.AddComponent<CharacterMotor>();
            var hurtBox = enemy.AddComponent<HurtBox>();
            hurtBox.healthComponent = healthComponent;
            hurtBox.radius = 1f;
            hurtBox.center = Vector3.up;
            enemy.layer = LayerIndex.entityPrecise.intVal;
            enemy.SetActive(true);
            return body;
        }

        /// <summary>Places a monster driven by its AI: a master from the given prefab with its body at the point.</summary>
        public static CharacterMaster SpawnMonster(GameObject masterPrefab, Vector3 position)
        {
            var master = Object.Instantiate(masterPrefab).GetComponent<CharacterMaster>();
            master.teamIndex = TeamIndex.Monster;
            master.SpawnBody(position, Quaternion.identity);
            return master;
        }

        /// <summary>Asks the local player's vehicle to let them out.</summary>
        public static bool RequestVehicleExit()
        {
            var body = localBody;
            return body && body.currentVehicle && body.currentVehicle.RequestExit(body.gameObject);
        }

        public static void Step(float seconds) => Engine.Step(seconds);
    }
}
