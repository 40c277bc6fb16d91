// Stands in for the engine's animation module: animators keep their parameters and controller but play no motion;
// curves and gradients evaluate for real.
using System;
using System.Collections.Generic;

namespace UnityEngine
{
    public enum AnimatorCullingMode { AlwaysAnimate, CullUpdateTransforms, CullCompletely }
    public enum AnimatorUpdateMode { Normal, AnimatePhysics, UnscaledTime }
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }
    public enum AvatarIKGoal { LeftFoot, RightFoot, LeftHand, RightHand }
    public enum HumanBodyBones { LeftHand = 17, RightHand = 18 }
    public enum WrapMode { Once = 1, Loop = 2, PingPong = 4, Default = 0, ClampForever = 8, Clamp = 1 }

    public class RuntimeAnimatorController : Object { }
    public class AnimationClip : Object { public float length { get; set; } }
    public class Avatar : Object { }
    public class AnimationEvent
    {
        public int intParameter { get; set; }
        public string stringParameter { get; set; }
    }
    public abstract class StateMachineBehaviour : ScriptableObject { }

    // A state with no clip: no tag, at its start, of no length.
    public struct AnimatorStateInfo
    {
        public int tagHash { get; internal set; }
        public int fullPathHash { get; internal set; }
        public float normalizedTime { get; internal set; }
        public float length { get; internal set; }
        public bool IsTag(string tag) => tagHash != 0 && Animator.StringToHash(tag) == tagHash;
    }
    public struct AnimatorClipInfo { public AnimationClip clip { get; internal set; } }

    // The parameter values of an animator controller, by name hash.
    internal class AnimatorParameters
    {
        readonly Dictionary<int, object> m_values = new Dictionary<int, object>();
        public int Count => m_values.Count;
        /// <summary>
        /// Any id is accepted, and one never set, or set with another type (a float read as an
        /// int), reads as the type's default, without the warning Unity logs for a parameter the
        /// controller lacks.
        /// </summary>
        T Get<T>(int id) => m_values.TryGetValue(id, out object v) && v is T t ? t : default;
        public float GetFloat(int id) => Get<float>(id);
        public int GetInteger(int id) => Get<int>(id);
        public bool GetBool(int id) => Get<bool>(id);
        public void Set(int id, object value) => m_values[id] = value;
    }

    public class Animator : Behaviour
    {
        internal readonly AnimatorParameters parameters = new AnimatorParameters();
        readonly Dictionary<int, float> m_layerWeights = new Dictionary<int, float>();
        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public Avatar avatar { get; set; }
        public AnimatorCullingMode cullingMode { get; set; }
        public AnimatorUpdateMode updateMode { get; set; }
        public bool logWarnings { get; set; } = true;
        public int parameterCount => parameters.Count;

        // CRC-32 of the name.
        public static int StringToHash(string name)
        {
            uint crc = 0xFFFFFFFF;
            foreach (byte b in System.Text.Encoding.UTF8.GetBytes(name ?? ""))
            {
                crc ^= b;
                for (int k = 0; k < 8; k++) crc = (crc & 1) != 0 ? (crc >> 1) ^ 0xEDB88320 : crc >> 1;
            }
            return (int)~crc;
        }
        public float GetFloat(int id) => parameters.GetFloat(id);
        public void SetFloat(int id, float value) => parameters.Set(id, value);
        public int GetInteger(int id) => parameters.GetInteger(id);
        public void SetInteger(int id, int value) => parameters.Set(id, value);
        public bool GetBool(int id) => parameters.GetBool(id);
        public void SetBool(int id, bool value) => parameters.Set(id, value);
        /// <summary>
        /// Nothing here consumes a trigger, so it stays true until ResetTrigger, whereas Unity
        /// clears it when a transition uses it.
        /// </summary>
        public void SetTrigger(string name) => parameters.Set(StringToHash(name), true);
        public void SetTrigger(int id) => parameters.Set(id, true);
        public void ResetTrigger(int id) => parameters.Set(id, false);
        public void SetLayerWeight(int layerIndex, float weight) => m_layerWeights[layerIndex] = weight;
        /// <summary>
        /// Always returns the all-zero state info, so IsTag is always false and normalizedTime
        /// stays 0 here, whereas Unity reports the state the layer is actually in.
        /// </summary>
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layerIndex) => default;
        public AnimatorStateInfo GetNextAnimatorStateInfo(int layerIndex) => default;
        public AnimatorClipInfo[] GetCurrentAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        public AnimatorClipInfo[] GetNextAnimatorClipInfo(int layerIndex) => new AnimatorClipInfo[0];
        /// <summary>
        /// Always false, since no state machine runs here, unlike Unity, which reports a transition
        /// in progress on the layer.
        /// </summary>
        public bool IsInTransition(int layerIndex) => false;
        /// <summary>
        /// Does nothing here, so the state info stays at its defaults, unlike Unity, where Play
        /// switches the layer to the given state.
        /// </summary>
        public void Play(int stateNameHash, int layer, float normalizedTime) { }
        public void Rebind() { }
        /// <summary>
        /// Does nothing here, whereas Unity advances the animator by deltaTime.
        /// </summary>
        public void Update(float deltaTime) { }
        // No skeleton is loaded: a humanoid bone is not found.
        public Transform GetBoneTransform(HumanBodyBones humanBoneId) => null;
        public void SetIKPosition(AvatarIKGoal goal, Vector3 goalPosition) { }
        public void SetIKPositionWeight(AvatarIKGoal goal, float value) { }
        public void SetIKRotation(AvatarIKGoal goal, Quaternion goalRotation) { }
        public void SetIKRotationWeight(AvatarIKGoal goal, float value) { }
    }

    public class Animation : Behaviour
    {
        /// <summary>
        /// Always reports failure here, unlike Unity, which returns true when it starts the default
        /// clip.
        /// </summary>
        public bool Play() => false;
    }

    public struct Keyframe
    {
        public float time { get; set; }
        public float value { get; set; }
        public float inTangent { get; set; }
        public float outTangent { get; set; }
        public Keyframe(float time, float value) : this(time, value, 0f, 0f) { }
        public Keyframe(float time, float value, float inTangent, float outTangent) { this.time = time; this.value = value; this.inTangent = inTangent; this.outTangent = outTangent; }
    }

    // A Hermite spline through its keys, held at the end values outside them.
    public class AnimationCurve
    {
        public Keyframe[] keys { get; set; }
        public WrapMode preWrapMode { get; set; }
        public WrapMode postWrapMode { get; set; }
        public AnimationCurve(params Keyframe[] keys) { this.keys = keys ?? new Keyframe[0]; }
        /// <summary>
        /// preWrapMode and postWrapMode are kept but ignored here: times outside the keys always
        /// clamp, whereas Unity applies Loop or PingPong outside the key range.
        /// </summary>
        public float Evaluate(float time)
        {
            Keyframe[] k = keys;
            if (k.Length == 0) return 0f;
            if (time <= k[0].time) return k[0].value;
            if (time >= k[k.Length - 1].time) return k[k.Length - 1].value;
            int i = 1;
            while (k[i].time < time) i++;
            Keyframe a = k[i - 1], b = k[i];
            float dt = b.time - a.time, t = dt > 0f ? (time - a.time) / dt : 0f, t2 = t * t, t3 = t2 * t;
            return (2f * t3 - 3f * t2 + 1f) * a.value + (t3 - 2f * t2 + t) * dt * a.outTangent + (-2f * t3 + 3f * t2) * b.value + (t3 - t2) * dt * b.inTangent;
        }
    }

    public struct GradientColorKey { public Color color; public float time; public GradientColorKey(Color col, float time) { color = col; this.time = time; } }
    public struct GradientAlphaKey { public float alpha; public float time; public GradientAlphaKey(float alpha, float time) { this.alpha = alpha; this.time = time; } }
    // Colour and alpha blended linearly between their keys.
    public class Gradient
    {
        GradientColorKey[] colorKeys = { new GradientColorKey(Color.white, 0f), new GradientColorKey(Color.white, 1f) };
        GradientAlphaKey[] alphaKeys = { new GradientAlphaKey(1f, 0f), new GradientAlphaKey(1f, 1f) };
        public void SetKeys(GradientColorKey[] colorKeys, GradientAlphaKey[] alphaKeys) { this.colorKeys = colorKeys; this.alphaKeys = alphaKeys; }
        public Color Evaluate(float time)
        {
            Color c = Blend(colorKeys, time, k => k.color, k => k.time);
            c.a = Blend(alphaKeys, time, k => k.alpha, k => k.time);
            return c;
        }
        static T Blend<K, T>(K[] keys, float time, Func<K, T> value, Func<K, float> at)
        {
            if (keys.Length == 0) return default;
            if (time <= at(keys[0])) return value(keys[0]);
            for (int i = 1; i < keys.Length; i++)
            {
                if (time > at(keys[i])) continue;
                float t = (time - at(keys[i - 1])) / Mathf.Max(at(keys[i]) - at(keys[i - 1]), 1e-6f);
                object a = value(keys[i - 1]), b = value(keys[i]);
                return (T)(a is Color ca ? (object)Color.Lerp(ca, (Color)b, t) : Mathf.Lerp((float)a, (float)b, t));
            }
            return value(keys[keys.Length - 1]);
        }
    }
}

namespace UnityEngine.Experimental.Director
{
    // A controller played inside a graph: it keeps its parameters.
    public class AnimatorControllerPlayable
    {
        readonly AnimatorParameters m_parameters = new AnimatorParameters();
        readonly Dictionary<int, float> m_layerWeights = new Dictionary<int, float>();
        public RuntimeAnimatorController controller { get; }
        internal AnimatorControllerPlayable(RuntimeAnimatorController controller) { this.controller = controller; }
        public float GetFloat(int id) => m_parameters.GetFloat(id);
        public void SetFloat(int id, float value) => m_parameters.Set(id, value);
        public int GetInteger(int id) => m_parameters.GetInteger(id);
        public void SetInteger(int id, int value) => m_parameters.Set(id, value);
        public bool GetBool(int id) => m_parameters.GetBool(id);
        public void SetBool(int id, bool value) => m_parameters.Set(id, value);
        public void SetTrigger(int id) => m_parameters.Set(id, true);
        public void ResetTrigger(int id) => m_parameters.Set(id, false);
        public void SetLayerWeight(int layer, float weight) => m_layerWeights[layer] = weight;
    }

    // A node of a graph: what it plays and the weights of its inputs.
    internal class PlayableNode
    {
        public object target;
        public readonly Dictionary<int, float> weights = new Dictionary<int, float>();
        public readonly Dictionary<int, PlayableNode> inputs = new Dictionary<int, PlayableNode>();
        public bool destroyed;
        public List<PlayableNode> graph;
    }

    public struct PlayableHandle
    {
        internal PlayableNode node;
        public static PlayableHandle Null => default;
        public bool IsValid() => node != null && !node.destroyed;
        public object GetObject() => IsValid() ? node.target : null;
        public T GetObject<T>() where T : class => GetObject() as T;
        public float GetInputWeight(int inputIndex) => IsValid() && node.weights.TryGetValue(inputIndex, out float w) ? w : 0f;
        public PlayableHandle GetInput(int inputPort) => IsValid() && node.inputs.TryGetValue(inputPort, out var n) ? new PlayableHandle { node = n } : default;
        public void SetInputWeight(int inputIndex, float weight) { if (IsValid()) node.weights[inputIndex] = weight; }
        public void Destroy() { if (node != null) { node.destroyed = true; node.graph?.Remove(node); } }
        public static bool operator ==(PlayableHandle a, PlayableHandle b) => a.node == b.node;
        public static bool operator !=(PlayableHandle a, PlayableHandle b) => a.node != b.node;
        public override bool Equals(object obj) => obj is PlayableHandle h && h.node == node;
        public override int GetHashCode() => node?.GetHashCode() ?? 0;
    }

    public struct AnimationPlayableOutput { public Animator target { get; internal set; } }

    public struct PlayableGraph
    {
        internal List<PlayableNode> nodes;
        internal Animator animator;
        public int playableCount => nodes?.Count ?? 0;
        internal PlayableHandle Add(object target)
        {
            var n = new PlayableNode { target = target, graph = nodes };
            nodes.Add(n);
            return new PlayableHandle { node = n };
        }
        public PlayableHandle CreateAnimatorControllerPlayable(RuntimeAnimatorController controller) => Add(new AnimatorControllerPlayable(controller));
        public bool Connect(PlayableHandle source, int sourceOutputPort, PlayableHandle destination, int destinationInputPort)
        {
            if (!source.IsValid() || !destination.IsValid()) return false;
            destination.node.inputs[destinationInputPort] = source.node;
            return true;
        }
        public void Disconnect(PlayableHandle input, int inputPort) { if (input.IsValid()) input.node.inputs.Remove(inputPort); }
        public AnimationPlayableOutput GetAnimationOutput(int outputIndex) => new AnimationPlayableOutput { target = animator };
        public void Destroy() { if (nodes != null) { foreach (var n in nodes) n.destroyed = true; nodes.Clear(); } }
    }

    public static class AnimationPlayableUtilities
    {
        // A graph driving the animator through one mixer of the given number of inputs.
        public static PlayableHandle PlayMixer(Animator animator, int inputCount, out PlayableGraph graph)
        {
            graph = new PlayableGraph { nodes = new List<PlayableNode>(), animator = animator };
            return graph.Add(null);
        }
    }
}
