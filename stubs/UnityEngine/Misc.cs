// Stand-in for the rest of UnityEngine the plug-in touches: a flat world for Physics (ground plane
// at y = 0, colliders as spheres), renderers, materials, sprites, particle systems, Animator layers
// and Input. Nothing is rendered or animated.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    /// <summary>
    /// Differs from Unity as follows. SphereCast sees only the ground plane. The physics queries
    /// accept a QueryTriggerInteraction argument but never read it. Gravity and Play behave as the
    /// notes below say.
    /// </summary>
    public enum QueryTriggerInteraction { UseGlobal, Ignore }

    public struct LayerMask
    {
        public int value;
        public static implicit operator int(LayerMask m) => m.value;
        public static implicit operator LayerMask(int v) => new LayerMask { value = v };
    }

    public struct RaycastHit
    {
        public Vector3 point;
        public Vector3 normal;
        public float distance;
    }

    /// <summary>A sphere of the given radius around its transform.</summary>
    public class Collider : Component
    {
        public float radius = 0.5f;
        public Vector3 center;
        public Vector3 worldCenter => transform.TransformPoint(center);
        public bool isTrigger;
        public bool enabled = true;
    }
    public class SphereCollider : Collider { }
    public class CapsuleCollider : Collider { }
    public class Rigidbody : Component
    {
        public Vector3 velocity;
        public bool useGravity = true;
    }

    /// <summary>The world is a ground plane at y = 0 on the layer Physics.worldLayer.</summary>
    public static class Physics
    {
        public const int worldLayer = 11;
        /// <summary>
        /// Gravity starts at 30 units/s² downward here, while Unity's default is 9.81.
        /// </summary>
        public static Vector3 gravity = new Vector3(0f, -30f, 0f);

        static bool HitsWorld(int layerMask) => (layerMask & (1 << worldLayer)) != 0;

        public static bool Raycast(Vector3 origin, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => SphereCast(origin, 0f, direction, out hit, maxDistance, layerMask, q);

        /// <summary>Casts against the ground plane only: where the sphere first touches y = 0.</summary>
        public static bool SphereCast(Vector3 origin, float radius, Vector3 direction, out RaycastHit hit, float maxDistance, int layerMask, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
        {
            hit = default;
            direction = direction.normalized;
            if (!HitsWorld(layerMask) || direction.y >= -1e-6f || origin.y < radius) return false;
            float distance = (origin.y - radius) / -direction.y;
            if (distance > maxDistance) return false;
            hit.distance = distance;
            hit.point = origin + direction * distance;
            hit.point.y = 0f;
            hit.normal = Vector3.up;
            return true;
        }

        /// <summary>Every enabled collider in the scene whose sphere overlaps this one.</summary>
        public static Collider[] OverlapSphere(Vector3 position, float radius, int layerMask = ~0, QueryTriggerInteraction q = QueryTriggerInteraction.UseGlobal)
            => Object.FindObjectsOfType<Collider>().Where(c => c.enabled && (layerMask & (1 << c.gameObject.layer)) != 0
                && (c.worldCenter - position).magnitude <= radius + c.radius).ToArray();
    }

    public class Texture : Object { }
    public class Texture2D : Texture { }
    public class Sprite : Object { }

    public class Material : Object
    {
        readonly Dictionary<string, object> properties = new Dictionary<string, object>();
        public Material() { }
        public Material(Material source) { name = source.name; foreach (var p in source.properties) properties[p.Key] = p.Value; }
        public void SetColor(string property, Color value) => properties[property] = value;
        public Color GetColor(string property) => properties.TryGetValue(property, out var v) ? (Color)v : Color.white;
        public void SetTexture(string property, Texture value) => properties[property] = value;
    }

    public class Renderer : Component
    {
        public Material sharedMaterial;
        /// <summary>As in Unity, reading material gives this renderer its own copy.</summary>
        public Material material
        {
            get
            {
                if (ownMaterial == null) ownMaterial = sharedMaterial != null ? new Material(sharedMaterial) : new Material();
                return ownMaterial;
            }
            set => ownMaterial = value;
        }
        Material ownMaterial;
    }
    public class MeshRenderer : Renderer { }
    public class SkinnedMeshRenderer : Renderer { }
    public class ParticleSystemRenderer : Renderer
    {
        public Material trailMaterial;
    }

    public enum ParticleSystemStopBehavior { StopEmittingAndClear, StopEmitting }

    public struct ParticleSystemMinMaxGradient
    {
        public Color color;
        public static implicit operator ParticleSystemMinMaxGradient(Color c) => new ParticleSystemMinMaxGradient { color = c };
    }

    /// <summary>Keeps its settings and whether it is emitting; draws nothing.</summary>
    public class ParticleSystem : Component
    {
        public float duration = 5f;
        public float shapeRadius = 1f;
        public ParticleSystemMinMaxGradient startColor;
        public bool isPlaying = true;
        public bool isEmitting = true;

        public MainModule main => new MainModule(this);
        public ShapeModule shape => new ShapeModule(this);
        public void Stop(bool withChildren, ParticleSystemStopBehavior behavior)
        {
            foreach (var ps in withChildren ? GetComponentsInChildren<ParticleSystem>(true) : new[] { this })
            {
                ps.isEmitting = false;
                // With StopEmitting, isPlaying stays true here for good, as no particles exist to
                // die out, whereas Unity turns it false once the last particle is gone.
                if (behavior == ParticleSystemStopBehavior.StopEmittingAndClear) ps.isPlaying = false;
            }
        }

        /// <summary>A handle on the live system, as in Unity: writes go to the system.</summary>
        public struct MainModule
        {
            readonly ParticleSystem system;
            internal MainModule(ParticleSystem system) { this.system = system; }
            public float duration { get => system.duration; set => system.duration = value; }
            public ParticleSystemMinMaxGradient startColor { get => system.startColor; set => system.startColor = value; }
        }
        public struct ShapeModule
        {
            readonly ParticleSystem system;
            internal ShapeModule(ParticleSystem system) { this.system = system; }
            public float radius { get => system.shapeRadius; set => system.shapeRadius = value; }
        }
    }

    /// <summary>Keeps layer names and weights and the last state played; no animation runs.</summary>
    public class Animator : Behaviour
    {
        public string[] layers = new string[0];
        readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        readonly Dictionary<string, float> floats = new Dictionary<string, float>();
        public readonly List<string> playedStates = new List<string>();

        public int GetLayerIndex(string layerName) => Array.IndexOf(layers, layerName);
        public void SetLayerWeight(int index, float weight) => weights[index] = weight;
        public float GetLayerWeight(int index) => weights.TryGetValue(index, out var w) ? w : index == 0 ? 1f : 0f;
        public void SetFloat(string name, float value) => floats[name] = value;
        /// <summary>
        /// The layer argument is ignored here and only the state name is recorded, whereas Unity
        /// plays the state on that layer.
        /// </summary>
        public void Play(string stateName, int layer) => playedStates.Add(stateName);
    }

    public enum KeyCode { None = 0 }

    /// <summary>Keys the host holds down; nothing is read from a device.</summary>
    public static class Input
    {
        public static readonly HashSet<KeyCode> held = new HashSet<KeyCode>(), pressedThisFrame = new HashSet<KeyCode>();
        public static bool GetKey(KeyCode key) => held.Contains(key);
        public static bool GetKeyDown(KeyCode key) => pressedThisFrame.Contains(key);
    }
}

namespace UnityEngine.UI
{
    public class Graphic : Behaviour
    {
        public Color color = Color.white;
    }
    public class Image : Graphic
    {
        public Sprite sprite;
        public Sprite overrideSprite;
    }
}

namespace UnityEngine.Playables
{
    public class PlayableDirector : Behaviour { }
}

namespace UnityEngine.Events
{
    public delegate void UnityAction();
}
