// Stand-ins for small outside libraries: Wwise's AkSoundEngine (sounds posted are kept, playing ids
// can be stopped, RTPC values kept; nothing is heard), TextMeshPro's text component and the game's
// HG collection pool.
using System.Collections.Generic;
using System.Text;
using UnityEngine;

public static class AkSoundEngine
{
    public class Playing
    {
        public string eventName;
        public uint eventId;
        public GameObject gameObject;
        public uint playingId;
        public bool stopped;
    }

    static uint nextPlayingId = 1;
    /// <summary>Every event posted, in order.</summary>
    public static readonly List<Playing> posted = new List<Playing>();
    public static readonly Dictionary<(string, GameObject), float> rtpcValues = new Dictionary<(string, GameObject), float>();

    public static uint PostEvent(string eventName, GameObject gameObject) => Post(eventName, 0, gameObject);
    public static uint PostEvent(uint eventId, GameObject gameObject) => Post(null, eventId, gameObject);

    static uint Post(string name, uint id, GameObject gameObject)
    {
        var p = new Playing { eventName = name, eventId = id, gameObject = gameObject, playingId = nextPlayingId++ };
        posted.Add(p);
        return p.playingId;
    }

    /// <summary>A stable id per event name (FNV-1 of the lower-case name, as Wwise ids are).</summary>
    public static uint GetIDFromString(string name)
    {
        uint hash = 2166136261;
        foreach (char c in name.ToLowerInvariant()) hash = (hash * 16777619) ^ (byte)c;
        return hash;
    }

    public static void StopPlayingID(uint playingId)
    {
        foreach (var p in posted) if (p.playingId == playingId) p.stopped = true;
    }

    public static void SetRTPCValue(string name, float value, GameObject gameObject) => rtpcValues[(name, gameObject)] = value;
}

namespace TMPro
{
    public class TextMeshProUGUI : UnityEngine.UI.Graphic
    {
        public string text = "";
        public void SetText(string value) => text = value;
        public void SetText(StringBuilder value) => text = value.ToString();
    }
}

namespace HG
{
    public static class CollectionPool<T, TCollection> where TCollection : ICollection<T>, new()
    {
        public static TCollection RentCollection() => new TCollection();
        public static TCollection ReturnCollection(TCollection collection)
        {
            collection.Clear();
            return default;
        }
    }
}
