// Stand-in for UnityEngine's Animator: parameters kept by name hash, the played state remembered; no clips are evaluated, but the events
// that a scene gives a trigger's clip are sent.
using System;
using System.Collections.Generic;
using System.Linq;

namespace UnityEngine
{
    public enum AnimatorControllerParameterType { Float = 1, Int = 3, Bool = 4, Trigger = 9 }

    public class AnimatorControllerParameter
    {
        public string name { get; set; } = "";
        public AnimatorControllerParameterType type { get; set; }
        public int nameHash => Animator.StringToHash(name);
        public bool defaultBool { get; set; }
        public float defaultFloat { get; set; }
        public int defaultInt { get; set; }
    }

    public struct AnimatorStateInfo
    {
        internal int hash;
        internal float start, len, speed;
        public bool IsName(string name) => Animator.StringToHash(name) == hash;
        public int shortNameHash => hash;
        public int fullPathHash => hash;
        public float length => len;
        public float normalizedTime => len <= 0 ? 1f : (Time.time - start) * speed / len;
    }

    public class Animator : Behaviour
    {
        static readonly Dictionary<int, string> _names = new Dictionary<int, string>();
        readonly Dictionary<int, (AnimatorControllerParameterType type, object value)> _params = new Dictionary<int, (AnimatorControllerParameterType, object)>();
        readonly Dictionary<int, float> _layerWeights = new Dictionary<int, float>();
        AnimatorStateInfo _state;

        /// <summary>A stable hash of the name (FNV-1a); the name is remembered so parameters can list it.</summary>
        public static int StringToHash(string name)
        {
            unchecked
            {
                uint h = 2166136261;
                foreach (char c in name ?? "") { h ^= c; h *= 16777619; }
                int r = (int)h;
                _names[r] = name ?? "";
                return r;
            }
        }

        public RuntimeAnimatorController runtimeAnimatorController { get; set; }
        public float speed { get; set; } = 1f;
        /// <summary>
        /// With no controller, the count is one more than the highest layer index given a weight (1
        /// before any SetLayerWeight); Unity counts the controller's layers.
        /// </summary>
        public int layerCount => 1 + (_layerWeights.Count == 0 ? 0 : _layerWeights.Keys.Max());
        public float GetLayerWeight(int layer) => _layerWeights.TryGetValue(layer, out var w) ? w : layer == 0 ? 1f : 0f;
        public void SetLayerWeight(int layer, float weight) => _layerWeights[layer] = weight;

        /// <summary>The parameters that have been set so far (there is no controller asset to list them).</summary>
        public AnimatorControllerParameter[] parameters =>
            _params.Select(kv => new AnimatorControllerParameter { name = _names.TryGetValue(kv.Key, out var n) ? n : kv.Key.ToString(), type = kv.Value.type }).ToArray();
        public int parameterCount => _params.Count;

        /// <summary>
        /// Any id is stored, making or retyping a parameter, and reads of a missing one give 0 or
        /// false silently; Unity changes only its controller's parameters and warns about unknown
        /// names.
        /// </summary>
        void Set(int id, AnimatorControllerParameterType type, object value) => _params[id] = (type, value);
        T Get<T>(int id) => _params.TryGetValue(id, out var p) && p.value is T v ? v : default;

        public void SetBool(string name, bool value) => SetBool(StringToHash(name), value);
        public void SetBool(int id, bool value) => Set(id, AnimatorControllerParameterType.Bool, value);
        public bool GetBool(string name) => GetBool(StringToHash(name));
        public bool GetBool(int id) => Get<bool>(id);
        public void SetFloat(string name, float value) => SetFloat(StringToHash(name), value);
        public void SetFloat(int id, float value) => Set(id, AnimatorControllerParameterType.Float, value);
        public float GetFloat(string name) => GetFloat(StringToHash(name));
        public float GetFloat(int id) => Get<float>(id);
        public void SetInteger(string name, int value) => SetInteger(StringToHash(name), value);
        public void SetInteger(int id, int value) => Set(id, AnimatorControllerParameterType.Int, value);
        public int GetInteger(string name) => GetInteger(StringToHash(name));
        public int GetInteger(int id) => Get<int>(id);
        public void SetTrigger(string name) => SetTrigger(StringToHash(name));
        public void SetTrigger(int id)
        {
            Set(id, AnimatorControllerParameterType.Trigger, true);
            var receiver = GetComponent<MonoBehaviour>();
            if (_names.TryGetValue(id, out var n) && ClipEvents.TryGetValue(n, out var e) && receiver != null && receiver.gameObject.activeInHierarchy)
                Player.StartCoroutine(receiver, Player.Delayed(e.time, () => SendMessage(e.function, null, SendMessageOptions.DontRequireReceiver)));
        }
        /// <summary>The animation events of the clips that triggers start, as the controller asset has them (the scene sets
        /// them): trigger name -> the function sent to the object's scripts that many seconds after the trigger.</summary>
        public Dictionary<string, (string function, float time)> ClipEvents { get; } = new Dictionary<string, (string, float)>();
        public void ResetTrigger(string name) => ResetTrigger(StringToHash(name));
        public void ResetTrigger(int id) => Set(id, AnimatorControllerParameterType.Trigger, false);

        public void Play(string stateName, int layer = -1, float normalizedTime = 0f) => Play(StringToHash(stateName), layer, normalizedTime);
        /// <summary>
        /// Any hash plays, the layer is ignored, and the state lasts one second at the current
        /// speed; Unity warns when the state is not in its controller.
        /// </summary>
        public void Play(int stateNameHash, int layer = -1, float normalizedTime = 0f) =>
            _state = new AnimatorStateInfo { hash = stateNameHash, len = 1f, speed = speed, start = Time.time - normalizedTime };
        public AnimatorStateInfo GetCurrentAnimatorStateInfo(int layer) => _state;
    }
}
