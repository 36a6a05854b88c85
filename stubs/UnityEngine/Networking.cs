// Stand-in for Unity's networking (UnityEngine.Networking): one process is server, client and the
// local player. Network ids are handed out to NetworkIdentity components; readers and writers are
// plain binary streams.
using System.IO;
using System.Linq;

namespace UnityEngine.Networking
{
    /// <summary>
    /// Each NetworkIdentity gets its netId when it is constructed, counting up from 1 across the
    /// process, whereas Unity assigns netId when the server spawns the object.
    /// </summary>
    public struct NetworkInstanceId
    {
        public uint Value { get; }
        public NetworkInstanceId(uint value) { Value = value; }
        public static bool operator ==(NetworkInstanceId a, NetworkInstanceId b) => a.Value == b.Value;
        public static bool operator !=(NetworkInstanceId a, NetworkInstanceId b) => a.Value != b.Value;
        public override bool Equals(object o) => o is NetworkInstanceId n && n.Value == Value;
        public override int GetHashCode() => (int)Value;
        public override string ToString() => Value.ToString();
    }

    public struct NetworkHash128
    {
        public string value;
        public static NetworkHash128 Parse(string text) => new NetworkHash128 { value = text };
    }

    public static class NetworkServer
    {
        public static bool active = true;
    }

    public class NetworkIdentity : Behaviour
    {
        static uint nextId = 1;
        public NetworkInstanceId netId { get; } = new NetworkInstanceId(nextId++);
        public NetworkHash128 assetId { get; private set; }
        public void SetDynamicAssetId(NetworkHash128 id) => assetId = id;

        /// <summary>The live scene object with this id, or null.</summary>
        public static GameObject Find(NetworkInstanceId id) =>
            Object.FindObjectsOfType<NetworkIdentity>().FirstOrDefault(n => n.netId == id)?.gameObject;
    }

    public class NetworkBehaviour : MonoBehaviour
    {
        NetworkIdentity Identity => GetComponent<NetworkIdentity>() ?? gameObject.AddComponent<NetworkIdentity>();
        public NetworkInstanceId netId => Identity.netId;
        /// <summary>
        /// Does nothing here, while Unity marks the given bits for the next state sync.
        /// </summary>
        public void SetDirtyBit(uint bits) { }
    }

    public class NetworkTransform : Behaviour { }

    public class NetworkWriter
    {
        readonly MemoryStream stream = new MemoryStream();
        readonly BinaryWriter writer;
        public NetworkWriter() { writer = new BinaryWriter(stream); }
        public void Write(NetworkInstanceId id) => writer.Write(id.Value);
        public void Write(uint value) => writer.Write(value);
        public void Write(string value) => writer.Write(value ?? "");
        public byte[] ToArray() { writer.Flush(); return stream.ToArray(); }
    }

    public class NetworkReader
    {
        readonly BinaryReader reader;
        public NetworkReader(byte[] data) { reader = new BinaryReader(new MemoryStream(data)); }
        public NetworkInstanceId ReadNetworkId() => new NetworkInstanceId(reader.ReadUInt32());
        public uint ReadUInt32() => reader.ReadUInt32();
        public string ReadString() => reader.ReadString();
    }
}
