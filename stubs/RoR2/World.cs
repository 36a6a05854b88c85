// Stand-in for the game's world (RoR2, RoR2.Navigation): the application object, runs with their
// endings and difficulties, stages and scenes, a node graph of ground nodes, teleports, the survivor
// pod and its vehicle seat, the event objects the plug-in hooks and the achievement registration
// attribute.
using System;
using System.Collections.Generic;
using System.Linq;
using RoR2.Navigation;
using RoR2.Skills;
using UnityEngine;
using UnityEngine.Networking;

namespace RoR2
{
    public class RoR2Application : MonoBehaviour
    {
        public static RoR2Application instance;
        void Awake()
        {
            instance = this;
            DontDestroyOnLoad(gameObject);
        }
    }

    public class Run : MonoBehaviour
    {
        public static Run instance;
        public static event Action<Run, RunReport> onClientGameOverGlobal;
        public DifficultyIndex selectedDifficulty = DifficultyIndex.Normal;
        public bool isGameOverServer { get; private set; }

        static readonly On.RoR2.Run.orig_Start startBody = self => instance = self;
        public void Start() => On.HookEndpoints.Chain<On.RoR2.Run.hook_Start, On.RoR2.Run.orig_Start>(startBody)(this);

        /// <summary>The run is lost once every player master has lost its body and none prevents game over.</summary>
        void FixedUpdate()
        {
            var players = CharacterMaster.readOnlyInstancesList.Where(m => m.GetComponent<PlayerCharacterMasterController>()).ToList();
            if (!isGameOverServer && players.Count > 0 && players.All(m => m.lostBodyToDeath && !m.preventGameOver)) BeginGameOver(RoR2Content.GameEndings.StandardLoss);
        }

        public GameObject GetTeleportEffectPrefab(GameObject bodyObject) => LegacyResourcesAPI.Load<GameObject>("Prefabs/Effects/TeleportOutBoom");

        /// <summary>Ends the run with the given ending and tells every listener.</summary>
        public void BeginGameOver(GameEndingDef ending)
        {
            isGameOverServer = true;
            onClientGameOverGlobal?.Invoke(this, new RunReport { gameEnding = ending, ruleBook = new RuleBook { difficulty = selectedDifficulty } });
        }
    }

    public class GameEndingDef : ScriptableObject
    {
        public bool isWin;
    }

    public static partial class RoR2Content
    {
    public static class GameEndings
    {
        public static readonly GameEndingDef MainEnding = new GameEndingDef { name = "MainEnding", isWin = true };
        public static readonly GameEndingDef ObliterationEnding = new GameEndingDef { name = "ObliterationEnding", isWin = false };
        public static readonly GameEndingDef StandardLoss = new GameEndingDef { name = "StandardLoss", isWin = false };
    }
    }

    public class RuleBook
    {
        public DifficultyIndex difficulty;
        public DifficultyIndex FindDifficulty() => difficulty;
    }

    public class RunReport
    {
        public GameEndingDef gameEnding;
        public RuleBook ruleBook;
    }

    public enum DifficultyIndex { Easy, Normal, Hard, Eclipse1 }

    public class DifficultyDef
    {
        public float scalingValue;
        public bool countsAsHardMode;
    }

    public static class DifficultyCatalog
    {
        /// <summary>Drizzle 1, Rainstorm 2, Monsoon 3, Eclipse 3.</summary>
        public static DifficultyDef GetDifficultyDef(DifficultyIndex index) => index switch
        {
            DifficultyIndex.Easy => new DifficultyDef { scalingValue = 1f },
            DifficultyIndex.Normal => new DifficultyDef { scalingValue = 2f },
            DifficultyIndex.Hard => new DifficultyDef { scalingValue = 3f, countsAsHardMode = true },
            DifficultyIndex.Eclipse1 => new DifficultyDef { scalingValue = 3f, countsAsHardMode = true },
            _ => null
        };
    }

    public class SceneDef : ScriptableObject
    {
        public bool suppressNpcEntry;
        public bool suppressPlayerEntry;
    }

    public class Stage : MonoBehaviour
    {
        public static Stage instance;
        public SceneDef sceneDef;
        public Transform playerSpawnTransform;

        void Awake() => instance = this;
        public Transform GetPlayerSpawnTransform() => playerSpawnTransform;

        static readonly On.RoR2.Stage.orig_RespawnCharacter respawnCharacter = (self, master) => master.Respawn(self.playerSpawnTransform ? self.playerSpawnTransform.position : Vector3.zero, Quaternion.identity);
        /// <summary>Unless the scene keeps NPCs out, every NPC master kept across the load gets a body
        /// at a random ground node 10 to 100 units from the player spawn point (else at the point).</summary>
        static readonly On.RoR2.Stage.orig_RespawnAllNPCs respawnAllNPCs = self =>
        {
            if (self.sceneDef.suppressNpcEntry) return;
            var spawn = self.GetPlayerSpawnTransform();
            var graph = SceneInfo.instance ? SceneInfo.instance.GetNodeGraph(MapNodeGroup.GraphType.Ground) : null;
            foreach (var master in CharacterMaster.readOnlyInstancesList.ToList())
            {
                if (master.GetComponent<PlayerCharacterMasterController>() || !Util.IsDontDestroyOnLoad(master.gameObject)) continue;
                var nodes = new List<NodeGraph.NodeIndex>();
                graph?.FindNodesInRange(spawn.position, 10f, 100f, HullMask.Human, nodes);
                Vector3 position = spawn.position;
                if (nodes.Count > 0) graph.GetNodePosition(nodes[UnityEngine.Random.Range(0, nodes.Count)], out position);
                master.Respawn(position, spawn.rotation, true);
            }
        };
        public void RespawnCharacter(CharacterMaster characterMaster) => On.HookEndpoints.Chain<On.RoR2.Stage.hook_RespawnCharacter, On.RoR2.Stage.orig_RespawnCharacter>(respawnCharacter)(this, characterMaster);
        public void RespawnAllNPCs() => On.HookEndpoints.Chain<On.RoR2.Stage.hook_RespawnAllNPCs, On.RoR2.Stage.orig_RespawnAllNPCs>(respawnAllNPCs)(this);
    }

    public class MapNodeGroup : MonoBehaviour
    {
        public enum GraphType { Ground }
    }

    public class SceneInfo : MonoBehaviour
    {
        public static SceneInfo instance;
        public NodeGraph groundNodes;
        void Awake() => instance = this;
        public NodeGraph GetNodeGraph(MapNodeGroup.GraphType type) => type == MapNodeGroup.GraphType.Ground ? groundNodes : null;
    }

    public static class TeleportHelper
    {
        /// <summary>
        /// This stub only moves the transform and zeroes the motor's velocity, ignoring
        /// forceOutOfVehicle, whereas the game's helper first ejects the body from its current
        /// vehicle when that flag is set.
        /// </summary>
        public static void TeleportBody(CharacterBody body, Vector3 targetFootPosition, bool forceOutOfVehicle = false)
        {
            body.transform.position = targetFootPosition;
            var motor = body.characterMotor;
            if (motor) motor.velocity = Vector3.zero;
        }
    }

    /// <summary>A list of callbacks that may set a result; the first that does wins.</summary>
    public class CallbackCheck<TResult, TArg> where TResult : struct
    {
        public delegate void CallbackDelegate(TArg argument, ref TResult? resultOverride);
        readonly List<CallbackDelegate> callbacks = new List<CallbackDelegate>();
        public void AddCallback(CallbackDelegate callback) => callbacks.Add(callback);
        public void RemoveCallback(CallbackDelegate callback) => callbacks.Remove(callback);
        public TResult? Evaluate(TArg argument)
        {
            TResult? result = null;
            foreach (var c in callbacks.ToList())
            {
                c(argument, ref result);
                if (result.HasValue) break;
            }
            return result;
        }
    }

    /// <summary>Refuses the seat's exit requests until exit is allowed.</summary>
    public class SurvivorPodController : MonoBehaviour
    {
        public Transform cameraBone;
        public bool exitAllowed;

        void Awake() => GetComponent<VehicleSeat>().handleVehicleExitRequestServer.AddCallback(CheckExit);
        void CheckExit(GameObject passenger, ref bool? result)
        {
            if (!exitAllowed) result = false;
        }
    }

    /// <summary>Holds one passenger at seatPosition; an exit request asks handleVehicleExitRequestServer.</summary>
    public class VehicleSeat : MonoBehaviour
    {
        public Transform seatPosition;
        public Transform exitPosition;
        public bool hidePassenger;
        public EntityStates.SerializableEntityStateType passengerState;
        public string exitVehicleContextString;
        public bool disablePassengerMotor;
        public bool isEquipmentActivationAllowed;
        public bool shouldProximityHighlight;
        public readonly CallbackCheck<bool, GameObject> handleVehicleExitRequestServer = new CallbackCheck<bool, GameObject>();
        public CharacterBody currentPassengerBody { get; private set; }
        public bool hasPassenger => currentPassengerBody;

        public void AssignPassenger(GameObject passenger)
        {
            currentPassengerBody = passenger.GetComponent<CharacterBody>();
            currentPassengerBody.currentVehicle = this;
            if (seatPosition) passenger.transform.position = seatPosition.position;
        }

        /// <summary>Returns whether the seat let the passenger out.</summary>
        public bool RequestExit(GameObject passenger) => handleVehicleExitRequestServer.Evaluate(passenger) ?? false;

        public void EjectPassenger(GameObject passenger)
        {
            if (!currentPassengerBody || currentPassengerBody.gameObject != passenger) return;
            if (exitPosition) passenger.transform.position = exitPosition.position;
            currentPassengerBody.currentVehicle = null;
            currentPassengerBody = null;
        }
    }

    public class TeleporterInteraction : MonoBehaviour
    {
        public class IdleState : EntityStates.BaseState
        {
            static readonly On.RoR2.TeleporterInteraction.IdleState.orig_OnInteractionBegin body = (self, activator) => { };
            public void OnInteractionBegin(Interactor activator) => On.HookEndpoints.Chain<On.RoR2.TeleporterInteraction.IdleState.hook_OnInteractionBegin, On.RoR2.TeleporterInteraction.IdleState.orig_OnInteractionBegin>(body)(this, activator);
        }
    }

    public class PurchaseInteraction : MonoBehaviour
    {
        static readonly On.RoR2.PurchaseInteraction.orig_OnInteractionBegin body = (self, activator) => { };
        public void OnInteractionBegin(Interactor activator) => On.HookEndpoints.Chain<On.RoR2.PurchaseInteraction.hook_OnInteractionBegin, On.RoR2.PurchaseInteraction.orig_OnInteractionBegin>(body)(this, activator);
    }

    public class VoidRaidGauntletExitController : MonoBehaviour
    {
        static readonly On.RoR2.VoidRaidGauntletExitController.orig_OnBodyTeleport body = (self, b) => { };
        public void OnBodyTeleport(CharacterBody characterBody) => On.HookEndpoints.Chain<On.RoR2.VoidRaidGauntletExitController.hook_OnBodyTeleport, On.RoR2.VoidRaidGauntletExitController.orig_OnBodyTeleport>(body)(this, characterBody);
    }

    public class MapZone : MonoBehaviour
    {
        static readonly On.RoR2.MapZone.orig_OnTriggerEnter body = (self, other) => { };
        public void OnTriggerEnter(Collider other) => On.HookEndpoints.Chain<On.RoR2.MapZone.hook_OnTriggerEnter, On.RoR2.MapZone.orig_OnTriggerEnter>(body)(this, other);
    }

    public class ZiplineVehicle : MonoBehaviour
    {
        static readonly On.RoR2.ZiplineVehicle.orig_OnPassengerExit body = (self, passenger) => { };
        public void OnPassengerExit(GameObject passenger) => On.HookEndpoints.Chain<On.RoR2.ZiplineVehicle.hook_OnPassengerExit, On.RoR2.ZiplineVehicle.orig_OnPassengerExit>(body)(this, passenger);
    }

    public class ZiprailVehicle : MonoBehaviour
    {
        public CharacterBody _passengerBody;
        static readonly On.RoR2.ZiprailVehicle.orig_OnPassengerExit body = (self, passenger) => self._passengerBody = null;
        public void OnPassengerExit(GameObject passenger) => On.HookEndpoints.Chain<On.RoR2.ZiprailVehicle.hook_OnPassengerExit, On.RoR2.ZiprailVehicle.orig_OnPassengerExit>(body)(this, passenger);
    }

    public class HoldoutZoneController : MonoBehaviour
    {
        static readonly On.RoR2.HoldoutZoneController.orig_OnEnable body = self => { };
        void OnEnable() => On.HookEndpoints.Chain<On.RoR2.HoldoutZoneController.hook_OnEnable, On.RoR2.HoldoutZoneController.orig_OnEnable>(body)(this);
    }

    [AttributeUsage(AttributeTargets.Class)]
    public class RegisterAchievementAttribute : Attribute
    {
        public readonly string identifier, unlockableRewardIdentifier, prerequisiteAchievementIdentifier;
        public readonly uint lunarCoinReward;
        public readonly Type serverTrackerType;
        public RegisterAchievementAttribute(string identifier, string unlockableRewardIdentifier, string prerequisiteAchievementIdentifier, uint lunarCoinReward, Type serverTrackerType = null)
        {
            this.identifier = identifier;
            this.unlockableRewardIdentifier = unlockableRewardIdentifier;
            this.prerequisiteAchievementIdentifier = prerequisiteAchievementIdentifier;
            this.lunarCoinReward = lunarCoinReward;
            this.serverTrackerType = serverTrackerType;
        }
    }
}

namespace RoR2.Navigation
{
    [Flags] public enum HullMask { None = 0, Human = 1 }
    [Flags] public enum NodeFlags : byte { None = 0 }

    /// <summary>Ground nodes at fixed positions.</summary>
    public class NodeGraph : ScriptableObject
    {
        public struct NodeIndex { public int nodeIndex; public NodeIndex(int i) { nodeIndex = i; } }
        public readonly List<Vector3> positions = new List<Vector3>();

        IEnumerable<NodeIndex> InRange(Vector3 position, float minRange, float maxRange) =>
            Enumerable.Range(0, positions.Count).Where(i => (positions[i] - position).magnitude is var d && d >= minRange && d <= maxRange).Select(i => new NodeIndex(i));

        /// <summary>
        /// This stub ignores hullMask and adds every node whose distance lies from minRange to
        /// maxRange inclusive, whereas the game's graph also skips nodes that the given hull cannot
        /// use.
        /// </summary>
        public void FindNodesInRange(Vector3 position, float minRange, float maxRange, HullMask hullMask, List<NodeIndex> dest) => dest.AddRange(InRange(position, minRange, maxRange));
        /// <summary>
        /// This stub ignores hullMask, both flag sets and preventOverhead and returns the same
        /// nodes as the plain range search, unlike the game's graph, which filters nodes by them.
        /// </summary>
        public List<NodeIndex> FindNodesInRangeWithFlagConditions(Vector3 position, float minRange, float maxRange, HullMask hullMask, NodeFlags requiredFlags, NodeFlags forbiddenFlags, bool preventOverhead) =>
            InRange(position, minRange, maxRange).ToList();
        public bool GetNodePosition(NodeIndex index, out Vector3 position)
        {
            bool ok = index.nodeIndex >= 0 && index.nodeIndex < positions.Count;
            position = ok ? positions[index.nodeIndex] : Vector3.zero;
            return ok;
        }
    }
}
