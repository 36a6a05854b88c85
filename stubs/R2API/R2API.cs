// Stand-in for R2API: prefab cloning (PrefabAPI), language tokens (LanguageAPI), stat hooks
// (RecalculateStatsAPI), deployable slots (DeployableAPI) and message networking (NetworkingAPI),
// which here delivers a sent message to this one process, the server and its client.
using System;
using System.Collections.Generic;
using R2API.Networking.Interfaces;
using RoR2;
using UnityEngine;
using UnityEngine.Networking;

namespace R2API
{
    public static class PrefabAPI
    {
        public static readonly List<GameObject> networkPrefabs = new List<GameObject>();

        /// <summary>A deep copy kept out of the scene, as a new prefab.</summary>
        public static GameObject InstantiateClone(GameObject g, string nameToSet, bool registerNetwork = true)
        {
            var clone = Engine.ClonePrefab(g, nameToSet);
            if (registerNetwork) RegisterNetworkPrefab(clone);
            return clone;
        }

        public static void RegisterNetworkPrefab(GameObject g)
        {
            if (!networkPrefabs.Contains(g)) networkPrefabs.Add(g);
        }
    }

    public struct SkinDefInfo
    {
        public string Name;
        public string NameToken;
        public Sprite Icon;
        public GameObject RootObject;
        public CharacterModel.RendererInfo[] RendererInfos;
        public UnlockableDef UnlockableDef;
    }

    public static class Skins
    {
        public static SkinDef CreateNewSkinDef(SkinDefInfo info)
        {
            var skin = ScriptableObject.CreateInstance<SkinDef>();
            skin.name = info.Name;
            skin.nameToken = info.NameToken;
            skin.icon = info.Icon;
            skin.rootObject = info.RootObject;
            skin.rendererInfos = info.RendererInfos ?? new CharacterModel.RendererInfo[0];
            skin.unlockableDef = info.UnlockableDef;
            return skin;
        }
    }

    public static class LanguageAPI
    {
        /// <summary>
        /// Writes only the English token table in this stub, whereas R2API's Add without a language
        /// name applies the token to every language.
        /// </summary>
        public static void Add(string key, string value) => Language.english.tokens[key] = value;
    }

    public static class RecalculateStatsAPI
    {
        public class StatHookEventArgs
        {
            public float armorAdd;
            public float moveSpeedMultAdd;
            public float sprintSpeedAdd;
        }

        public delegate void StatHookEventHandler(CharacterBody sender, StatHookEventArgs args);
        public static event StatHookEventHandler GetStatCoefficients;

        /// <summary>Called by CharacterBody.RecalculateStats.</summary>
        internal static StatHookEventArgs Collect(CharacterBody body)
        {
            var args = new StatHookEventArgs();
            GetStatCoefficients?.Invoke(body, args);
            return args;
        }
    }

    public static class DeployableAPI
    {
        public delegate int GetDeployableSameSlotLimit(CharacterMaster self, int deployableCountMultiplier);
        internal static readonly Dictionary<DeployableSlot, GetDeployableSameSlotLimit> limits = new Dictionary<DeployableSlot, GetDeployableSameSlotLimit>();
        static int nextSlot = 100;

        public static DeployableSlot RegisterDeployableSlot(GetDeployableSameSlotLimit getLimit)
        {
            var slot = (DeployableSlot)nextSlot++;
            limits[slot] = getLimit;
            return slot;
        }
    }
}

namespace R2API.Networking
{
    public enum NetworkDestination : byte { Clients = 1 }

    public static class NetworkingAPI
    {
        internal static readonly HashSet<Type> messageTypes = new HashSet<Type>();
        public static void RegisterMessageType<TMessage>() where TMessage : INetMessage, new() => messageTypes.Add(typeof(TMessage));
    }
}

namespace R2API.Networking.Interfaces
{
    public static class NetMessageExtensions
    {
        /// <summary>Serializes the message, reads it back into a new instance and delivers it; only
        /// registered message types can be sent.</summary>
        public static void Send(this INetMessage message, NetworkDestination destination)
        {
            // The destination argument is never read, and the single copy is received in this
            // process; R2API instead sends the message to the peers the destination names.
            Type type = message.GetType();
            if (!NetworkingAPI.messageTypes.Contains(type))
                throw new InvalidOperationException(type.FullName + " is not registered with NetworkingAPI.RegisterMessageType");
            var writer = new NetworkWriter();
            message.Serialize(writer);
            var received = (INetMessage)Activator.CreateInstance(type, true);
            received.Deserialize(new NetworkReader(writer.ToArray()));
            received.OnReceived();
        }
    }

    public interface ISerializableObject
    {
        void Serialize(NetworkWriter writer);
        void Deserialize(NetworkReader reader);
    }

    public interface INetMessage : ISerializableObject
    {
        void OnReceived();
    }
}
